using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Authentication;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Login, logout and access token handling.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Revokes the current token; the "Try" prefix marks a call that may fail without ending
        /// the session flow.
        /// </summary>
        Task<RevokeTokenResponse> TryLogoutAsync(CancellationToken cancelToken);

        /// <summary>
        /// Logs in with phone number and password.
        /// </summary>
        Task<AccessTokenResponse> TryLoginAsync(string phoneNumber, string password, CancellationToken cancelToken);

        /// <summary>
        /// Gets the access token.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<AccessTokenResponse> GetAccessTokenAsync(string userName, string password, CancellationToken cancellationToken);

        /// <summary>
        /// Revokes the access token.
        /// </summary>
        /// <param name="accessToken">Access token.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<RevokeTokenResponse> RevokeAccessTokenAsync(string accessToken, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the access token.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<bool> UpdateAccessTokenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Resets the access token parameter.
        /// </summary>
        /// <param name="requestParams">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task ResetAccessTokenParamAsync(IDictionary<string, object> requestParams, CancellationToken cancellationToken);

        /// <summary>
        /// Adds the access token to the request parameters.
        /// </summary>
        /// <param name="requestParams">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<bool> AddAccessTokenToParamsAsync(IDictionary<string, object> requestParams, CancellationToken cancellationToken);
    }
}
