/*
 * Sends push notifications and manages this device's push registration over authenticated REST
 * calls, using helpers inherited from TeloSetupAuthenticatedRestRepository. Each method builds a
 * new cancellation source and a fixed relative path, hands the request model to a base-class
 * helper, and returns the typed response. Sending, registering and alias updates run inside a
 * progress handle from UserDialogRepository, while the two delete overloads run without one. The
 * class keeps no state of its own, and its constructor only forwards its dependencies to the base
 * class.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PushService;
using Zenvaria.Interfaces.PlatformRepositories;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.Verification.ZipCode;
using System.Net.Http;

namespace Zenvaria.Repositories.Repositories
{
    public class PushServerRepository : TeloSetupAuthenticatedRestRepository, IPushServerRepository
	{
        public PushServerRepository(IUserDialogRepository userDialogRepository, 
                                                                IConfigService configService, 
                                                                IAppModel appModel, 
                                                                IAuthenticationService authenticationService, 
                                                                ILoggerService loggerService, 
                                                                ICslRepository cslRepository, 
                                                                IJsonDataFilterService jsonDataFilterService, 
                                                                IHttpClientRepository httpClientRepository, 
                                                                IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        #region IPushServerRepository implementation

        public async Task<SendPushResponse> SendPushAsync(SendPushRequest pushRequest)
        {
            // The token source is created here and its token goes only to this one request, so
            // nothing outside the method can cancel it.
            var cts = new CancellationTokenSource();
            var path = "/notification/send";

            SendPushResponse response = null;
            // The response is declared outside the using block and returned after it, so the
            // progress handle is disposed once the awaited post completes or throws, before the
            // result goes back to the caller.
            using (UserDialogRepository.Progress("Sending a push"))
            {
                response = await PostJsonData<SendPushResponse>(path, cts.Token, null, pushRequest);
            }
            return response;
        }

        public async Task<RegisterTokenResponse> RegisterTokenAsync(RegisterToken token)
        {
            var cts = new CancellationTokenSource();
            var path = "/notification/register";

            RegisterTokenResponse response = null;
            using (UserDialogRepository.Progress("Updating Device Information"))
            {
                response = await PostJsonData<RegisterTokenResponse>(path, cts.Token, null, token);
            }
            return response;
        }

        /// <summary>
        /// This uses the same path as RegisterTokenAsync, so registering and removing a token
        /// differ only in the helper called: DeleteJsonData here and PostJsonData there.
        /// </summary>
        public async Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token)
        {
            var cts = new CancellationTokenSource();
            var path = "/notification/register";

            return await DeleteJsonData<DeleteTokenResponse>(path, cts.Token, null, token);
        }

        /// <summary>
        /// This sends the same delete request as the overload above, but through
        /// CustomRequestJsonData with an explicit HttpMethod.Delete and the caller's baseUri,
        /// instead of the base address that DeleteJsonData uses.
        /// </summary>
        public async Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token, string baseUri)
        {
            var cts = new CancellationTokenSource();
            var path = "/notification/register";

            return await CustomRequestJsonData<DeleteTokenResponse>(path, baseUri, cts.Token, HttpMethod.Delete, null, token);
        }

        public async Task<UpdateAliasResponse> UpdateTokenAliasAsync(UpdateAlias newAlias)
        {
            var cts = new CancellationTokenSource();
            var path = "/notification/alias";

            UpdateAliasResponse response = null;
            using (UserDialogRepository.Progress("Updating Device Information"))
            {
                response = await PostJsonData<UpdateAliasResponse>(path, cts.Token, null, newAlias);
            }
            return response;
        }

        #endregion
    }
}
