// Stand-in for Xamarin.Essentials (the served package throws on this platform): the members the app's
// Android layer calls. Preferences live in a JSON file in the app's data folder, permissions are answered by
// the host, and launcher/browser/e-mail/dialer/share requests are shown on the host's screen
// (Android.App.AndroidHostBridge), or fail when the phone lacks the app (PhoneApps).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.VersionTracking;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static Activity _activity;

        public static void Init(Activity activity, Bundle bundle) => _activity = activity;
        /// <summary>
        /// Unlike Xamarin.Essentials, which registers activity lifecycle callbacks here to track
        /// the current activity, this stub does nothing, so CurrentActivity comes only from the
        /// host bridge or the activity passed to the other Init overload.
        /// </summary>
        public static void Init(Application application) { }
        public static Activity CurrentActivity => AndroidHostBridge.CurrentActivity ?? _activity;
        public static Context AppContext => Application.Context;

        /// <summary>Completes the Permissions.RequestAsync call that asked with this request code.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            Permissions.Complete(requestCode, grantResults);
    }

    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> Pending = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();
        static int _nextCode = 24000;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() => new TPermission().ShouldShowRationale();

        internal static void Complete(int requestCode, Permission[] results)
        {
            TaskCompletionSource<PermissionStatus> answer;
            lock (Pending) if (!Pending.Remove(requestCode, out answer)) return;
            answer.TrySetResult(results.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
            public abstract bool ShouldShowRationale();
            public abstract void EnsureDeclared();
        }

        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();
            string[] Runtime => RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray();

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Runtime.All(AndroidHostBridge.IsPermissionGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);

            /// <summary>Asks the host through the current activity; its OnRequestPermissionsResult hands the answer to Platform.</summary>
            public override async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted) return PermissionStatus.Granted;
                var activity = Platform.CurrentActivity ?? throw new InvalidOperationException("There is no current activity to ask for permissions.");
                var answer = new TaskCompletionSource<PermissionStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
                int code;
                lock (Pending) Pending[code = _nextCode++] = answer;
                AndroidHostBridge.RequestPermissions(activity, Runtime, code);
                return await answer.Task;
            }

            public override bool ShouldShowRationale() => Runtime.Any(AndroidHostBridge.WasDenied);
            /// <summary>
            /// Xamarin.Essentials throws a PermissionException when a needed permission is missing
            /// from the manifest, but this empty body never throws.
            /// </summary>
            public override void EnsureDeclared() { }
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { (Android.Manifest.Permission.Camera, true) };
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { (Android.Manifest.Permission.AccessCoarseLocation, true), (Android.Manifest.Permission.AccessFineLocation, true) };
        }
    }

    /// <summary>Values by key, in sections by shared name, kept in preferences.json in the data folder.</summary>
    public static class Preferences
    {
        static readonly JsonStore Store = new JsonStore("preferences.json");
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static T Read<T>(string key, T defaultValue, string sharedName, Func<string, T> parse) => Store.Get(sharedName, key) is string s ? parse(s) : defaultValue;

        public static bool ContainsKey(string key) => ContainsKey(key, null);
        public static bool ContainsKey(string key, string sharedName) => Store.Get(sharedName, key) != null;
        public static void Remove(string key) => Remove(key, null);
        public static void Remove(string key, string sharedName) => Store.Set(sharedName, key, null);
        public static void Clear() => Clear(null);
        public static void Clear(string sharedName) => Store.Clear(sharedName);

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, null);
        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, null);
        public static int Get(string key, int defaultValue) => Get(key, defaultValue, null);
        public static long Get(string key, long defaultValue) => Get(key, defaultValue, null);
        public static float Get(string key, float defaultValue) => Get(key, defaultValue, null);
        public static double Get(string key, double defaultValue) => Get(key, defaultValue, null);
        public static DateTime Get(string key, DateTime defaultValue) => Get(key, defaultValue, null);
        public static string Get(string key, string defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => s);
        public static bool Get(string key, bool defaultValue, string sharedName) => Read(key, defaultValue, sharedName, bool.Parse);
        public static int Get(string key, int defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => int.Parse(s, Inv));
        public static long Get(string key, long defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => long.Parse(s, Inv));
        public static float Get(string key, float defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => float.Parse(s, Inv));
        public static double Get(string key, double defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => double.Parse(s, Inv));
        public static DateTime Get(string key, DateTime defaultValue, string sharedName) => Read(key, defaultValue, sharedName, s => DateTime.FromBinary(long.Parse(s, Inv)));

        public static void Set(string key, string value) => Set(key, value, null);
        public static void Set(string key, bool value) => Set(key, value, null);
        public static void Set(string key, int value) => Set(key, value, null);
        public static void Set(string key, long value) => Set(key, value, null);
        public static void Set(string key, float value) => Set(key, value, null);
        public static void Set(string key, double value) => Set(key, value, null);
        public static void Set(string key, DateTime value) => Set(key, value, null);
        public static void Set(string key, string value, string sharedName) => Store.Set(sharedName, key, value);
        public static void Set(string key, bool value, string sharedName) => Store.Set(sharedName, key, value.ToString());
        public static void Set(string key, int value, string sharedName) => Store.Set(sharedName, key, value.ToString(Inv));
        public static void Set(string key, long value, string sharedName) => Store.Set(sharedName, key, value.ToString(Inv));
        public static void Set(string key, float value, string sharedName) => Store.Set(sharedName, key, value.ToString("R", Inv));
        public static void Set(string key, double value, string sharedName) => Store.Set(sharedName, key, value.ToString("R", Inv));
        public static void Set(string key, DateTime value, string sharedName) => Store.Set(sharedName, key, value.ToBinary().ToString(Inv));
    }

    public static class AppInfo
    {
        public static string Name => AndroidHostBridge.ApplicationType?.GetCustomAttribute<ApplicationAttribute>()?.Label ?? AndroidHostBridge.PackageName;
        public static string PackageName => AndroidHostBridge.PackageName;
        public static string VersionString => AndroidHostBridge.VersionName;
        public static void ShowSettingsUI() => AndroidHostBridge.Show("Opened: app settings of " + PackageName);
    }

    public static class VersionTracking
    {
        public static void Track() => CrossVersionTracking.Current.Track();
        public static bool IsFirstLaunchEver => CrossVersionTracking.Current.IsFirstLaunchEver;
        public static bool IsFirstLaunchForCurrentVersion => CrossVersionTracking.Current.IsFirstLaunchForCurrentVersion;
        public static bool IsFirstLaunchForCurrentBuild => CrossVersionTracking.Current.IsFirstLaunchForCurrentBuild;
        public static string CurrentVersion => CrossVersionTracking.Current.CurrentVersion;
        public static string CurrentBuild => CrossVersionTracking.Current.CurrentBuild;
        public static string PreviousVersion => CrossVersionTracking.Current.PreviousVersion;
        public static string PreviousBuild => CrossVersionTracking.Current.PreviousBuild;
    }

    public readonly struct DevicePlatform
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => _name ?? "";
    }

    public static class DeviceInfo
    {
        public static string Model => Build.Model;
        public static string Manufacturer => Build.Manufacturer;
        public static string Name => Build.Model;
        public static string VersionString => Build.VERSION.Release;
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>
        /// Xamarin.Essentials reports the phone's actual network state, while this stub always
        /// reports Internet, so offline branches never run.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public enum EnergySaverStatus { Unknown = 0, On = 1, Off = 2 }

    public static class Battery
    {
        /// <summary>
        /// Both values are fixed, unlike Xamarin.Essentials, which reads the real charge level and
        /// energy saver state.
        /// </summary>
        public static double ChargeLevel => 1.0;
        public static EnergySaverStatus EnergySaverStatus => EnergySaverStatus.Off;
    }

    /// <summary>
    /// The phone's apps that e-mail, dial and open addresses. Missing (host setting, from QUANOBEX_MISSING_APPS, e.g.
    /// "email,dialer,browser") lists those the phone lacks: asking one of them fails as it does on such a phone.
    /// </summary>
    public static class PhoneApps
    {
        public static string Missing { get; set; } = Environment.GetEnvironmentVariable("QUANOBEX_MISSING_APPS") ?? "";

        internal static void Need(string app)
        {
            // Xamarin.Essentials reports a missing e-mail or dialer app with
            // FeatureNotSupportedException, a subclass of this exception, so a handler that
            // catches only that subclass misses what is thrown here.
            if (Missing.Split(',', StringSplitOptions.TrimEntries).Contains(app, StringComparer.OrdinalIgnoreCase))
                throw new NotSupportedException($"This phone has no {app} app.");
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Xamarin.Essentials asks Android whether any app can handle the address, but this stub
        /// always answers true, even when PhoneApps lists the browser as missing and OpenAsync
        /// would then throw.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public static Task OpenAsync(string uri) { PhoneApps.Need("browser"); AndroidHostBridge.Show("Opened: " + uri); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString(), BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri.ToString(), launchMode);
        /// <summary>
        /// The launch mode is ignored, whereas Xamarin.Essentials opens an in-app custom tab for
        /// SystemPreferred and a separate browser for External.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            PhoneApps.Need("browser");
            AndroidHostBridge.Show("Browser: " + uri);
            (AndroidHostBridge.Browser = new Android.Webkit.WebView(Android.App.Application.Context)).LoadUrl(uri);
            return Task.CompletedTask;
        }
    }

    public enum EmailBodyFormat { PlainText = 0, Html = 1 }

    public class EmailMessage
    {
        public EmailMessage() { }
        public EmailMessage(string subject, string body, params string[] to) { Subject = subject; Body = body; To = to?.ToList() ?? new List<string>(); }
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to) => ComposeAsync(new EmailMessage(subject, body, to));

        public static Task ComposeAsync(EmailMessage message)
        {
            PhoneApps.Need("email");
            AndroidHostBridge.Show($"E-mail to {string.Join(", ", message.To ?? new List<string>())}: {message.Subject}\n{message.Body}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) { PhoneApps.Need("dialer"); AndroidHostBridge.Show("Dialer: " + number); }
    }

    public class ShareTextRequest
    {
        public ShareTextRequest() { }
        public ShareTextRequest(string text) { Text = text; }
        public ShareTextRequest(string text, string title) { Text = text; Title = title; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));
        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));

        public static Task RequestAsync(ShareTextRequest request)
        {
            // Title is ignored here, while Xamarin.Essentials uses it as the title of the share
            // chooser.
            AndroidHostBridge.Show("Share: " + string.Join(" ", new[] { request.Subject, request.Text, request.Uri }.Where(t => !string.IsNullOrEmpty(t))));
            return Task.CompletedTask;
        }
    }
}
