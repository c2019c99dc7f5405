/*
 * Returns canned authentication responses for the request-token, access-token and revoke steps.
 * Only GetRequestTokenAsync computes anything: it builds a request token and secret with MD5 from
 * the hardware id, the configured app secret and the timestamp, so the same inputs always give the
 * same pair. The access token and revoke results are fixed JSON. Every cancellation token argument
 * is ignored.
 */
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Services;
using Zenvaria.Repositories.BaseRepositories;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.RepositoryMockups.Authentication
{
    public class MockAuthenticationRepository : MockRestRepository, IAuthenticationRepository
    {
        public MockAuthenticationRepository(IUserDialogRepository userDialogRepository, IConfigService configService,
            IMd5HashRepository md5HashRepository)
            : base(userDialogRepository)
        {
            // Stored here because the base constructor takes only the dialog repository, and
            // GetRequestTokenAsync needs both services.
            ConfigService = configService;
            Md5HashRepository = md5HashRepository;
        }

        #region IAuthenticationRepository Implementation

        /// <summary>
        /// Every argument is ignored, and the same access token and "en_ca" locale come back on
        /// each call.
        /// </summary>
        public async Task<AccessTokenResponse> GetAccessTokenAsync(string requestToken, string userName, string password,
            string phaseTwoSignature, CancellationToken cancellationToken) => await GetResult<AccessTokenResponse>(
            "{\"success\":true,\"access_token\":\"17d727fef9fb093be39975400e409bf96b04bd9a0b4838959c01bbc71ebb623d\", \"locale\":\"en_ca\"}");

        public async Task<RequestTokenResponse> GetRequestTokenAsync(string timestamp, string hardId, string appId,
            string phaseOneSignature, string versionId, CancellationToken cancellationToken)
        {
            // The request token is the MD5 hex digest of hardId followed by
            // ConfigService.AppSecretKey, so it depends only on those two values.
            var requestToken = Md5HashRepository.GetMd5HexDigest(hardId + ConfigService.AppSecretKey);
            // Hashes the request token followed by the timestamp, so the secret changes with each
            // timestamp even when the token does not.
            var requestSecret = Md5HashRepository.GetMd5HexDigest(requestToken + timestamp);

            // The two digests are spliced into the JSON text directly and then parsed like a
            // server reply.
            return await GetResult<RequestTokenResponse>("{\"request_secret\":\"" + requestSecret + "\",\"request_token\":\""
                + requestToken + "\",\"success\":true}");
        }

        public async Task<RevokeTokenResponse> RevokeAccessTokenAsync(string accessToken, string signature,
            CancellationToken cancellationToken) => await GetResult<RevokeTokenResponse>("{\"success\":true}");

        #endregion

        private IConfigService ConfigService { get; }
        private IMd5HashRepository Md5HashRepository { get; }
    }
}
