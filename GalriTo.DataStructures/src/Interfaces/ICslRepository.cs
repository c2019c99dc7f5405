using System;
using System.Runtime.CompilerServices;

using GalriTo.DataStructures;
using GalriTo.DataStructures.Enum;

namespace GalriTo.DataStructures.Interfaces
{
    /// <summary>
    /// Disposable, so implementations may hold resources that are released on Dispose.
    /// </summary>
    public interface ICslRepository : IDisposable
    {
        /****
         * Methods to extract data
         */
        /// <summary>
        /// Extracts all Runtime and Debug logs
        /// </summary>
        /// <returns>All log content</returns>
        string ExtractAllLogs();


        /***
         * Methods to store various data
         */
        /// <summary>
        /// Stores the User SPN
        /// </summary>
        /// <param name="userSpn">User SPN</param>
        void SetUserSpn(string userSpn);

        /// <summary>
        /// Stores the user ext
        /// </summary>
        /// <param name="userExt">user ext</param>
        void SetUserExt(string userExt);

        /// <summary>
        /// Stores the Device Public Key
        /// </summary>
        /// <param name="userPk">Device PK</param>
        void SetUserPk(string userPk);

        /// <summary>
        /// Sets the logger to only capture to a certatin log level
        /// 
        /// For example, if param = debug, then debug logs, but not runtime, 
        /// are captured.
        /// </summary>
        /// <param name="level"></param>
        void SetDebugLogMaxLevel(CslLogLevelEnum level);


        /***
         * Methods to create Debug Log Entriess
         */
        /// <summary>
        /// Logs the Event App Start
        /// </summary>
        void LogSystemAppStart();

        /// <summary>
        /// Asks the logger to upload its stored records
        /// </summary>
        void WillUpload();

        /// <summary>
        /// Logs the Event App Active
        /// </summary>
        void LogSystemAppActive();

        /// <summary>
        /// Logs the Event App Inactive
        /// </summary>
        void LogSystemAppInactive();

        /// <summary>
        /// Logs the Event App Background
        /// </summary>
        void LogSystemAppBg();

        /// <summary>
        /// Logs the Event App Foreground
        /// </summary>
        void LogSystemAppFg();

        /// <summary>
        /// Logs the Event App Stop
        /// </summary>
        void LogSystemAppStop();

        /// <summary>
        /// Logs the Event low Memory/RAM
        /// </summary>
        void LogSystemLowMemory();

        /// <summary>
        /// Logs the Event app bundle size
        /// </summary>
        /// <param name="sizeInMb">Bundle size in Mb</param>
        void LogSystemAppBundleSize(UInt64 sizeInMb);

        /// <summary>
        /// Logs the Event device environment
        /// </summary>
        /// <param name="batteryPercentLevel">Battery level as a 0-99 number</param>
        /// <param name="lowPowerModeEnabled">If modern low-power mode is enabled or not</param>
        /// <param name="carrierName">The name of the cellular provider</param>
        /// <param name="networkState">The state of the network connection</param>
        /// <param name="notificationPermissions">For local notifications, if permissions are granted</param>
        void LogSystemEnvironment(
           int batteryPercentLevel, 
           Boolean lowPowerModeEnabled,
           string carrierName,
           NetworkStateEnum networkState,
           NotificationPermissionEnum notificationPermissions);

        /// <summary>
        /// Logs the Event a web request created
        /// </summary>
        /// <param name="requestUrl">URL of the request</param>
        /// <param name="requestMethod">HTTP method, GET/POST</param>
        /// <param name="data">Content of the request</param>
        void LogRuntimeWebRequest(string requestUrl, 
                                  string requestMethod,
                                  string data);

        /// <summary>
        /// Logs the Event a web request response
        /// </summary>
        /// <param name="requestUrl">URL of the request</param>
        /// <param name="data">HTTP response</param>
        void LogRuntimeWebResponse(string requestUrl, string data);

        /// <summary>
        /// Log a custom debug message
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="tag">Message category tag, e.g. "camera</param>
        /// <param name="lvl">Log Level, debug or error</param>
        /// <param name="file">Filepath of the Logger method call</param>
        /// <param name="line">Line number of the Logger method call</param>
        void LogDebugMessage(string msg, 
                             [CallerMemberName] string tag = "",
                             CslLogLevelEnum lvl = CslLogLevelEnum.Debug,
                             [CallerFilePath] string file = "",
                             [CallerLineNumber] int line = 0);

        /// <summary>
        /// Log the Event a UI Screen was opened
        /// </summary>
        /// <param name="screen">Name of the screen</param>
        void LogUIScreen(string screen);

        /// <summary>
        /// Log the Event a System Alert is displayed
        /// </summary>
        /// <param name="message">The alert box message</param>
        void LogUIAlert(string message);

        /// <summary>
        /// Log the Event a Local Notification is displayed
        /// </summary>
        /// <param name="message">The notification message</param>
        void LogUILocalNotification(string message);

        /// <summary>
        /// Log the Event a UI Tap occurs
        /// </summary>
        /// <param name="control">Name or ID of the UI control, e.g. Login button</param>
        /// <param name="screen">Name of the screen that the control belongs to</param>
        void LogUITap(string control, string screen);


        /***
         * Methods to affect log settings and configs
         */
        /// <summary>
        /// Normally SecureLogger strips out Request/Repsonse content from log entries. 
        /// By calling this method, log entries will contain all log data.
        /// 
        /// WARNING: You *must* call this method before any call that logs HTTP data
        /// </summary>
        /// <param name="enabled">true to include entire request response data. false to strip out</param>
        void SetVerboseOutput(bool enabled);
    }
}
