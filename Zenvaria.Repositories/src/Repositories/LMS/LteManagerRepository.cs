/*
 * Reads the status of an LTE dongle and registers it, each by POSTing a body with the caller's
 * myxId and ConfigService.StaticLmsToken to a /telo/lteservice path. A null or empty myxId makes
 * every method return null at once, without any request, so callers must handle a null result as
 * well as a failed one. The status read comes in two overloads that send the same parameter list.
 * One creates its own cancellation source and shows a progress dialog; the other takes the
 * caller's source, shows no dialog and leaves cancellation to the caller.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.LMS
{
    public class LteManagerRepository : TeloSetupAuthenticatedRestRepository, ILteManagerRepository
    {
        /// <summary>
        /// Names of the status values requested. Both GetStatusAsync overloads send this list, so
        /// adding or removing a name changes what every status request asks for.
        /// </summary>
        private List<string> _parameters = new List<string> { "device_registered", "zenvaria_service_status",
            "connection_type", "lte_dongle", "lte_state", "imei", "iccid", "sinr", "rssi", "rsrq", "rsrp", "band", "bandwidth",
            "signal_quality", "carrier", "telo_build_number", "lte_manager_version", "sw_version", "fw_version" };

        public LteManagerRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        public async Task<LteServiceResponse> GetStatusAsync(string myxId)
        {
            // Checked before any dialog opens, so an empty id shows no progress and returns null
            // rather than throwing.
            if (string.IsNullOrEmpty(myxId))
            {
                return null;
            }
            var cancelSource = new CancellationTokenSource();
            var uri = "/telo/lteservice";
            LteServiceResponse response = null;
            // The dialog closes when the block ends, after the awaited post finishes or throws.
            using (UserDialogRepository.Progress("Retrieving data..."))
            {
                response = await PostJsonData<LteServiceResponse>(uri, cancelSource.Token, jsonObject: new LteServiceRequest { MyxId = myxId, Parameters = _parameters, LmsToken = ConfigService.StaticLmsToken });
            }
            return response;
        }

        public async Task<LteRegisterDongleResponse> RegisterDongleAsync(string myxId)
        {
            if (string.IsNullOrEmpty(myxId))
            {
                return null;
            }
            var cancelSource = new CancellationTokenSource();
            // Registration posts to its own path below the status endpoint, and its request
            // carries no parameter list.
            var uri = "/telo/lteservice/register";
            LteRegisterDongleResponse response = null;
            using (UserDialogRepository.Progress("Registering the device..."))
            {
                response = await PostJsonData<LteRegisterDongleResponse>(uri, cancelSource.Token, jsonObject: new LteRegisterDongleRequest { MyxId = myxId, LmsToken = ConfigService.StaticLmsToken });
            }
            return response;
        }
		
        /// <summary>
        /// The caller owns cancelSource, and cancelling it is how this request gets aborted. A null
        /// source throws a NullReferenceException when Token is read, but only after the id check
        /// passes.
        /// </summary>
        public async Task<LteServiceResponse> GetStatusAsync(string myxId, CancellationTokenSource cancelSource)
        {
            if (string.IsNullOrEmpty(myxId))
            {
                return null;
            }
            var uri = "/telo/lteservice";
            return await PostJsonData<LteServiceResponse>(uri, cancelSource.Token, jsonObject: new LteServiceRequest { MyxId = myxId, Parameters = _parameters, LmsToken = ConfigService.StaticLmsToken });
        }
    }
}
