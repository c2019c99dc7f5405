/*
 * Signs users in and out against an authentication backend through a two-step token exchange,
 * keeping the resulting tokens and credentials on the shared app model. Getting an access token
 * first fetches a request token signed with an MD5 digest of a timestamp, a device-derived id and
 * the app secret, and checks the reply against digests computed locally. It then asks for an
 * access token with a digest over the request token, user name, password and secret. Callers put
 * the token into request parameters through AddAccessTokenToParamsAsync or
 * ResetAccessTokenParamAsync, which fetch one on demand from saved or guest credentials. Logout
 * revokes the token and, when that succeeds or the reply is Unauthorized, wipes credentials,
 * activation data, local notifications and two cache entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
#pragma warning disable IDE0005 //itsabug: https://github.com/dotnet/roslyn/issues/19503
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Utilities;
using Zenvaria.DataStructures.Exceptions;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Defines Authentication helper methods for preparing data for accessing authentication
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// The access token parameter name.
        /// </summary>
        public const string ACCESS_TOKEN_PARAM_NAME = "access_token";
        /// <summary>
        /// Held as Lazy so the push notification service is only created when the
        /// PushNotificationService property is first read, not when this class is constructed.
        /// </summary>
        private readonly Lazy<IPushNotificationService> _pushNotificationService;
        /// <summary>
        /// Created on first read of ZenvariaBleStatusService, which in this class happens only
        /// during logout.
        /// </summary>
        private readonly Lazy<IZenvariaBleStatusService> _bleService;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationService"/> class.
        /// </summary>
        /// <param name="authenticationRepository"><see cref="IAuthenticationRepository"/>.</param>
        /// <param name="appModel"><see cref="IAppModel"/>.</param>
        /// <param name="crossDeviceInfoRepository"><see cref="ICrossDeviceInfoRepository"/>.</param>
        /// <param name="md5HashRepository"><see cref="IMd5HashRepository"/>.</param>
        /// <param name="configService"><see cref="IConfigService"/>.</param>
        /// <param name="cslRepository"><see cref="ICslRepository"/>.</param>
        /// <param name="zenvariaRestService"><see cref="IZenvariaRestService"/>.</param>
        /// <param name="pushNotificationRepository"><see cref="IPushNotificationRepository"/>.</param>
        public AuthenticationService(IAuthenticationRepository authenticationRepository,
            IAppModel appModel, 
            ICrossDeviceInfoRepository crossDeviceInfoRepository,
            IMd5HashRepository md5HashRepository,
            IConfigService configService,
            Lazy<IPushNotificationService> pushNotificationService,
            Lazy<IZenvariaBleStatusService> bleService,
            ICslRepository cslRepository,
            ICacheService cacheService,
            IZenvariaRestService zenvariaRestService,
            IPushNotificationRepository pushNotificationRepository)
        {
            // No argument is checked for null here, so a null dependency only fails when the
            // member that uses it runs.
            AuthenticationRepository = authenticationRepository;
            AppModel = appModel;
            CrossDeviceInfoRepository = crossDeviceInfoRepository;
            Md5HashRepository = md5HashRepository;
            ConfigService = configService;
            _pushNotificationService = pushNotificationService;
            _bleService = bleService;
            CslRepository = cslRepository;
            CacheService = cacheService;
            ZenvariaRestService = zenvariaRestService;
            PushNotificationRepository = pushNotificationRepository;
        }

        #region "helpers"

        /// <summary>
        /// Gets the Md5 Hash repository.
        /// </summary>
        /// <value>The md5 hash repository.</value>
        private IMd5HashRepository Md5HashRepository { get; }

        /// <summary>
        /// Gets the Host Info repository.
        /// </summary>
        /// <value>The host info repository.</value>
        private ICrossDeviceInfoRepository CrossDeviceInfoRepository { get; }

        /// <summary>
        /// Gets the application model.
        /// </summary>
        /// <value>The application model.</value>
        private IAppModel AppModel { get; }

        /// <summary>
        /// Gets the authorization repository.
        /// </summary>
        /// <value>The authorization repository.</value>
        private IAuthenticationRepository AuthenticationRepository { get; }

        /// <summary>
        /// The configuration service
        /// </summary>
        private IConfigService ConfigService { get; }

        /// <summary>
        /// The push notification service
        /// </summary>
        private IPushNotificationService PushNotificationService { get { return _pushNotificationService.Value; } }

        /// <summary>
        /// The zenvariaBleStatus Service
        /// </summary>
        private IZenvariaBleStatusService ZenvariaBleStatusService { get { return _bleService.Value; } }

        /// <summary>
        /// Gets the csl repository.
        /// </summary>
        /// <value>The csl repository.</value>
        private ICslRepository CslRepository { get; }

        /// <summary>
        /// Gets our cache service.
        /// </summary>
        /// <value>Our Cache Service</value>
        private ICacheService CacheService { get; }

        /// <summary>
        /// Gets the Zenvaria REST API service.
        /// </summary>
        /// <value>The Zenvaria REST API service.</value>
        private IZenvariaRestService ZenvariaRestService { get; }

        /// <summary>
        /// Gets the push notification repository.
        /// </summary>
        /// <value>The push notification repository.</value>
        private IPushNotificationRepository PushNotificationRepository { get; }


        #endregion "helpers"

        #region TryLogin/Out

        /// <inheritdoc cref="IAuthenticationService.TryLogoutAsync"/>
        public async Task<RevokeTokenResponse> TryLogoutAsync(CancellationToken cancelToken)
        {
            // Revocation is signed with an MD5 digest of the token followed by the app secret.
            var revokeResp = await RevokeAccessTokenAsync(AppModel.AccessToken, cancelToken);

            // Unauthorized is handled like success, so local state is still wiped. Any other
            // failure leaves every saved value in place and the user stays signed in.
            if (revokeResp.IsSuccessful || revokeResp.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // Need to wipe saved credentials
                AppModel.ExistingAccountPhoneNumber = null;
                AppModel.ExistingAccountPassword = null;
                AppModel.AccessToken = null;
                AppModel.UserLocale = null;
                AppModel.RequestToken = null;
                // Runs before the activation fields below are cleared, so the push token update
                // that follows still reads the populated activation info.
                AppModel.UserState.ResetModel();
                PushNotificationRepository.CancelAllLocalNotifications();
                // Awaited in the middle of the wipe, so if it throws, the activation fields and
                // cache entries after it are left uncleared.
                await PushNotificationService.UpdateTokenNameAsync(string.Empty, AppModel.ActivationInfo.GetMyxId());
                AppModel.ActivationInfo.DeviceCode = string.Empty;
				AppModel.ActivationInfo.Imei = string.Empty;
				AppModel.ActivationInfo.Iccid = string.Empty;
				AppModel.ActivationInfo.ClearProductFeatures();
                // DateTime.MinValue stands in for an unset timestamp, because a DateTime cannot be
                // null.
                AppModel.TeloInstallationTimeStamp = DateTime.MinValue;
                AppModel.ActivationInfo.CustomerPrimaryKey = null;
                // Reading this property creates the lazy BLE status service if nothing has done so
                // yet.
                ZenvariaBleStatusService.SetActivationCode(null);

                // Reset CacheServices
                CacheService.Clear(CacheServiceKeys.UserSummaryInfo);
                CacheService.Clear(CacheServiceKeys.WiFiMyNeighborDevices);
            }

            // Returned whether or not the wipe ran, so callers must check IsSuccessful themselves.
            return revokeResp;
        }

        /// <inheritdoc cref="IAuthenticationService.TryLoginAsync"/>
        public async Task<AccessTokenResponse> TryLoginAsync(string phoneNumber, string password, CancellationToken cancelToken)
        {
            // Can be null, or a failure with no AccessToken. In both cases nothing is stored and
            // the response is passed back unchanged.
            var authResponse = await GetAccessTokenAsync(phoneNumber, password, cancelToken);
            if (authResponse?.AccessToken != null)
            {
                AppModel.AccessToken = authResponse.AccessToken;
                // Dashes are removed before saving, so "555-123-4567" is stored as "5551234567".
                AppModel.ExistingAccountPhoneNumber = phoneNumber.Replace("-", string.Empty);
                // Saved so that UpdateAccessTokenAsync can sign in again without prompting once
                // the access token has been cleared.
                AppModel.ExistingAccountPassword = password;
                AppModel.UserLocale = authResponse.Locale;
                // Runs only after the new token is on the model, so token registration can rely on
                // a signed-in session.
                await PushNotificationService.RegisterPushTokenAsync(false);
            }

            return authResponse;
        }

        #endregion TryLogin/Out

        #region AccessToken management

        /// <inheritdoc cref="IAuthenticationService.GetAccessTokenAsync"/>
        public async Task<AccessTokenResponse> GetAccessTokenAsync(string userName, string password, CancellationToken cancellationToken)
        {
            // Cleared first, so a failed request-token step leaves no stale request token on the
            // model.
            AppModel.RequestToken = null;

            var requestTokenResponse = await GetRequestTokenAsync(cancellationToken);
            // Null is passed straight through, and UpdateAccessTokenAsync treats it as a failed
            // attempt rather than throwing.
            if (requestTokenResponse == null)
            {
                return null;
            }
            if (!requestTokenResponse.IsSuccessful)
            {
                // The request-token failure is copied into an AccessTokenResponse so callers
                // handle a single response type. Its AccessToken stays null.
                var error = new AccessTokenResponse();
                error.Status = requestTokenResponse.Status;
                error.HttpStatusCode = requestTokenResponse.HttpStatusCode;
                error.Message = requestTokenResponse.Message;

                return error;
            }

            AppModel.RequestToken = requestTokenResponse.RequestToken;
            // The parts are joined with no separators: request token, user name, password, then
            // secret. With "rt1", "u", "p" and "s", the digest is taken over "rt1ups".
            var hash = Md5HashRepository.GetMd5HexDigest(AppModel.RequestToken + userName + password + ConfigService.AppSecretKey);


            return await AuthenticationRepository.GetAccessTokenAsync(AppModel.RequestToken, userName, password, hash, cancellationToken);
        }

        /// <inheritdoc cref="IAuthenticationService.RevokeAccessTokenAsync"/>
        public async Task<RevokeTokenResponse> RevokeAccessTokenAsync(string accessToken, CancellationToken cancellationToken)
        {
            return await AuthenticationRepository.RevokeAccessTokenAsync(accessToken, Md5HashRepository.GetMd5HexDigest(accessToken + ConfigService.AppSecretKey), cancellationToken);
        }

        /// <summary>
        /// Builds a signed request for a request token, checks the reply by recomputing two
        /// digests, and turns any exception into a response object instead of throwing.
        /// </summary>
        private async Task<RequestTokenResponse> GetRequestTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Generate timestamp
                var rand = new Random();
                // Unix time multiplied by 1000 plus a random value from 0 to 998, which
                // Random.Next(999) yields. For example, 1000 gives 1000000, and adding 417 gives
                // "1000417".
                var timestamp = string.Format("{0}", ZenvariaDateTimeUtility.ConvertToUnixTime(DateTime.UtcNow, DateTimeKind.Utc) * 1000 + rand.Next(999));
                var hardId = CrossDeviceInfoRepository.GenerateAppId();
                string hash = Md5HashRepository.GetMd5HexDigest(timestamp + hardId + ConfigService.AppSecretKey);

                // An MD5 hex digest is always 32 characters long. Anything else returns BadRequest
                // without making the remote call.
                if (string.IsNullOrWhiteSpace(hash) || hash.Length != 32)
                {
                    return new RequestTokenResponse() { HttpStatusCode = System.Net.HttpStatusCode.BadRequest };
                }

                string appVersion = CrossDeviceInfoRepository.GetCurrentTrackingVersion();
                // A constant string, not read from configuration.
                string appId = "android_app";
                var requestTokenResponse = await AuthenticationRepository.GetRequestTokenAsync(timestamp, hardId, appId, hash, appVersion, cancellationToken);

                // The checks below run only when a request token came back. A reply without one is
                // returned unchecked and left to the caller's IsSuccessful test.
                if (requestTokenResponse?.RequestToken != null)
                {
                    var hardIdMd5 = Md5HashRepository.GetMd5HexDigest(hardId + ConfigService.AppSecretKey);
                    var requestSecret = Md5HashRepository.GetMd5HexDigest(requestTokenResponse?.RequestToken + timestamp);
                    // The token must equal MD5(hardId + secret), and the secret must equal
                    // MD5(token + timestamp). On a mismatch the method reports BadRequest, so
                    // GetAccessTokenAsync stops before asking for an access token.
                    if (requestTokenResponse?.RequestToken != hardIdMd5 || requestTokenResponse?.RequestSecret != requestSecret)
                    {
                        return new RequestTokenResponse() { HttpStatusCode = System.Net.HttpStatusCode.BadRequest };
                    }
                }

                return requestTokenResponse;
            }
            catch (Exception ex)
            {
                // Every exception from the steps above, including cancellation, is converted by
                // HandleException into a RequestTokenResponse.
                return ZenvariaRestService.HandleException<RequestTokenResponse>(ex);
            }
        }

        /// <summary>
        /// Used when no saved credentials exist, signing in with the guest login and password from
        /// configuration.
        /// </summary>
        private async Task<AccessTokenResponse> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            return await GetAccessTokenAsync(ConfigService.LoginGuestActivationFlow, ConfigService.PasswordGuestActivationFlow, cancellationToken);
        }

        /// <summary>
        /// Clears any existing access token.
        /// </summary>
        protected void ClearTokens()
        {
            // With AccessToken set to null, the next UpdateAccessTokenAsync call fetches a new
            // token.
            AppModel.AccessToken = null;
            AppModel.RequestToken = null;
        }

        /// <inheritdoc cref="IAuthenticationService.UpdateAccessTokenAsync" />
        public async Task<bool> UpdateAccessTokenAsync(CancellationToken cancellationToken)
        {
            // Returns true only when a new token was fetched and stored. It returns false when a
            // token already existed, or when the fetch was cancelled, got no response or timed
            // out.
            bool result = false;

            if (AppModel.AccessToken == null)
            {
                result = true;
                AccessTokenResponse accessTokenResponse = null;
                // Credentials saved by TryLoginAsync take priority; otherwise the guest
                // credentials from configuration are used.
                if (AppModel.HasExistingCredentials)
                {
                    accessTokenResponse = await GetAccessTokenAsync(AppModel.ExistingAccountPhoneNumber, AppModel.ExistingAccountPassword, cancellationToken);
                }
                else
                {
                    accessTokenResponse = await GetAccessTokenAsync(cancellationToken);
                }

                // These three cases return false without throwing and leave the token null, so a
                // later call tries again.
                if (cancellationToken.IsCancellationRequested || accessTokenResponse == null || accessTokenResponse.HttpStatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    return false;
                }

                if (accessTokenResponse.AccessToken != null)
                {
                    AppModel.AccessToken = accessTokenResponse.AccessToken;
                    AppModel.UserLocale = accessTokenResponse.Locale;
                }
                else
                {
                    // Any other response without a token, such as a BadRequest from the digest
                    // checks, is raised as an authentication exception.
                    throw new ZenvariaAuthenticationException(accessTokenResponse.Message, false);
                }
            }
            return result;
        }

        /// <inheritdoc cref="IAuthenticationService.ResetAccessTokenParamAsync" />
        public async Task ResetAccessTokenParamAsync(IDictionary<string, object> requestParams, CancellationToken cancellationToken)
        {
            // drop existing if injected into the cache
            ClearTokens();

            // remove from request
            RemoveAccessTokenFromParams(requestParams);

            // update
            await AddAccessTokenToParamsAsync(requestParams, cancellationToken);
        }

        /// <inheritdoc cref="IAuthenticationService.AddAccessTokenToParamsAsync" />
        public async Task<bool> AddAccessTokenToParamsAsync(IDictionary<string, object> requestParams, CancellationToken cancellationToken)
        {
            // An existing entry is left untouched, even if it is stale. ResetAccessTokenParamAsync
            // removes it first to force a fresh token.
            if (requestParams.ContainsKey(ACCESS_TOKEN_PARAM_NAME))
            {
                return false;
            }

            // A ZenvariaAuthenticationException thrown here reaches the caller, and the parameters
            // are left unchanged.
            var fetchedNewToken = await UpdateAccessTokenAsync(cancellationToken);

            // Checked separately from fetchedNewToken because it is false when a token already
            // existed, yet that token still has to be added.
            if (AppModel.AccessToken != null)
            {
                requestParams[ACCESS_TOKEN_PARAM_NAME] = AppModel.AccessToken;
            }

            // True only when this call fetched a new token, not when an existing token was reused.
            return fetchedNewToken;
        }

        /// <summary>
        /// Does nothing when the key is absent.
        /// </summary>
        private static void RemoveAccessTokenFromParams(IDictionary<string, object> requestParams)
        {
            if (requestParams.ContainsKey(ACCESS_TOKEN_PARAM_NAME))
            {
                requestParams.Remove(ACCESS_TOKEN_PARAM_NAME);
            }
        }

        #endregion "AccessToken management"
    }
}
