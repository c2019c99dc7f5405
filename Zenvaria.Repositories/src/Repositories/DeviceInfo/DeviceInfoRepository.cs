/*
 * Looks up device information for a device code under a progress dialog. Outside production, it
 * checks four fields of a successful response. It passes any invalid ones to
 * ShowDebugMessageIfInvalidPropertiesAsync, along with the path and the server message stripped of
 * HTML tags. The response is returned as received, whether or not the check finds problems.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.DeviceInfo;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.DeviceInfo
{
    public class DeviceInfoRepository : TeloSetupAuthenticatedRestRepository, IDeviceInfoRepository
    {
        public DeviceInfoRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(
                userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        public async Task<DeviceInfoResponse> GetDeviceInfoAsync(string deviceCode)
        {
            var cancelSource = new CancellationTokenSource();
            // The code is inserted without escaping, so "AB12" gives "/activate/device_info/AB12",
            // and a null code leaves the path ending in a slash.
            var getUriString = $"/activate/device_info/{deviceCode}";
            DeviceInfoResponse response;
            // The dialog ends once the data arrives, before validation begins. Its token source
            // isn't handed to the dialog.
            using (UserDialogRepository.Progress("Retrieving Device Information"))
            {
                response = await GetData<DeviceInfoResponse>(getUriString, cancelSource.Token);
            }

            if(!ConfigService.IsProduction)
                if (response?.IsSuccessful ?? false)
                {
                    var invalidPropertyNames = new List<string>();
                    // The string beside each value is the name recorded for it, such as
                    // "cust_type" for CustomerType, rather than the C# property name.
                    AddPropertyIfInvalid(invalidPropertyNames, response.PartnerId, "partner_id");
                    AddPropertyIfInvalid(invalidPropertyNames, response.CustomerType, "cust_type");
                    AddPropertyIfInvalid(invalidPropertyNames, response.PurchaserPrimaryKey, "purchaser_pk");
                    AddPropertyIfInvalid(invalidPropertyNames, response.Service, "service");
                    await ShowDebugMessageIfInvalidPropertiesAsync(invalidPropertyNames, getUriString, response.Message.StripHtmlTags());
                }

            return response;
        }

    }
}
