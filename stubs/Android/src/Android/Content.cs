// Stand-in for Mono.Android's Android.Content namespaces (Context, Intent, receivers, package manager):
// the members the app's code calls.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";

        static readonly AlarmManager Alarms = new AlarmManager();
        static readonly NotificationManager Notifications = new NotificationManager();
        static readonly Android.Views.InputMethods.InputMethodManager InputMethods = new Android.Views.InputMethods.InputMethodManager();
        static readonly Android.Telephony.TelephonyManager Telephony = new Android.Telephony.TelephonyManager();

        /// <summary>The process-wide system managers, by their service name.</summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            AlarmService => Alarms,
            NotificationService => Notifications,
            InputMethodService => InputMethods,
            TelephonyService => Telephony,
            _ => null,
        };

        public virtual string PackageName => AndroidHostBridge.PackageName;
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual Resources Resources { get; } = new Resources();
        public virtual Java.IO.File FilesDir => AndroidHostBridge.AppFolder("files");
        public virtual Java.IO.File CacheDir => AndroidHostBridge.AppFolder("cache");

        /// <summary>Hands the intent to the host (AndroidHostBridge.ActivityStartRequested).</summary>
        public virtual void StartActivity(Intent intent) => AndroidHostBridge.RaiseStartActivity(this, intent);
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(Context context, Type type) { ComponentType = type; }

        /// <summary>The class the intent names (an activity or a receiver); null for an action intent.</summary>
        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras { get; private set; }

        Bundle Ensure() => Extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { Ensure().PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Ensure().PutInt(name, value); return this; }
        public Intent PutExtras(Intent src) { if (src?.Extras != null) Ensure().PutAll(src.Extras); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        public override string ToString() => $"Intent {{ {Action ?? ComponentType?.Name} {Extras} }}";
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        UserPortrait = 12,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    /// <summary>Knows one package, this app's, with the identity the host set on AndroidHostBridge.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any name gives an info with this app's version; Android throws NameNotFoundException for
        /// a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = packageName,
            VersionName = AndroidHostBridge.VersionName,
            VersionCode = AndroidHostBridge.VersionCode,
        };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object { }
}
