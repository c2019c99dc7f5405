/*
 * Routes incoming push payloads by their category and keeps the device's push token registered
 * with the push server under a name taken from the activation info. Registration state lives on
 * the app model: the stored token, the environment it was registered in, a flag saying it has been
 * sent, and a queue of deletions that failed. The update methods delete the old registration
 * before registering again, record the current environment, and register only when credentials
 * exist. Failed deletions are queued by DeleteTokenAsync and retried by CheckAndClearQueueAsync,
 * each against the base URI of its own environment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.PushService;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Models.AppModel.Persisted;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;

namespace Zenvaria.Services.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        public PushNotificationService(ISystemInfoRepository systemInfoRepository, IPushServerRepository pushServerRepository, IConfigService configService, IAppModel appModel, ILoggerService loggerService, IPrismNavigationRepository prismNavigationRepository, ICslRepository cslRepository, IBuildInfoRepository buildInfoRepository, IUserDialogRepository userDialogRepository)
        {
            PrismNavigationRepository = prismNavigationRepository;
            SystemInfoRepository = systemInfoRepository;
            PushServerRepository = pushServerRepository;
            ConfigService = configService;
            AppModel = appModel;
            LoggerService = loggerService;
            CslRepository = cslRepository;
            BuildInfoRepository = buildInfoRepository;
            UserDialogRepository = userDialogRepository;
        }

        public async Task ProcessPushNotificationPayload(Dictionary<string, object> payload, AppLifecycleStateEnum lifecycleState)
        {
            // Only Launched and Foreground act on their categories; any other state still reaches
            // the installation branch and the logging.
            bool isLaunchedApp = lifecycleState == AppLifecycleStateEnum.Launched;
            bool isForeground = lifecycleState == AppLifecycleStateEnum.Foreground;

            string pushType = string.Empty;
            StringBuilder data = new StringBuilder();
            // Every pair goes into the log text; the value under "category" selects the handling,
            // and without that key pushType stays empty so only logging happens.
            foreach (var pair in payload)
            {
                if (pair.Key == "category")
                {
                    // Convert.ToString turns a null value into an empty string rather than
                    // throwing.
                    pushType = Convert.ToString(pair.Value);
                }
                data.AppendFormat("Key: {0}, value: {1}. ", pair.Key, pair.Value);
            }

            // The three checks are independent ifs, not else-ifs, so each is evaluated for every
            // payload.
            if (isLaunchedApp && pushType == "LteModemStatus")
            {
                await PrismNavigationRepository.NavigateToNewRoot("/NavigationPage/Dashboard/LteStatus");
            }

            if (isForeground && pushType == ConfigService.TestPushCategory)
            {
                await UserDialogRepository.AlertAsync("Test push has been received.");
            }

            if (pushType == "TeloInstallationComplete")
            {
                LoggerService.Console("Push TeloInstallationComplete processed!");
                // The scheduled flag is cleared before navigating, so a repeat of this push while
                // the flag is false only logs.
                if (AppModel.UserState.InstallationNotificationScheduled)
                {
                    AppModel.UserState.InstallationNotificationScheduled = false;
                    await PrismNavigationRepository.NavigateToNewRoot("/NavigationPage/Dashboard/PlayVoiceMessage");
                }
            }

            // Logging runs for every payload, including unknown categories.
            LoggerService.Debug("PUSH_NOTIFICATION Received");
            CslRepository.LogUILocalNotification($"Type: {pushType}, Data: {data}");
        }

        /// <summary>
        /// Update token name, remove any installed token and make registration for the new token.
        /// </summary>
        /// <param name="tokenName">New token name.</param>
        /// <param name="oldTokenName">Old(current) token name</param>
        /// <param name="overwrite">If it needs to overwrite information in Push Server</param>
        /// <returns>True, if all requests has been done successfully.</returns>
        public async Task<bool> UpdateTokenNameAsync(string tokenName, string oldTokenName, bool overwrite = false)
        {
            bool result = true;

            // All requests are skipped, returning true, only when the old name is non-empty,
            // equals the new one, and the token has been sent.
            if (string.IsNullOrEmpty(oldTokenName) || !tokenName.Equals(oldTokenName) || !AppModel.PushNotificationTokenHasBeenSent)
            {
                if (!string.IsNullOrEmpty(oldTokenName))
                {
                    // The stored token is deleted under the old name in the environment it was
                    // registered in; a failure queues it and makes result false.
                    result = await DeleteTokenAsync(AppModel.PushNotificationToken.Token, oldTokenName, AppModel.PushNotificationToken.DeploymentEnvironment);
                }

                // update current environment (even if we don't register it yet)
                AppModel.PushNotificationToken.DeploymentEnvironment = ConfigService.Environment;

                if (!CanRegisterPushToken())
                {
                    // Without credentials the environment is still recorded but nothing is
                    // registered; DeleteTokenAsync may already have cleared the sent flag.
                    return result;
                }

                // Because of &&, a failed deletion skips registration and the method returns
                // false; otherwise RegisterTokenAsync decides, and it returns false when no token
                // is stored.
                result = result && await RegisterTokenAsync(tokenName, overwrite);
            }

            return result;
        }

        /// <summary>
        /// True only while credentials exist and the current token has not been sent.
        /// </summary>
        public bool HasToRegisterPushToken()
        {
            return !AppModel.PushNotificationTokenHasBeenSent && CanRegisterPushToken();
        }

        /// <summary>
        /// Update token if it's new, remove any installed token and make registration for the new token.
        /// </summary>
        /// <param name="token">New token</param>
        /// <param name="overwrite">If it needs to overwrite information in Push Server</param>
        /// <returns>True, if all requests has been done successfully.</returns>
        public async Task<bool> UpdateTokenAsync(string token, bool overwrite = false)
        {
            bool result = true;

            string oldToken = AppModel.PushNotificationToken.Token;

            // Requests are skipped, returning true, only when a token is stored, equals the new
            // one, and has been sent.
            if (string.IsNullOrEmpty(oldToken) || !oldToken.Equals(token) || !AppModel.PushNotificationTokenHasBeenSent)
            {
                LoggerService.Debug($"PUSH_NOTIFICATION new token received: {token}");
                // The same name is used both to delete the old token and to register the new one.
                string tokenName = AppModel.ActivationInfo.GetMyxId();

                if (!string.IsNullOrEmpty(oldToken))
                {
                    result = await DeleteTokenAsync(oldToken, tokenName, AppModel.PushNotificationToken.DeploymentEnvironment);
                }

                // The new token is stored before the credential check, so it is kept even when
                // registration cannot happen yet.
                AppModel.PushNotificationToken.Token = token;

                // update current environment (even if we don't register it yet)
                AppModel.PushNotificationToken.DeploymentEnvironment = ConfigService.Environment;

                if (!CanRegisterPushToken())
                {
                    return result;
                }

                if (!string.IsNullOrEmpty(tokenName))
                {
                    // Unlike UpdateTokenNameAsync, registration runs even after a failed deletion
                    // and its result replaces result, so a queued deletion does not make this
                    // method return false. An empty name skips registration and keeps the deletion
                    // result.
                    result = await RegisterTokenAsync(tokenName, overwrite);
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing and returns true once the token has been sent. Otherwise a token left in a
        /// different environment is first deleted there under the current name, and then the token
        /// is registered.
        /// </summary>
        public async Task<bool> RegisterPushTokenAsync(bool overwrite = false)
        {
            bool result = true;

            string tokenName = AppModel.ActivationInfo.GetMyxId();

            // if PushNotificationToken has not been sent
            if (!AppModel.PushNotificationTokenHasBeenSent)
            {
                // if the environments are different, force a delete request
                if (!string.IsNullOrEmpty(tokenName) && AppModel.PushNotificationToken.DeploymentEnvironment != ConfigService.Environment)
                {
                    // Deletion goes to the stored environment's base URI; a failure is queued, and
                    // registration below still runs and overrides result.
                    result = await DeleteTokenAsync(AppModel.PushNotificationToken.Token, tokenName, AppModel.PushNotificationToken.DeploymentEnvironment);
                }

                // update current environment (even if we don't register it yet)
                AppModel.PushNotificationToken.DeploymentEnvironment = ConfigService.Environment;

                // Credentials gate only the registration; the environment above is recorded either
                // way.
                if (!CanRegisterPushToken())
                {
                    return result;
                }

                // An empty name skips both deletion and registration, leaving result true.
                if (!string.IsNullOrEmpty(tokenName))
                {
                    result = await RegisterTokenAsync(tokenName, overwrite);
                }
            }

            return result;
        }

        /// <summary>
        /// Check for any tokens not removed on the server and remove them
        /// </summary>
        /// <returns>True, if all requests has been done successfully.</returns>
        public async Task<bool> CheckAndClearQueueAsync()
        {
            bool result = true;

            // The loop edits this list in place, and it is assigned back to the app model after
            // the loop.
            var listToDelete = AppModel.ToDeleteQueuePushToken;

            for(int i = 0; i < listToDelete.Count; i++)
            {
                DeleteToken tokenToDelete = new DeleteToken
                {
                    Os = SystemInfoRepository.GetOsType(),
                    AppName = ConfigService.AppBundleId,
                    Name = listToDelete[i].TokenName,
                    Token = listToDelete[i].Token
                };

                // Each entry is deleted against the base URI of the environment it was queued
                // with, not the current one.
                DeleteTokenResponse response = await PushServerRepository.DeleteTokenAsync(tokenToDelete, ConfigService.GetWebApiBaseUri(listToDelete[i].DeploymentEnvironment));

                // Any failure or null response makes the overall result false; an empty queue
                // returns true.
                result = result && (response?.IsSuccessful ?? false);

                if (response?.IsSuccessful == true)
                {
                    // Removing and then decrementing i keeps the next entry from being skipped:
                    // with [A, B] and A removed, i goes from 0 to -1 and back to 0, which now
                    // points at B. Failed entries stay queued.
                    listToDelete.RemoveAt(i--);
                }

            }

            AppModel.ToDeleteQueuePushToken = listToDelete;

            return result;
        }

        /// <summary>
        /// Register a token.
        /// </summary>
        /// <param name="name">Name of the token, it's a MyxId or Device Code</param>
        /// <param name="overwrite">If it needs to overwrite information in Push Server</param>
        /// <returns>Response if the repository</returns>
        private async Task<bool> RegisterTokenAsync(string name, bool overwrite = false)
        {
            bool result = false;

            var token = AppModel.PushNotificationToken.Token;

            // With no stored token or no name, no request is sent, false is returned, and the sent
            // flag is left as it was.
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(name))
            {
                // The sent flag is cleared before the request, so it stays false after any failure
                // and becomes true only on a successful response.
                AppModel.PushNotificationTokenHasBeenSent = false;

                // UseNewFirebaseProject is always true here; Production comes from the build info.
                var tokenToRegister = new RegisterToken
                {
                    Os = SystemInfoRepository.GetOsType(),
                    Production = BuildInfoRepository.IsProductionApn,
                    UseNewFirebaseProject = true,
                    AppName = ConfigService.AppBundleId,
                    Name = name,
                    Token = token,
                    Overwrite = overwrite
                };

                RegisterTokenResponse response = await PushServerRepository.RegisterTokenAsync(tokenToRegister);

                // A null response counts as a failure.
                result = response?.IsSuccessful ?? false;

                if (result)
                {
                    AppModel.PushNotificationTokenHasBeenSent = true;
                    LoggerService.Debug("PUSH_NOTIFICATIONS sent new token: " + tokenToRegister.Token);
                    LoggerService.ToCrashlytics("PUSH_NOTIFICATIONS: Sent new token to PushServer");
                }
                else
                {
                    LoggerService.ToCrashlytics($"PUSH_NOTIFICATIONS error: {response?.Message}");
                }
            }

            return result;
        }

        /// <summary>
        /// Delete a token
        /// </summary>
        /// <param name="token">Push Token</param>
        /// <param name="tokenName">MyxID or Device code</param>
        /// <returns>Response if the repository</returns>
        private async Task<bool> DeleteTokenAsync(string token, string tokenName, Environments environment)
        {
            bool result = false;

            // An empty token or name sends nothing, queues nothing, and returns false.
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(tokenName))
            {
                // Every deletion attempt clears the sent flag, whatever its outcome.
                AppModel.PushNotificationTokenHasBeenSent = false;

                DeleteToken tokenToDelete = new DeleteToken
                {
                    Os = SystemInfoRepository.GetOsType(),
                    AppName = ConfigService.AppBundleId,
                    Name = tokenName,
                    Token = token
                };

                // Sent to the base URI of the environment the token was registered in.
                DeleteTokenResponse response = await PushServerRepository.DeleteTokenAsync(tokenToDelete, ConfigService.GetWebApiBaseUri(environment));

                result = response?.IsSuccessful ?? false;

                if(result == true)
                {
                    LoggerService.Debug($"PUSH_NOTIFICATIONS removed token: {token}");
                    LoggerService.ToCrashlytics("PUSH_NOTIFICATIONS: Removed a token to PushServer");
                }
                else
                {
                    var listToDelete = AppModel.ToDeleteQueuePushToken;
                    // An entry is queued only if none with the same name, token and environment
                    // exists, so repeated failures do not duplicate it.
                    if (listToDelete.Any(x => x.TokenName == tokenName && x.Token == token && x.DeploymentEnvironment == environment) == false)
                    {
                        listToDelete.Add(new PersistedDeletePushToken { DeploymentEnvironment = environment, TokenName = tokenName, Token = token });

                        AppModel.ToDeleteQueuePushToken = listToDelete;
                    }

                    LoggerService.Debug($"PUSH_NOTIFICATIONS cannot remove token: {token}");
                    LoggerService.ToCrashlytics("PUSH_NOTIFICATIONS: Put a push token to the queue to delete from Push server in the future");
                }
            }

            return result;
        }

        /// <summary>
        /// Registration depends only on the app model having credentials.
        /// </summary>
        private bool CanRegisterPushToken()
        {
            return AppModel.HasExistingCredentials;
        }

        private IPrismNavigationRepository PrismNavigationRepository { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private IPushServerRepository PushServerRepository { get; }
        private IConfigService ConfigService { get; }
        private IAppModel AppModel { get; }
        private ILoggerService LoggerService { get; }
        private IUserDialogRepository UserDialogRepository { get; }
        private ICslRepository CslRepository { get; }
        private IBuildInfoRepository BuildInfoRepository { get; }
    }
}
