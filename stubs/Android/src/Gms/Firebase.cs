// Stand-in for Google Play services (Android.Gms.*) and Firebase (app, messaging, remote config, analytics,
// crashlytics): the members the app's code calls. Calls are recorded in AndroidHostBridge.Recorded; push
// messages come from the host (AndroidHostBridge.DeliverPush) and from the push service (the backend stand-in),
// remote-config values from the host (RemoteConfig).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Gms.Tasks;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>Play services are always present here.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        /// <summary>
        /// Gives "SUCCESS" for 0 and "UNKNOWN_ERROR_CODE(n)" for every other code, whereas Play
        /// services name known codes such as SERVICE_MISSING.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>A finished Play-services task; listeners are called on the main thread, after the caller returns.</summary>
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result, Java.Lang.Exception exception = null) { Result = result; Exception = exception; }
        public bool IsSuccessful => Exception == null;
        public Java.Lang.Object Result { get; }
        public Java.Lang.Exception Exception { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            AndroidHostBridge.MainThread.Post(() => listener.OnComplete(this));
            return this;
        }

        /// <summary>
        /// The activity is ignored, so the listener still fires after the activity stops, whereas
        /// Play services remove an activity-scoped listener during onStop.
        /// </summary>
        public Task AddOnCompleteListener(Activity activity, IOnCompleteListener listener) => AddOnCompleteListener(listener);
    }
}

namespace Firebase
{
    public class FirebaseOptions : Java.Lang.Object
    {
        public string ApiKey { get; internal set; }
        public string ApplicationId { get; internal set; }
        public string DatabaseUrl { get; internal set; }
        public string GcmSenderId { get; internal set; }
        public string ProjectId { get; internal set; }
        public string StorageBucket { get; internal set; }
    }

    public class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp _instance;

        /// <summary>The stand-in project: local placeholder options (there is no google-services.json).</summary>
        public static FirebaseApp InitializeApp(Context context)
        {
            AndroidHostBridge.Record("FirebaseApp.InitializeApp");
            return _instance ??= new FirebaseApp
            {
                Options = new FirebaseOptions
                {
                    ApiKey = "local-stand-in", ApplicationId = "1:0:android:" + AndroidHostBridge.PackageName, DatabaseUrl = "",
                    GcmSenderId = "0", ProjectId = "quanobex-local", StorageBucket = "",
                },
            };
        }

        /// <summary>
        /// Throws a plain Java.Lang.Exception, whereas Firebase throws an IllegalStateException.
        /// </summary>
        public static FirebaseApp Instance => _instance ?? throw new Java.Lang.Exception("Default FirebaseApp is not initialized in this process.");
        public FirebaseOptions Options { get; private set; }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }

        static FirebaseMessagingService Create()
        {
            var type = AndroidHostBridge.AppTypes(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)).FirstOrDefault();
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        internal static void NewToken(string token)
        {
            var service = Create();
            if (service != null) System.Threading.Tasks.Task.Run(() => service.OnNewToken(token));
        }

        /// <summary>
        /// In front: the app's service gets the message on a worker thread. Else the system shows a notification
        /// (title/body from the data) whose tap starts the launcher activity with the data as extras.
        /// </summary>
        internal static void Deliver(IDictionary<string, string> data)
        {
            AndroidHostBridge.Record("FirebaseMessaging.Deliver " + string.Join(" ", data.Select(kv => kv.Key + "=" + kv.Value)));
            // Messages reach OnMessageReceived only while the app is in front; in the background
            // every message becomes a notification built from its data, whereas Firebase hands
            // data-only messages to the service in either state.
            if (AndroidHostBridge.IsInForeground)
            {
                var service = Create();
                if (service != null) System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(new RemoteMessage(data)));
                return;
            }
            var context = Application.Context;
            var intent = new Intent(context, AndroidHostBridge.LauncherActivityType);
            foreach (var kv in data) intent.PutExtra(kv.Key, kv.Value);
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            var id = manager.ActiveNotifications.Keys.DefaultIfEmpty(1000).Max() + 1;
            manager.Notify(id, new AndroidX.Core.App.NotificationCompat.Builder(context, "fcm")
                .SetContentTitle(data.TryGetValue("title", out var title) ? title : AndroidHostBridge.PackageName)
                .SetContentText(data.TryGetValue("body", out var body) ? body : data.TryGetValue("message", out var m) ? m : null)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(context, id, intent, PendingIntentFlags.OneShot))
                .Build());
        }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly Android.App.JsonStore Store = new Android.App.JsonStore("firebase.json");
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>This install's registration token, made once and kept in the data folder (new: the service's OnNewToken).</summary>
        public Task GetToken()
        {
            AndroidHostBridge.Record("FirebaseMessaging.GetToken");
            var token = Store.Get("messaging", "token");
            if (token == null)
            {
                Store.Set("messaging", "token", token = "stand-in-token-" + Guid.NewGuid().ToString("N"));
                FirebaseMessagingService.NewToken(token);
            }
            if (System.Threading.Interlocked.Exchange(ref _receiving, 1) == 0)
                System.Threading.Tasks.Task.Run(Receive);
            return new Task(new Java.Lang.String(token));
        }

        static int _receiving;

        /// <summary>
        /// The push service's connection, open from the first token request: every second it fetches the messages waiting
        /// for this install's token, and each arrives as AndroidHostBridge.DeliverPush delivers it.
        /// </summary>
        static async System.Threading.Tasks.Task Receive()
        {
            using var http = new HttpClient();
            while (true)
            {
                await System.Threading.Tasks.Task.Delay(1000);
                var token = Store.Get("messaging", "token");
                if (token == null) continue;
                try
                {
                    foreach (var data in await http.GetFromJsonAsync<List<Dictionary<string, string>>>(PushService + "/push/messages?token=" + Uri.EscapeDataString(token)))
                        FirebaseMessagingService.Deliver(data);
                }
                catch (HttpRequestException) { }
            }
        }

        /// <summary>The push service: the backend the app's settings name (QUANOBEX_BACKEND_URL, else its settings file's default environment).</summary>
        static string PushService => System.Environment.GetEnvironmentVariable("QUANOBEX_BACKEND_URL") is { Length: > 0 } url ? url.TrimEnd('/') : SettingsBackend.Value;

        static readonly Lazy<string> SettingsBackend = new Lazy<string>(() =>
        {
            using var file = System.Reflection.Assembly.Load("Zenvaria.Services").GetManifestResourceStream("Zenvaria.Services.config.json");
            var settings = JsonNode.Parse(file);
            return ((string)settings["EnvironmentUris"][(string)settings["DefaultEnvironment"]]["WebApiBaseUri"]).TrimEnd('/');
        });
    }
}

