/*
 * Fetches the market redirect URL from the "/service/lte/store" endpoint while a cancellable
 * progress dialog is shown, then returns the response's redirect URL. Outside production, a
 * successful response is also checked for a missing or invalid redirect URL, and a debug message
 * is shown if one is found. The class adds its own rule for building REST URIs from data URIs and
 * otherwise relies on its authenticated REST base class.
 */
using Zenvaria.DataStructures.Models;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.Repositories
{
    public class ZenvariaMarketRepository : TeloSetupAuthenticatedRestRepository, IZenvariaMarketRepository
    {
        public ZenvariaMarketRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel,
            IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService)
            : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService,
                  httpClientRepository, zenvariaRestService)
        {
        }

        #region IZenvariaMarketRepository Implementation

        /// <summary>
        /// With no query parameters the data URL is returned as is, without NewerVersionApiPrefix.
        /// With parameters, "/x" and {a: 1} become NewerVersionApiPrefix + "/x?" +
        /// queryParams.ToQueryString(","), so the prefix is only added when a query string is
        /// added.
        /// </summary>
        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null) =>
            queryParams == null ? dataUrl : NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString(",");

        public async Task<string> GetZenvariaMarketAsync()
        {
            // The same source is handed to the progress dialog and its token to GetData, so both
            // share one cancellation state.
            var cancellationTokenSource = new CancellationTokenSource();
            var uri = "/service/lte/store";
            ZenvariaMarketResponse response;
            // The using block disposes the progress dialog once GetData finishes or throws, before
            // any debug check runs.
            using (UserDialogRepository.Progress(cancellationTokenSource, "Opening Zenvaria Market..."))
                response = await GetData<ZenvariaMarketResponse>(uri, cancellationTokenSource.Token, null);

            // The debug check runs only outside production and only on a non-null response that
            // reports success.
            if (!ConfigService.IsProduction && (response?.IsSuccessful ?? false))
            {
                var invalidPropertiesList = new List<string>();
                // "redirect_url" is the name reported in the debug message if the RedirectUrl
                // value is judged invalid.
                AddPropertyIfInvalid(invalidPropertiesList, response.RedirectUrl, "redirect_url");

                await ShowDebugMessageIfInvalidPropertiesAsync(invalidPropertiesList, uri, response.Message.StripHtmlTags());
            }

            // Returns null when no response came back.
            return response?.RedirectUrl;
        }

        #endregion
    }
}
