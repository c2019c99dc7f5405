// Stand-in for Mono.Android's Android.App namespace (activities, application, service, attributes, pending
// intents, alarm and notification managers): the members the app's code calls. The host drives the
// lifecycle through the Perform* methods; see AndroidHostBridge.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>
        /// Always null in this stub; Android returns the view that currently has focus.
        /// </summary>
        public Android.Views.View CurrentFocus => null;
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>Asks the host to close this activity (AndroidHostBridge.ActivityFinishRequested).</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHostBridge.RaiseFinish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnLowMemory() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // Host-facing: what Android's activity manager calls, in this order.
        public void PerformCreate(Intent intent, Bundle savedInstanceState)
        {
            Intent = intent ?? new Intent();
            AndroidHostBridge.SetCurrent(this, false);
            OnCreate(savedInstanceState);
        }
        public void PerformStart() => OnStart();
        public void PerformResume() { AndroidHostBridge.SetCurrent(this, true); OnResume(); }
        public void PerformPause() { OnPause(); AndroidHostBridge.ClearResumed(this); }
        public void PerformStop() => OnStop();
        public void PerformDestroy() { OnDestroy(); IsDestroyed = true; AndroidHostBridge.Forget(this); }
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Application : Context
    {
        static Application _current;

        public Application() { _current = this; }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        /// <summary>The application context: the app's [Application] object once created, else a plain one.</summary>
        public static Context Context => _current ??= new Application();

        public virtual void OnCreate() { }
    }

    public abstract class Service : Context { }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000,
        OneShot = 0x40000000,
    }

    /// <summary>
    /// An operation kept for later: start an activity or deliver a broadcast. Asking again for the same
    /// kind, request code and target gives the same object (UpdateCurrent replaces its intent,
    /// CancelCurrent cancels the old one), as on Android.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> Live = new List<PendingIntent>();
        readonly bool _isActivity;
        readonly int _requestCode;
        readonly PendingIntentFlags _flags;

        PendingIntent(bool isActivity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            _isActivity = isActivity; _requestCode = requestCode; Intent = intent; _flags = flags;
        }

        public Intent Intent { get; private set; }
        public bool IsCanceled { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent, flags);

        static PendingIntent Get(bool isActivity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var made = new PendingIntent(isActivity, requestCode, intent, flags);
            lock (Live)
            {
                var old = Live.FirstOrDefault(p => p.Matches(made));
                if (old != null && flags.HasFlag(PendingIntentFlags.CancelCurrent)) old.Cancel();
                else if (old != null)
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) old.Intent = intent;
                    return old;
                }
                Live.Add(made);
                return made;
            }
        }

        /// <summary>
        /// Matching here compares only the kind, request code, target type and action. Android's
        /// Intent.filterEquals also compares data, type and categories, so intents that differ only
        /// in those are treated as one in this stub.
        /// </summary>
        internal bool Matches(PendingIntent other) => other != null && other._isActivity == _isActivity
            && other._requestCode == _requestCode && other.Intent.ComponentType == Intent.ComponentType && other.Intent.Action == Intent.Action;

        public void Cancel()
        {
            IsCanceled = true;
            lock (Live) Live.Remove(this);
        }

        /// <summary>Performs the operation: starts the activity through the host, or runs the receiver on the main thread.</summary>
        public void Send()
        {
            if (IsCanceled) return;
            if (_flags.HasFlag(PendingIntentFlags.OneShot)) Cancel();
            var intent = Intent;
            if (_isActivity) Application.Context.StartActivity(intent);
            else AndroidHostBridge.MainThread.Post(() =>
                ((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType)).OnReceive(Application.Context, intent));
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    /// <summary>Keeps the alarms set and fires each when due, on the main thread's queue.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public sealed class Alarm
        {
            internal Alarm(AlarmType type, long triggerAtMillis, PendingIntent operation) { Type = type; TriggerAtMillis = triggerAtMillis; Operation = operation; }
            public AlarmType Type { get; }
            public long TriggerAtMillis { get; }
            public PendingIntent Operation { get; }
        }

        readonly List<Alarm> _alarms = new List<Alarm>();

        /// <summary>The alarms set and not yet fired or cancelled.</summary>
        public IReadOnlyList<Alarm> Alarms { get { lock (_alarms) return _alarms.ToList(); } }

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var alarm = new Alarm(type, triggerAtMillis, operation);
            lock (_alarms)
            {
                _alarms.RemoveAll(a => a.Operation.Matches(operation));
                _alarms.Add(alarm);
            }
            // The alarm fires as soon as the delay ends, or at once if the time has passed. Since
            // API 19, Android may defer an alarm set with set() so it can be batched with others.
            var delay = Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis());
            AndroidHostBridge.MainThread.PostDelayed(TimeSpan.FromMilliseconds(delay), () =>
            {
                lock (_alarms) if (!_alarms.Remove(alarm)) return;
                alarm.Operation.Send();
            });
        }

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms) _alarms.RemoveAll(a => a.Operation.Matches(operation));
        }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Android.Graphics.Bitmap LargeIcon { get; internal set; }
        public string Ticker { get; internal set; }
        public int Number { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public override string ToString() => string.Join(": ", new[] { ContentTitle, ContentText ?? Ticker }.Where(t => !string.IsNullOrEmpty(t)));
    }

    /// <summary>Keeps the notifications posted, by id, and shows each on the host's screen when posted.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly SortedDictionary<int, Notification> _active = new SortedDictionary<int, Notification>();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        /// <summary>The notifications showing, by id.</summary>
        public IReadOnlyDictionary<int, Notification> ActiveNotifications { get { lock (_active) return new Dictionary<int, Notification>(_active); } }

        /// <summary>
        /// The stub keeps and shows a notification whatever its ChannelId. On Android 8 and later,
        /// a notification posted to a channel that was never created is not shown.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (_active) _active[id] = notification;
            AndroidHostBridge.Show("Notification: " + notification);
        }

        public void Cancel(int id) { lock (_active) _active.Remove(id); }
        public void CancelAll() { lock (_active) _active.Clear(); }
        /// <summary>
        /// TryAdd keeps the first channel created under an id. Android updates the name and
        /// description when an existing channel is created again.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (_channels) _channels.TryAdd(channel.Id, channel); }

        /// <summary>What the system does when the user taps a notification: drops it if auto-cancel, then sends its intent.</summary>
        public void Open(int id)
        {
            Notification n;
            lock (_active) if (!_active.TryGetValue(id, out n)) return;
            if (n.AutoCancel) Cancel(id);
            n.ContentIntent?.Send();
        }
    }
}