namespace Firebase.RemoteConfig
{
    public class FirebaseRemoteConfigSettings : Java.Lang.Object
    {
        public long MinimumFetchIntervalInSeconds { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly FirebaseRemoteConfigSettings _s = new FirebaseRemoteConfigSettings();
            public Builder SetMinimumFetchIntervalInSeconds(long seconds) { _s.MinimumFetchIntervalInSeconds = seconds; return this; }
            public FirebaseRemoteConfigSettings Build() => _s;
        }
    }

    /// <summary>Serves the values the host put in AndroidHostBridge.RemoteConfig once fetched and activated.</summary>
    public class FirebaseRemoteConfig : Java.Lang.Object
    {
        readonly Dictionary<string, string> _active = new Dictionary<string, string>();
        public static FirebaseRemoteConfig Instance { get; } = new FirebaseRemoteConfig();

        public string GetString(string key) { lock (_active) return _active.TryGetValue(key, out var v) ? v : ""; }

        public Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings)
        {
            AndroidHostBridge.Record("FirebaseRemoteConfig.SetConfigSettings " + settings.MinimumFetchIntervalInSeconds);
            return new Task(null);
        }

        /// <summary>
        /// Copies the host's values on every call and ignores the minimum fetch interval set
        /// through SetConfigSettingsAsync, whereas Firebase serves cached values until that
        /// interval has passed.
        /// </summary>
        public Task FetchAndActivate()
        {
            AndroidHostBridge.Record("FirebaseRemoteConfig.FetchAndActivate");
            lock (_active)
            {
                _active.Clear();
                foreach (var kv in AndroidHostBridge.RemoteConfig) _active[kv.Key] = kv.Value;
            }
            // Always gives the string "true", whereas Firebase gives a Boolean that is false when
            // the fetched values were already active.
            return new Task(new Java.Lang.String("true"));
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics Shared = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => Shared;
        public void SetUserId(string id) => AndroidHostBridge.Record("FirebaseAnalytics.SetUserId " + id);
        public void LogEvent(string name, Bundle parameters) => AndroidHostBridge.Record("FirebaseAnalytics.LogEvent " + name + " " + parameters);
        public void SetUserProperty(string name, string value) => AndroidHostBridge.Record("FirebaseAnalytics.SetUserProperty " + name + "=" + value);
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();
        public void Log(string message) => AndroidHostBridge.Record("Crashlytics.Log " + message);
        // A crash (an exception that ends the app) leaves a report in the data folder until the reports are sent.
        static string CrashReport => System.IO.Path.Combine(AndroidHostBridge.DataDir, "crashlytics-report");
        internal static void MarkCrash() => System.IO.File.WriteAllText(CrashReport, DateTime.UtcNow.ToString("o"));
        /// <summary>
        /// Stays true on every launch until SendUnsentReports deletes the report, not only on the
        /// launch right after the crash as in Crashlytics.
        /// </summary>
        public bool DidCrashOnPreviousExecution() => System.IO.File.Exists(CrashReport);
        public void SendUnsentReports() { System.IO.File.Delete(CrashReport); AndroidHostBridge.Record("Crashlytics.SendUnsentReports"); }
        public void RecordException(Java.Lang.Throwable throwable) => AndroidHostBridge.Record("Crashlytics.RecordException " + throwable.Message);
        public void SetUserId(string id) => AndroidHostBridge.Record("Crashlytics.SetUserId " + id);
        public void SetCustomKey(string key, string value) => AndroidHostBridge.Record("Crashlytics.SetCustomKey " + key + "=" + value);
    }
}
