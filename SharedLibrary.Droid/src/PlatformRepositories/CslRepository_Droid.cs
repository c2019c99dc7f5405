/*
 * Implements ICslRepository on Android by forwarding each method to the matching CslLibrary entry
 * point, with Handle as the engine argument. Before forwarding, most string arguments that are
 * null are replaced with string.Empty, and enum arguments are cast to int. The constructor only
 * stores the REST repository and config service, and none of the methods here read them. Dispose
 * releases the safe handle and clears the field.
 */
using System;
using Android.OS;
using GalriTo.DataStructures;
using GalriTo.DataStructures.Enum;
using GalriTo.DataStructures.Interfaces;

namespace SharedLibrary.Droid.PlatformRepositories
{
    public partial class CslRepository_Droid : ICslRepository, IDisposable
    {
        /// <summary>
        /// The engine reference this object owns. Dispose(bool) disposes it and then sets it to
        /// null.
        /// </summary>
        private GalriTo.DataStructures.SharpCslSafeHandle _handle;

        public CslRepository_Droid(ICslRestRepository cslRestRepository, ICslConfigService cslConfigService)
        {
            CslRestRepository = cslRestRepository;
            CslConfigService = cslConfigService;
        }

        private ICslRestRepository CslRestRepository { get; }

        private ICslConfigService CslConfigService { get; }

        /// <summary>
        /// The disposing flag is not consulted, so the handle is released on either path. The
        /// IsInvalid check skips a handle that never held an engine. Nulling the field afterwards
        /// makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_handle != null && !_handle.IsInvalid)
                _handle?.Dispose();

            _handle = null;
        }

        public void Dispose()
        {
            Dispose(true);
            // This object has no finalizer of its own to run. SafeHandle keeps its own finalizer
            // for the native release.
            GC.SuppressFinalize(this);
        }

        public string ExtractAllLogs()
        {
            return CslLibrary.SharpCslExtractAllLogs(Handle);
        }

        public void SetUserSpn(string userSpn)
        {
            // A null string would marshal by default as a null pointer, so the native side
            // receives an empty string instead.
            if (userSpn == null)
                userSpn = string.Empty;

            CslLibrary.SharpCslSetUserSpn(Handle, userSpn);
        }

        public void SetUserExt(string userExt)
        {
            if (userExt == null)
                userExt = string.Empty;

            CslLibrary.SharpCslSetUserExt(Handle, userExt);
        }

        public void SetUserPk(string userPk)
        {
            if (userPk == null)
                userPk = string.Empty;

            CslLibrary.SharpCslSetUserPk(Handle, userPk);
        }

        public void SetDebugLogMaxLevel(CslLogLevelEnum level)
        {
            // The enum's numeric value is what crosses into native code, so renumbering
            // CslLogLevelEnum changes the level the engine applies.
            CslLibrary.SharpCslSetDebugLogMaxLevel(Handle, (int)level);
        }

        public void LogSystemAppStart()
        {
            CslLibrary.SharpCslLogSystemAppStart(Handle);
        }

        public void WillUpload()
        {
            CslLibrary.SharpCslWillUpload(Handle);
        }

        public void LogSystemAppActive()
        {
            CslLibrary.SharpCslLogSystemAppActive(Handle);
        }

        public void LogSystemAppInactive()
        {
            CslLibrary.SharpCslLogSystemAppInactive(Handle);
        }

        public void LogSystemAppBg()
        {
            CslLibrary.SharpCslLogSystemAppBG(Handle);
        }

        public void LogSystemAppFg()
        {
            CslLibrary.SharpCslLogSystemAppFG(Handle);
        }

        public void LogSystemAppStop()
        {
            CslLibrary.SharpCslLogSystemAppStop(Handle);
        }

        public void LogSystemLowMemory()
        {
            CslLibrary.SharpCslLogSystemLowMemory(Handle);
        }

        public void LogSystemAppBundleSize(ulong sizeInBytes)
        {
            CslLibrary.SharpCslLogSystemAppBundleSize(Handle, sizeInBytes);
        }

        public void LogSystemEnvironment(int batteryPercentLevel, bool lowPowerModeEnabled, string carrierName, NetworkStateEnum networkState, NotificationPermissionEnum notificationPermissions)
        {
            if (carrierName == null)
                carrierName = string.Empty;

            // Network state and notification permission travel as their enum integers. The battery
            // level is passed through without any range check.
            CslLibrary.SharpCslLogSystemEnvironment(Handle, batteryPercentLevel, lowPowerModeEnabled, carrierName, (int)networkState, (int)notificationPermissions);
        }

        public void LogRuntimeWebRequest(string requestUrl, string requestMethod, string data)
        {
            // data becomes empty when it is null, while requestUrl and requestMethod are forwarded
            // exactly as given.
            if (data == null)
                data = string.Empty;

            CslLibrary.SharpCslLogRuntimeWebRequest(Handle, requestUrl, requestMethod, data);
        }

        public void LogRuntimeWebResponse(string requestUrl, string data)
        {
            if (data == null)
                data = string.Empty;

            CslLibrary.SharpCslLogRuntimeWebResponse(Handle, requestUrl, data);
        }

        public void LogDebugMessage(string msg, string tag, CslLogLevelEnum lvl, string file, int line)
        {
            if (msg == null)
                msg = string.Empty;

            if (tag == null)
                tag = string.Empty;

            if (file == null)
                file = string.Empty;

            // Convert.ToUInt64 throws OverflowException for a negative line such as -1, before the
            // native call is made, while 42 becomes 42UL. Note that msg is the last native
            // argument even though it is the first parameter here.
            CslLibrary.SharpCslLogDebugMessage(Handle, (int)lvl, tag, file, Convert.ToUInt64(line), msg);
        }

        public void LogUIScreen(string screen)
        {
            if (screen == null)
                screen = string.Empty;

            CslLibrary.SharpCslLogUIScreen(Handle, screen);
        }

        public void LogUIAlert(string message)
        {
            if (message == null)
                message = string.Empty;

            CslLibrary.SharpCslLogUIAlert(Handle, message);
        }

        public void LogUILocalNotification(string message)
        {
            if (message == null)
                message = string.Empty;

            CslLibrary.SharpCslLogUILocalNotification(Handle, message);
        }

        public void LogUITap(string control, string screen)
        {
            // Each value is normalized on its own, so a tap on a known control with a null screen
            // sends an empty screen name.
            if (control == null)
                control = string.Empty;

            if (screen == null)
                screen = string.Empty;

            CslLibrary.SharpCslLogUITap(Handle, control, screen);
        }

        public void SetVerboseOutput(bool enabled)
        {
            // The flag goes straight to the engine, and no copy of it is kept here.
            CslLibrary.SharpCslSetVerboseOutput(Handle, enabled);
        }
    }
}
