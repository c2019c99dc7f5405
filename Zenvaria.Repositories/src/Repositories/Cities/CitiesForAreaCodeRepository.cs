/*
 * Fetches the cities for a numeric area code and wraps the raw API result in a
 * CitiesForAreaCodeResponse. A progress dialog that shares the request's cancellation source is
 * shown while it runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Cities;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.Cities;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.Cities
{
    public class CitiesForAreaCodeRepository : TeloSetupAuthenticatedRestRepository, ICitiesForAreaCodeRepository
    {
        public CitiesForAreaCodeRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, 
            IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) 
            : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        public async Task<CitiesForAreaCodeResponse> GetCitiesForAreaCode(int areaCode)
        {
            var cancelSource = new CancellationTokenSource();

            using (UserDialogRepository.Progress(cancelSource, "Retrieving Cities"))
            {
                // For areaCode 415 the path is "/did_request/overlays/415". The int is formatted
                // straight into it, so a negative code gives "-415".
                var response = await GetData<CitiesForAreaCodeResponse.ApiResult>($"/did_request/overlays/{areaCode}", cancelSource.Token);
                // Checked after the await: if the source was cancelled, null is returned instead
                // of a wrapped result, so callers must handle null.
                if (cancelSource.Token.IsCancellationRequested)
                    return null;
                // Otherwise the response is wrapped as returned, even if it is null.
                return new CitiesForAreaCodeResponse(response);
            }
        }

    }
}
