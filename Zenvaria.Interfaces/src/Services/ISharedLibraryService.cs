/*
 * Declares a logging surface for a shared library. It covers setup, user data refresh, exceptions,
 * fatal messages, crashes, record upload, app start, environment and control taps. A group of
 * telosetup events carries scanned data, logins, Wi-Fi names, URLs or success flags.
 */
namespace Zenvaria.Interfaces.Services
{
    public interface ISharedLibraryService
    {
        void InitSharedLibrary();
        void UpdateUserData();
        void LogException(string errorMessage, bool isAppKilled);
        void LogFatalMessage(string message);
        void UploadAllRecords();
        /// <summary>
        /// This is the only member here that returns a value rather than void.
        /// </summary>
        bool LogCrashIfNeeded();

        void LogAppStart();
        void LogSystemEnvironment();
        void LogControlTapping(string controlTitle);
        void TestSharedLibrary();
        
        // telosetup
        void LogTelosetupQrBar(string barType, string data);
        void LogTelosetupActCodeEnteredManually(string data);
        void LogTelosetupTermsAndCondAccepted();
        void LogTelosetupLteActivationStarted();
        void LogTelosetupLteActivationResult(bool isSuccessful);
        void LogTelosetupPasswordChanging(string login);
        void LogTelosetupWiFiChanging(string wifiName);
        void LogTelosetupWiFiChanged(string wifiName);
        void LogTelosetupCreditCardResult(bool isSuccessful);
        void LogTelosetupNavigatingToWebSiteUrl(string url);
    }
}
