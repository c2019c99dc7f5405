/*
 * Sends app events, device state and user identity to the CSL logging repository, and passes
 * screen taps and the current crash id on to Crashlytics. InitSharedLibrary pushes user identity
 * through UpdateUserData first and then sets output verbosity from the debug flag.
 * LogCrashIfNeeded reads a crash message stored in AppModel, logs it under the crash id of that
 * time, then replaces the id and pushes user data again. AppModel is the shared state: phone
 * number, activation info, crash message and crash id. Most Log* methods are one-line wrappers
 * that tag a message with their own method name through nameof.
 */
using System;
using System.Linq;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories.AppModel;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Enum;

namespace Zenvaria.Services.Services
{
    public class SharedLibraryService : ISharedLibraryService
    {
        private ICslRepository CslRepository { get; }
        private ILoggerService LoggerService { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private IAppModel AppModel { get; }
        private IConfigService ConfigService { get; }
        private ICrashlyticsRepository CrashlyticsRepository { get; }

        private Interfaces.PlatformRepositories.IUserPermissionRepository UserPermissionRepository { get; }
        private Interfaces.PlatformRepositories.IXamarinEssentialsRepository XamarinEssentialsRepository { get; }
        public SharedLibraryService(ICslRepository cslRepository, ILoggerService loggerService, ISystemInfoRepository systemInfoRepository,
            IAppModel appModel, IConfigService configService, ICrashlyticsRepository crashlyticsRepository, 
            Interfaces.PlatformRepositories.IUserPermissionRepository userPermissionRepository,
            Interfaces.PlatformRepositories.IXamarinEssentialsRepository xamarinEssentialsRepository)
        {
            CslRepository = cslRepository;
            LoggerService = loggerService;
            SystemInfoRepository = systemInfoRepository;
            AppModel = appModel;
            ConfigService = configService;
            CrashlyticsRepository = crashlyticsRepository;
            UserPermissionRepository = userPermissionRepository;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
        }

        /// <summary>
        /// User data is pushed before the log level is chosen. Debug mode turns on verbose output
        /// up to Max; any other mode turns it off and caps the level at Debug.
        /// </summary>
        public void InitSharedLibrary()
        {
            UpdateUserData();
            if (ConfigService.IsDebugMode)
            {
                CslRepository.SetVerboseOutput(true);
                CslRepository.SetDebugLogMaxLevel(CslLogLevelEnum.Max);
            }
            else
            {
                CslRepository.SetVerboseOutput(false);
                CslRepository.SetDebugLogMaxLevel(CslLogLevelEnum.Debug);
            }
        }

        /// <summary>
        /// The app-start event is written before the environment snapshot, so the snapshot follows
        /// it in the log.
        /// </summary>
        public void LogAppStart()
        {
            CslRepository.LogSystemAppStart();
            LogSystemEnvironment();
        }

        public void LogSystemEnvironment()
        {
            // Only two states are reported: granted maps to AuthorizedAlways and anything else
            // maps to Denied.
            NotificationPermissionEnum notificationPermission 
                = UserPermissionRepository.PushNotifPermissionsGranted() ? NotificationPermissionEnum.AuthorizedAlways : NotificationPermissionEnum.Denied;
            // Any available connection is reported as ReachableViaWiFi; the connection type itself
            // is not read here.
            NetworkStateEnum networkState = XamarinEssentialsRepository.IsInternetConnectionOn() ? NetworkStateEnum.ReachableViaWiFi : NetworkStateEnum.NotReachable;

            CslRepository.LogSystemEnvironment(XamarinEssentialsRepository.BatteryLevel(),
                                               XamarinEssentialsRepository.DeviceEnergySaverEnabled(),
                                               SystemInfoRepository.GetCarrierName(), networkState,
                                               notificationPermission);
        }


        // Log (for debugging) each user tap to any control 
        // PARAM: controlTitle: a short string describing the control (e.g: "Complete Setup button" or "Terms & Conditions")
        public void LogControlTapping(string controlTitle)
        {
            // The page is logged in its ToString form, and the same string goes to both the CSL
            // tap event and the Crashlytics breadcrumb.
            string page = AppModel.CurrentPage.ToString();
            CslRepository.LogUITap(controlTitle, page);
            LoggerService.ToCrashlytics($"On screen \'{page}\' the user is tapping \'{controlTitle}\'.");
        }

        public void UpdateUserData()
        {
            string phoneNumber = AppModel.ExistingAccountPhoneNumber;
            // The extension is the first three characters of the phone number: "5551234567" gives
            // "555", and a two-character number gives both characters. When the number is null,
            // the ?. skips Take and new string(null) yields an empty string, which the next check
            // replaces anyway.
            string phoneExt = new string(phoneNumber?.Take(3).ToArray());
            if (string.IsNullOrEmpty(phoneNumber))
            {
                phoneExt = "NA";
                // With no account number, the device code stands in for the SPN, but the extension
                // stays "NA" instead of being cut from the code.
                phoneNumber = AppModel.ActivationInfo.DeviceCode;
            }

            if (string.IsNullOrEmpty(phoneNumber))
            {
                // If both the account number and the device code are empty, "000" is used so the
                // SPN is never empty.
                phoneNumber = "000";
            }

            CslRepository.SetUserSpn(phoneNumber); // SPN needs a value to avoid problems in the CSL
            string customerPk = AppModel.ActivationInfo.CustomerPrimaryKey;
            if (string.IsNullOrEmpty(customerPk))
            {
                customerPk = "NA";
            }

            CslRepository.SetUserPk(customerPk); // PK needs a value to avoid problems in the CSL
            // The extension is pushed last, after SPN and PK, using the value chosen before any
            // fallback to the device code.
            CslRepository.SetUserExt(phoneExt);
        }

        public void LogException(string errorMessage, bool isAppKilled)
        {
            // The category sent to CSL is "Exception,Killed" or "Exception,NonFatal", and
            // AppModel.CrashId is attached so the entry can be matched with Crashlytics.
            string exitKind = isAppKilled ? "Killed" : "NonFatal";
            CslRepository.LogDebugMessage(errorMessage, $"Exception,{exitKind}", CslLogLevelEnum.Error, AppModel.CrashId);
        }

        // Log a message writen to output (to view use the command report or outputtail)
        public void LogFatalMessage(string message)
        {
            // Unlike LogException, no crash id is attached, and the method name serves as the
            // category.
            CslRepository.LogDebugMessage(message, nameof(LogFatalMessage), CslLogLevelEnum.Error);
        }

        /// <summary>
        /// A stored crash message is logged once, under the CrashId that was current when it was
        /// stored. Crashlytics is then given the CrashId on every call, whether or not a crash was
        /// logged. Returns whether a crash was logged.
        /// </summary>
        public bool LogCrashIfNeeded()
        {
            bool crashLogged = !string.IsNullOrEmpty(AppModel.CrashMessage);
            if (crashLogged)
            {
                // This runs before CrashId is replaced, so the entry carries the id that was
                // current when the crash happened.
                LogException(AppModel.CrashMessage, true);
                // Clearing the message keeps the same crash from being logged again on the next
                // call.
                AppModel.CrashMessage = null;
                AppModel.CrashId = Guid.NewGuid().ToString(); //should only be changed after the crash is logged.
                // User data is pushed again only after the new crash id is in place.
                UpdateUserData();
            }
            CrashlyticsRepository.SetCrashId(AppModel.CrashId);
            return crashLogged;
        }

        public void UploadAllRecords()
        {
            // This makes the same single WillUpload call as TestSharedLibrary below.
            CslRepository.WillUpload();
        }

        public void TestSharedLibrary()
        {
            CslRepository.WillUpload();
        }

        public void LogTelosetupQrBar(string barType, string data)
        {
            // Both values go into one message, e.g. barType "QR" and data "X1" give "BarType QR,
            // data X1".
            CslRepository.LogDebugMessage($"BarType {barType}, data {data}", nameof(LogTelosetupQrBar));
        }

        public void LogTelosetupActCodeEnteredManually(string data)
        {
            CslRepository.LogDebugMessage(data, nameof(LogTelosetupActCodeEnteredManually));
        }

        public void LogTelosetupTermsAndCondAccepted()
        {
            // The message is empty, so the method name passed as the category is the only content
            // of the event.
            CslRepository.LogDebugMessage(string.Empty, nameof(LogTelosetupTermsAndCondAccepted));
        }

        public void LogTelosetupLteActivationStarted()
        {
            CslRepository.LogDebugMessage(string.Empty, nameof(LogTelosetupLteActivationStarted));
        }

        public void LogTelosetupLteActivationResult(bool isSuccessful)
        {
            // The bool is written as "True" or "False", e.g. "Result True".
            CslRepository.LogDebugMessage($"Result {isSuccessful}", nameof(LogTelosetupLteActivationResult));
        }

        public void LogTelosetupPasswordChanging(string login)
        {
            CslRepository.LogDebugMessage(login, nameof(LogTelosetupPasswordChanging));
        }

        public void LogTelosetupWiFiChanging(string wifiName)
        {
            CslRepository.LogDebugMessage(wifiName, nameof(LogTelosetupWiFiChanging));
        }

        public void LogTelosetupWiFiChanged(string wifiName)
        {
            CslRepository.LogDebugMessage(wifiName, nameof(LogTelosetupWiFiChanged));
        }

        public void LogTelosetupCreditCardResult(bool isSuccessful)
        {
            CslRepository.LogDebugMessage($"Result {isSuccessful}", nameof(LogTelosetupCreditCardResult));
        }

        public void LogTelosetupNavigatingToWebSiteUrl(string url)
        {
            CslRepository.LogDebugMessage(url, nameof(LogTelosetupNavigatingToWebSiteUrl));
        }
    }
}
