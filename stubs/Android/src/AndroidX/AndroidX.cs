// Stand-in for the AndroidX libraries (AppCompat, Core): the members the app's code calls.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Asks the host (AndroidHostBridge.RequestPermissions); the answer reaches activity.OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            AndroidHostBridge.RequestPermissions(activity, permissions, requestCode);

        /// <summary>True once the user has denied the permission and it is still not granted.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => AndroidHostBridge.WasDenied(permission);
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            /// <summary>
            /// The context argument is ignored; only the channel id is kept.
            /// </summary>
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { _n.LargeIcon = icon; return this; }
            public Builder SetTicker(string ticker) { _n.Ticker = ticker; return this; }
            public Builder SetNumber(int number) { _n.Number = number; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            /// <summary>
            /// Build hands back the builder's single Notification object, so every call returns the
            /// same instance, whereas AndroidX builds a new notification each time.
            /// </summary>
            public Notification Build() => _n;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            AndroidHostBridge.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;
    }
}
