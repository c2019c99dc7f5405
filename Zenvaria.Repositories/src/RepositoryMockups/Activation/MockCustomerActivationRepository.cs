/*
 * Serves a fixed customer activation response without any network call. It parses a canned success
 * JSON body through the mock base class and then sets an HTTP status of 201 Created on the result.
 */
using Zenvaria.DataStructures.Models.Activation;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Activation;
using Zenvaria.Repositories.BaseRepositories;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.RepositoryMockups.Activation
{
    public class MockCustomerActivationRepository : MockRestRepository, ICustomerActivationRepository
    {
        public MockCustomerActivationRepository(IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        #region ICustomerActivationRepository Implementation

        /// <summary>
        /// Canned body for a rejected card, with status 400 and a user-facing message.
        /// </summary>
        private const string FailedActivationResponse = "{\"status\":400,\"pk\":\"ns6euw49cpfxtvzjvkcbw6xm7m7pa9yt\",\"message\":\"Credit card couldn't be added! Please check your billing information and try again.\"}";
        private const string SuccessfulActivationResponse = "{\"status\":200,\"customer_pk\":\"nc68wkf2dht9r6mbhfjjhcsyj4mxtk4u\"}";

        public async Task<CustomerActivationResponse> ActivateCustomerAsync()
        {
            // The body reports status 200 and a customer_pk, but the HTTP fields set below report
            // 201 Created.
            var response = await GetResult<CustomerActivationResponse>(SuccessfulActivationResponse);
            // Set after parsing, so these values replace whatever GetResult left in them.
            response.HttpStatusCode = System.Net.HttpStatusCode.Created;
            response.HttpReasonPhrase = "Created";
            return response;
        }

        #endregion
    }
}
