/*
 * Fakes the push-notification server. Each method parses one of the fixed success strings declared
 * below through GetResult. It then stamps HTTP 200 and the reason phrase "OK" onto the typed
 * response before returning it. No request argument affects the reply, and the two
 * DeleteTokenAsync overloads behave identically.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PushService;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups
{
    public class MockPushServerRepository : MockRestRepository, IPushServerRepository
    {
        /// <summary>
        /// These bodies use single-quoted JSON and carry only a status field. The
        /// token-registration and alias bodies also carry an events flag set to false. None of them
        /// includes HTTP metadata.
        /// </summary>
        private const string SendPushSuccessResponse = @"{'status': 'success'}";
        private const string RegisterTokenSuccessResponse = @"{'status': 'success','events': false}";
        private const string DeleteTokenSuccessResponse = @"{'status': 'success'}";
        private const string UpdateAliasSuccessResponse = @"{'status': 'success','events': false}";
        private const string RegisterTokenFailureResponse = @"{'status': 'error','description': 'app_name is required'}";

        public MockPushServerRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<SendPushResponse> SendPushAsync(SendPushRequest pushRequest)
        {
            var sendPushResponse = await GetResult<SendPushResponse>(SendPushSuccessResponse);

            // These are set after parsing because the canned JSON has no HTTP status or reason
            // phrase to supply them. The same pair of assignments follows every parse in this
            // class.
            sendPushResponse.HttpStatusCode = System.Net.HttpStatusCode.OK;
            sendPushResponse.HttpReasonPhrase = "OK";

            return sendPushResponse;
        }

        public async Task<RegisterTokenResponse> RegisterTokenAsync(RegisterToken token)
        {
            var registerTokenResponse = await GetResult<RegisterTokenResponse>(RegisterTokenSuccessResponse);

            registerTokenResponse.HttpStatusCode = System.Net.HttpStatusCode.OK;
            registerTokenResponse.HttpReasonPhrase = "OK";

            return registerTokenResponse;
        }

        public async Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token)
        {
            var deleteTokenResponse = await GetResult<DeleteTokenResponse>(DeleteTokenSuccessResponse);

            deleteTokenResponse.HttpStatusCode = System.Net.HttpStatusCode.OK;
            deleteTokenResponse.HttpReasonPhrase = "OK";

            return deleteTokenResponse;
        }

        /// <summary>
        /// The baseUri argument plays no part, so this overload returns the same success response
        /// as the one without it.
        /// </summary>
        public async Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token, string baseUri)
        {
            var deleteTokenResponse = await GetResult<DeleteTokenResponse>(DeleteTokenSuccessResponse);

            deleteTokenResponse.HttpStatusCode = System.Net.HttpStatusCode.OK;
            deleteTokenResponse.HttpReasonPhrase = "OK";

            return deleteTokenResponse;
        }

        public async Task<UpdateAliasResponse> UpdateTokenAliasAsync(UpdateAlias newAlias)
        {
            var updateAliasResponse = await GetResult<UpdateAliasResponse>(UpdateAliasSuccessResponse);

            updateAliasResponse.HttpStatusCode = System.Net.HttpStatusCode.OK;
            updateAliasResponse.HttpReasonPhrase = "OK";

            return updateAliasResponse;
        }
    }
}
