/*
 * Posts an activation request built from the app model to the account endpoint, with a progress
 * dialog shown while it runs. It also overrides how request paths become REST URIs: the newer API
 * prefix and a query string are added only when query parameters are supplied.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Activation;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Activation;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.Utilities.Factories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.Activation
{
    public class CustomerActivationRepository : TeloSetupAuthenticatedRestRepository, ICustomerActivationRepository
    {
        public CustomerActivationRepository(IUserDialogRepository userDialogRepository, IConfigService configService, IAppModel appModel, 
            IAuthenticationService authenticationService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService)
            : base(userDialogRepository, configService, appModel, authenticationService, loggerService, cslRepository, jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        protected override string RestUriFromDataUri(string dataUrl, Dictionary<string, object> queryParams = null)
        {
            // With no parameters the path is returned as given, without NewerVersionApiPrefix.
            // With parameters, a path "/a" becomes NewerVersionApiPrefix + "/a?" followed by
            // ToQueryString's output for the dictionary.
            if (queryParams == null)
                return dataUrl;

            return NewerVersionApiPrefix + dataUrl + "?" + queryParams.ToQueryString(",");
        }

        public async Task<CustomerActivationResponse> ActivateCustomerAsync()
        {
            var postData = CustomerActivationRequestFactory.Create(AppModel);

            var cancelTokenSource = new CancellationTokenSource();
            // The await sits inside the using block, so the progress dialog stays up until the
            // post finishes. The token source isn't handed to the dialog, and nothing in this
            // method cancels it.
            using (UserDialogRepository.Progress("Activating Account"))
            {
                return await PostJsonData<CustomerActivationResponse>("/account/myooma", cancelTokenSource.Token, jsonObject: postData);
            }
        }
    }
}
