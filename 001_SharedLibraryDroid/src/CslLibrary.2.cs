using System;
using System.Runtime.InteropServices;
using GalriTo.DataStructures;

namespace SharedLibrary.Droid;

/// <summary>
/// All entry points bind by explicit EntryPoint names in libgalrito.so, so renaming a C# method
/// does not change which native symbol it reaches.
/// </summary>
public class CslLibrary
{
    /// <summary>
    /// The returned SafeHandle owns the native engine, and every other entry point takes it. Call
    /// this first and keep the delegate passed as rest_callback alive for as long as the engine
    /// lives, because the marshaller does not keep it from being collected.
    /// </summary>
    [DllImport("libgalrito.so", EntryPoint = "SharpCslInitialize")]
    public static extern SharpCslSafeHandle SharpCslInitialize(UploaderCallbackDelegate rest_callback,
        string devID_,
        string devModel_,
        string devName_,
        string devManufacturer_,
        string osName_,
        string osVersion_,
        string osLocale_,
        string appName_,
        string appVersion_,
        string jworkingDirectory_);
    
    /// <summary>
    /// This takes a raw IntPtr rather than the SafeHandle, which fits it being the release routine
    /// that SharpCslSafeHandle calls. Calling it directly as well as through the handle would free
    /// the engine twice.
    /// </summary>
    [DllImport("libgalrito.so", EntryPoint = "SharpCslDispose")]
    public static extern void SharpCslDispose(IntPtr engine);
    
    /// <summary>
    /// The returned string is marshalled back as managed text, so the native buffer's lifetime is
    /// decided by the default string return marshalling.
    /// </summary>
    [DllImport("libgalrito.so", EntryPoint = "SharpCslExtractAllLogs")]
    public static extern string SharpCslExtractAllLogs(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslSetUserSpn")]
    public static extern void SharpCslSetUserSpn(SharpCslSafeHandle engine, string userSpn);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslSetUserExt")]
    public static extern void SharpCslSetUserExt(SharpCslSafeHandle engine, string userExt);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslSetUserPk")]
    public static extern void SharpCslSetUserPk(SharpCslSafeHandle engine, string userPk);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslSetDebugLogMaxLevel")]
    public static extern void SharpCslSetDebugLogMaxLevel(SharpCslSafeHandle engine, int level);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppStart")]
    public static extern void SharpCslLogSystemAppStart(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslWillUpload")]
    public static extern void SharpCslWillUpload(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppActive")]
    public static extern void SharpCslLogSystemAppActive(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppInactive")]
    public static extern void SharpCslLogSystemAppInactive(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppBG")]
    public static extern void SharpCslLogSystemAppBG(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppFG")]
    public static extern void SharpCslLogSystemAppFG(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppStop")]
    public static extern void SharpCslLogSystemAppStop(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemLowMemory")]
    public static extern void SharpCslLogSystemLowMemory(SharpCslSafeHandle engine);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemAppBundleSize")]
    public static extern void SharpCslLogSystemAppBundleSize(SharpCslSafeHandle engine, ulong size);
    
    /// <summary>
    /// A C# bool is marshalled as a 4-byte value by default, so the native side must read a
    /// 4-byte flag here.
    /// </summary>
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogSystemEnvironment")]
    public static extern void SharpCslLogSystemEnvironment(
        SharpCslSafeHandle engine,
        int batteryLevel,
        bool low_power_mode_enabled,
        string carrier_name,
        int network_state,
        int notification_permissions);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogRuntimeWebRequest")]
    public static extern void SharpCslLogRuntimeWebRequest(SharpCslSafeHandle engine, string request_url, string request_method, string data);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogRuntimeWebResponse")]
    public static extern void SharpCslLogRuntimeWebResponse(SharpCslSafeHandle engine, string request_url, string data);
    
    /// <summary>
    /// The line parameter is a ulong, which matches a 64-bit native integer, so an int line number
    /// must be widened before the call.
    /// </summary>
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogDebugMessage")]
    public static extern void SharpCslLogDebugMessage(SharpCslSafeHandle engine, int lvl, string tag, string file, ulong line, string msg);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogUIScreen")]
    public static extern void SharpCslLogUIScreen(SharpCslSafeHandle engine, string screen);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogUIAlert")]
    public static extern void SharpCslLogUIAlert(SharpCslSafeHandle engine, string message);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogUILocalNotification")]
    public static extern void SharpCslLogUILocalNotification(SharpCslSafeHandle engine, string message);
    
    [DllImport("libgalrito.so", EntryPoint = "SharpCslLogUITap")]
    public static extern void SharpCslLogUITap(SharpCslSafeHandle engine, string control, string screen);

    [DllImport("libgalrito.so", EntryPoint = "SharpCslSetVerboseOutput")]
    public static extern void SharpCslSetVerboseOutput(SharpCslSafeHandle engine, bool enabled);

    /// <summary>
    /// This field is a static slot shared by every caller, so the most recent assignment handles
    /// all uploads. The static UploaderCallback method forwards to whatever it holds at the moment
    /// of the call.
    /// </summary>
    public static UploaderCallbackDelegate? UploaderCallbackDelegate;
    public static string UploaderCallback(string path, string method, string contentType, string data)
    {
        // Throws NullReferenceException if no delegate has been assigned, because Invoke is called
        // without a null check. Assign UploaderCallbackDelegate before the native library can
        // request an upload.
        return UploaderCallbackDelegate.Invoke(path, method, contentType, data);
    }
}
