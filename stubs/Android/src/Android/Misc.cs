// Stand-in for Mono.Android's small Android namespaces (Manifest, Provider, Hardware, Telephony, Net, and
// namespaces the app imports without using a type from them): the members the app's code calls.
namespace Android
{
    public sealed class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.Hardware
{
    public static class Camera
    {
        /// <summary>The camera stand-in counts as one camera; the host may set 0.</summary>
        public static int NumberOfCameras { get; set; } = 1;
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string SimOperatorName => "QuanoBex Host";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        public static Uri Parse(string text) => new Uri(text);
        Uri(string text) { _text = text; }
        public override string ToString() => _text;
    }
}

// Namespaces the app imports but takes no type from.
namespace Android.Locations { public class LocationManager : Java.Lang.Object { } }
namespace Android.Media { public class RingtoneManager : Java.Lang.Object { } }
namespace Android.Util { public static class Log { } }
namespace AndroidX.Core.View { public static class ViewCompat { } }
namespace Android.Gms.Extensions { public static class TasksExtensions { } }
namespace Android.Gms.Common.Apis { public class ApiException : Java.Lang.Exception { } }
