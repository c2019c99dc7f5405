/*
 * Fetches the list of LTE billing plans and activates a chosen plan, both against the
 * /service/lte/plan path: the fetch goes through GetData and the activation through PostJsonData.
 * Each call is wrapped in a progress dialog from UserDialogRepository, and the response is
 * returned unchanged, null included. Outside production, after a successful plan fetch, the first
 * plan's Title is passed to AddPropertyIfInvalid, and any names it collects go to
 * ShowDebugMessageIfInvalidPropertiesAsync along with the response message stripped of HTML tags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteBillingPlans;
using Zenvaria.Interfaces.Extensions;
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
    public class LteBillingPlansRepository : TeloSetupAuthenticatedRestRepository, ILteBillingPlansRepository
    {
        public LteBillingPlansRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository, IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        // adds a prefix + a query string to the end of the uri.
        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            // With no query dictionary the path is returned untouched and gets no
            // NewerVersionApiPrefix. Any dictionary, even an empty one, gets the prefix and the
            // '?' separator, with its pairs formatted by ToQueryString using ',' as its argument.
            if (queryParams == null) return dataUrl;

            return NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString(",");
        }

        public async Task<LteBillingPlansResponse> GetListBillingPlansAsync()
        {
            var cancelSource = new CancellationTokenSource();
            var uri = "/service/lte/plan";
            LteBillingPlansResponse response;
            using (UserDialogRepository.Progress(cancelSource, "Retrieving billing plans..."))
            {
                // The progress dialog is disposed when this block ends, so it covers only the
                // network call and not the debug check below.
                response = await GetData<LteBillingPlansResponse>(uri, cancelSource.Token);
            }
            if (!ConfigService.IsProduction)
            {
                // A null response or a failed one skips the check, because the null-conditional
                // with ?? false counts a null response as not successful.
                if (response?.IsSuccessful ?? false)
                {
                    var invalidPropertyNames = new List<string>();
                    // Only the first plan is inspected. An empty PlanList makes FirstOrDefault
                    // return null, and the ?. then passes a null Title on.
                    AddPropertyIfInvalid(invalidPropertyNames, response.PlanList.FirstOrDefault()?.Title, "options");
                    await ShowDebugMessageIfInvalidPropertiesAsync(invalidPropertyNames, uri, response.Message.StripHtmlTags());
                }
            }
            return response;
        }

        public async Task<ActivateLteBillingPlanResponse> ActivateLteBillingPlanAsync(ActivateLteBillingPlanRequest activationRequest)
        {
            var cancelSource = new CancellationTokenSource();
            var uri = "/service/lte/plan";
            ActivateLteBillingPlanResponse response = null;
            // Unlike the plan fetch, this progress overload is not given cancelSource. The post
            // reuses the fetch path, so only the call, PostJsonData rather than GetData, tells the
            // two requests apart.
            using (UserDialogRepository.Progress("Activating the plan..."))
            {
                response = await PostJsonData<ActivateLteBillingPlanResponse>(uri, cancelSource.Token, jsonObject: activationRequest);
            }
            return response;
        }
    }
}
