/*
 * Requests the payment vault URL with a client=mobile query parameter under a progress dialog.
 * Outside production, it then passes any invalid property names to
 * ShowDebugMessageIfInvalidPropertiesAsync. It uses the same URI rule as
 * CustomerActivationRepository: the newer API prefix and a query string are added only when
 * parameters exist.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.CreditCard;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.CreditCard;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.CreditCard
{
    public class CreditCardRepository : TeloSetupAuthenticatedRestRepository, ICreditCardRepository
    {
        public CreditCardRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService)
            : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            if (queryParams == null) return dataUrl;
            return NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString(",");
        }

        public async Task<CreditCardOssVaultUrlResponse> GetOssVaultUrlAsync()
        {
            var cancelSource = new CancellationTokenSource();
            var getUrl = "/payments/vault_url";
            // A non-null dictionary is what RestUriFromDataUri needs before it adds
            // NewerVersionApiPrefix and a query string to a path.
            var queryParams = new Dictionary<string, object> {{"client", "mobile"}};
            CreditCardOssVaultUrlResponse response;
            // The dialog closes before validation starts, so any debug message comes after it. Its
            // token source isn't handed to the dialog.
            using (UserDialogRepository.Progress("Retrieving data..."))
            {
                response = await GetData<CreditCardOssVaultUrlResponse>(getUrl, cancelSource.Token, queryParams);
            }

            // Validation runs only outside production, and only when the response is non-null and
            // successful; a null response makes the check false. The response is returned
            // unchanged either way.
            if (!ConfigService.IsProduction)
                if (response?.IsSuccessful ?? false)
                {
                    var invalidPropertyNames = new List<string>();
                    AddPropertyIfInvalid(invalidPropertyNames, response.Url, "url");
                    await ShowDebugMessageIfInvalidPropertiesAsync(invalidPropertyNames, getUrl, response.Message.StripHtmlTags());
                }

            return response;
        }
    }
}
