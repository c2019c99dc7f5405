/*
 * Declares P/Invoke entry points into the native library libgalrito.so. SharpCslInitialize creates
 * the engine and returns it wrapped in a SharpCslSafeHandle. Every other call takes that handle,
 * so initialization must come first. The calls then set user values, record lifecycle,
 * environment, web, debug and UI events, or extract the collected logs as a string. Strings, ints,
 * bools and ulongs cross the boundary with default marshalling. UploaderCallback forwards its
 * arguments to the static delegate field and returns that delegate's result.
 */
using System;
using System.Runtime.InteropServices;

namespace SharedLibrary.Droid
{
    /// <summary>
    /// Has no instance state, since every member is static, so the delegate field below is shared
    /// across the whole process.
    /// </summary>
    public class CslLibrary
    {
        /// <summary>
        /// UploaderCallback reads this on each call. It is one slot for the process, so assigning
        /// it again replaces the target for every caller. While it is null, UploaderCallback throws
        /// NullReferenceException.
        /// </summary>
        public static GalriTo.DataStructures.UploaderCallbackDelegate UploaderCallbackDelegate;

        /// <summary>
        /// The marshaller wraps the returned engine pointer in a SharpCslSafeHandle, and that
        /// handle is what every other call here expects.
        /// Call this first and keep the delegate passed as rest_callback alive for as long as the
        /// engine lives, because the marshaller does not keep it from being collected.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern GalriTo.DataStructures.SharpCslSafeHandle SharpCslInitialize(GalriTo.DataStructures.UploaderCallbackDelegate rest_callback, string devID_, string devModel_, string devName_, string devManufacturer_, string osName_, string osVersion_, string osLocale_, string appName_, string appVersion_, string jworkingDirectory_);

        /// <summary>
        /// Takes the raw pointer, not the safe handle. A SafeHandle argument is add-ref'd for the
        /// length of a call, and that fails once the handle is closed.
        /// It is the release routine that SharpCslSafeHandle calls, so calling it directly as well
        /// would free the engine twice.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern void SharpCslDispose(IntPtr engine);

        /// <summary>
        /// The marshaller builds the managed string from the native result, and a null native
        /// pointer comes back as null. Callers therefore cannot assume they get text.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern string SharpCslExtractAllLogs(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslSetUserSpn(GalriTo.DataStructures.SharpCslSafeHandle engine, string userSpn);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslSetUserExt(GalriTo.DataStructures.SharpCslSafeHandle engine, string userExt);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslSetUserPk(GalriTo.DataStructures.SharpCslSafeHandle engine, string userPk);

        /// <summary>
        /// Takes a plain int, which CslRepository_Droid produces by casting CslLogLevelEnum. The
        /// enum's numeric values are therefore what the engine sees.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern void SharpCslSetDebugLogMaxLevel(GalriTo.DataStructures.SharpCslSafeHandle engine, int level);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppStart(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslWillUpload(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppActive(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppInactive(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppBG(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppFG(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppStop(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemLowMemory(GalriTo.DataStructures.SharpCslSafeHandle engine);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemAppBundleSize(GalriTo.DataStructures.SharpCslSafeHandle engine, ulong size);

        /// <summary>
        /// By default each C# bool here marshals as a 4-byte integer, not a single byte.
        /// network_state and notification_permissions arrive as enum values the caller has already
        /// cast to int.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogSystemEnvironment(GalriTo.DataStructures.SharpCslSafeHandle engine, int batteryLevel, bool low_power_mode_enabled, string carrier_name, int network_state, int notification_permissions);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogRuntimeWebRequest(GalriTo.DataStructures.SharpCslSafeHandle engine, string request_url, string request_method, string data);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogRuntimeWebResponse(GalriTo.DataStructures.SharpCslSafeHandle engine, string request_url, string data);

        /// <summary>
        /// line is an unsigned 64-bit value in this signature, so the repository converts its int
        /// line number before calling. msg comes last here.
        /// </summary>
        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogDebugMessage(GalriTo.DataStructures.SharpCslSafeHandle engine, int lvl, string tag, string file, ulong line, string msg);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogUIScreen(GalriTo.DataStructures.SharpCslSafeHandle engine, string screen);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogUIAlert(GalriTo.DataStructures.SharpCslSafeHandle engine, string message);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogUILocalNotification(GalriTo.DataStructures.SharpCslSafeHandle engine, string message);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslLogUITap(GalriTo.DataStructures.SharpCslSafeHandle engine, string control, string screen);

        [DllImport("libgalrito.so")]
        public static extern void SharpCslSetVerboseOutput(GalriTo.DataStructures.SharpCslSafeHandle engine, bool enabled);

        /// <summary>
        /// Passes all four arguments, in the same order, to the delegate stored in
        /// UploaderCallbackDelegate and returns its reply unchanged. There is no null check on the
        /// field.
        /// </summary>
        public static string UploaderCallback(string path, string method, string contentType, string data)
        {
            return UploaderCallbackDelegate(path, method, contentType, data);
        }
    }
}
