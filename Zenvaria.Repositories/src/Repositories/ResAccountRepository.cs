/*
 * Loads the account's services from the server through the base class's authenticated GET helper,
 * inside a progress handle. The class holds no state, and GetServicesAsync is its only operation.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.PlatformRepositories;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.Repositories
{
    public class ResAccountRepository : TeloSetupAuthenticatedRestRepository, IResAccountRepository
	{
        public ResAccountRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        #region IResAccountRepository implementation

        public async Task<ResAccountResponse> GetServicesAsync()
        {
            // A new source is created on every call, and its token reaches only this request.
            var cts = new CancellationTokenSource();

            // The return sits inside the using block, so the progress handle is disposed only
            // after the awaited GET has produced its result or thrown.
            using (UserDialogRepository.Progress("Loading user data..."))
            {
                return await GetData<ResAccountResponse>("/res/account/services", cts.Token);
            }
        }

        #endregion
    }
}
