/*
 * Fetches the legal billing disclaimer text for one state or province from the authenticated REST
 * API while a progress dialog is shown. Its path override sends requests that carry query
 * parameters to the newer API version, and a request cancelled before it finishes yields null
 * instead of data.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PremierTrialDisclaimer;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.PremierTrialDisclaimer;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.PremierTrialDisclaimer
{
    public class PremierTrialDisclaimerRepository : TeloSetupAuthenticatedRestRepository, IPremierTrialDisclaimerRepository
    {
        public PremierTrialDisclaimerRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel,
            IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService,
            IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel,
            authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService) { }

        /// <summary>
        /// With no query parameters the path is returned as given; otherwise NewerVersionApiPrefix
        /// goes in front and the parameters, rendered by ToQueryString, follow a "?".
        /// </summary>
        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            if (queryParams == null)
            {
                return dataUrl;
            }

            return NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString();
        }

        public async Task<PremierTrialDisclaimerResponse> GetLegalContentData(string stateCode)
        {
            var cancelSource = new CancellationTokenSource();

            using (UserDialogRepository.Progress(cancelSource, "Retrieving Data"))
            {
                // The state code goes in as the "state" parameter, and passing a dictionary here
                // rather than null is what selects the prefixed branch of RestUriFromDataUri.
                var queryParams = new Dictionary<string, object>
                {
                    {"state", stateCode}
                };
                var data = await GetData<PremierTrialDisclaimerResponse>("/legal/billing", cancelSource.Token, queryParams);

                // Data that arrives after cancellation has been requested is discarded, so callers
                // must handle a null result.
                if (cancelSource.Token.IsCancellationRequested)
                {
                    return null;
                }

                return data;
            }
        }
    }
}
