/*
 * Declares the token calls: a request token obtained with a phase-one signature, then an access
 * token that takes that request token with credentials and a phase-two signature, and revocation.
 * Each call accepts a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Authentication;

namespace Zenvaria.Interfaces.Repositories.Authentication
{
    public interface IAuthenticationRepository
    {
        Task<AccessTokenResponse> GetAccessTokenAsync(string requestToken, string userName, string password, string phaseTwoSignature, CancellationToken cancellationToken);

        Task<RequestTokenResponse> GetRequestTokenAsync(string timestamp, string hardId, string appId, string phaseOneSignature, string versionId, CancellationToken cancellationToken);

        Task<RevokeTokenResponse> RevokeAccessTokenAsync(string accessToken, string signature, CancellationToken cancellationToken);
    }
}
