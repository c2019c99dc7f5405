/*
 * Calls the authentication API to get a request token, to exchange credentials and a signature for
 * an access token, and to revoke an access token. Unlike the authenticated repositories, it
 * derives from TeloSetupRestRepository and points its base URL at the configured authentication
 * API. Each method only packs its arguments into a dictionary keyed by the request's field names.
 * It then hands that dictionary, with the caller's cancellation token, to the base GetData or
 * DeleteData, and shows no progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.RestRepositories.BaseRepositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Repositories.BaseRepositories;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.Repositories.Repositories.Authentication
{
    public class AuthenticationRepository : TeloSetupRestRepository, IAuthenticationRepository
    {
        public AuthenticationRepository(IUserDialogRepository userDialogRepository, IConfigService configService, ILoggerService loggerService, ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService, IHttpClientRepository httpClientRepository, IZenvariaRestService zenvariaRestService) : base(userDialogRepository, configService, loggerService, cslRepository,
                jsonDataFilterService, httpClientRepository, zenvariaRestService)
        {
        }

        /// <summary>
        /// Builds a fresh Uri on every read, so a changed config value is picked up. A null value
        /// throws ArgumentNullException, and a string that isn't a valid URI throws
        /// UriFormatException.
        /// </summary>
        protected override Uri BaseHttpUrl => new Uri(ConfigService.AuthApiBaseUri);

        public async Task<AccessTokenResponse> GetAccessTokenAsync(string requestToken, string userName, string password, string phaseTwoSignature, CancellationToken cancellationToken)
        {
            // The keys are the field names sent to the server, so renaming one changes the
            // request. Null argument values are stored as they are.
            var bodyContent = new Dictionary<string, object>
            {
                {"request_token", requestToken},
                {"username", userName},
                {"password", password},
                {"signature", phaseTwoSignature}
            };

            return await GetData<AccessTokenResponse>("/sessions", cancellationToken, bodyContent);
        }

        public async Task<RevokeTokenResponse> RevokeAccessTokenAsync(string accessToken, string signature, CancellationToken cancellationToken)
        {
            var bodyContent = new Dictionary<string, object>
            {
                {"access_token", accessToken},
                {"signature", signature}
            };

            // Uses the same "/sessions" path as GetAccessTokenAsync; only the base method called
            // differs.
            return await DeleteData<RevokeTokenResponse>("/sessions", cancellationToken, bodyContent);
        }

        public async Task<RequestTokenResponse> GetRequestTokenAsync(string timestamp, string hardId, string appId, string phaseOneSignature, string versionId, CancellationToken cancellationToken)
        {
            var bodyContent = new Dictionary<string, object>
            {
                {"time", timestamp},
                {"hard_id", hardId},
                {"app_id", appId},
                {"signature", phaseOneSignature},
                {"version_id", versionId}
            };

            return await GetData<RequestTokenResponse>("/ooauth/request_token", cancellationToken, bodyContent);
        }
    }
}
