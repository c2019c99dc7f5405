// Stand-in for the Android system's side of the app (part of the Mono.Android stand-in): the one hook through
// which the host program (stubs/AndroidHost) or a test plays Android.
//
// AndroidHostBridge: what the host sets, reads and answers. Everything works headless: with no host
// subscribed, nothing is shown anywhere but ShownTexts/Dialogs/Recorded still fill, and work waits in
// MainThread until someone pumps it.
//
//   Data folder   DataDir: the app's data folder (preferences, permissions, Firebase token, FilesDir =
//                 DataDir/files, CacheDir = DataDir/cache). Default: env QUANOBEX_DATA_DIR, else ~/.quanobex.
//                 Set it before the app starts (tests: a temp folder).
//   Main thread   MainThread (MainThreadQueue): the one main thread's queue and timers. Device.BeginInvoke-
//                 OnMainThread, Device.StartTimer, alarms, broadcast receivers, permission results and await
//                 continuations of code run on it all land here. The thread that pumps it (RunPending,
//                 RunFor, RunUntil) is the main thread; while pumping it carries a SynchronizationContext
//                 that posts back to the queue. Run the app's lifecycle calls inside posted work (or while
//                 pumping) so awaits resume on the main thread. An exception escaping posted work goes to
//                 AndroidEnvironment.UnhandledExceptionRaiser and, unless a handler sets Handled, out of the
//                 pump call (the app crashed).
//   App identity  PackageName, VersionName, VersionCode (as in the manifest; PackageManager answers these).
//   App start     ApplicationType (the [Application] class, if any) and LauncherActivityType (the activity
//                 with MainLauncher = true), found by attribute in the app's assemblies next to the host.
//                 The host creates them (Activator.CreateInstance), calls Application.OnCreate(), then drives
//                 each activity: PerformCreate(intent, null), PerformStart(), PerformResume(), and later
//                 PerformPause(), PerformStop(), PerformDestroy(), PerformNewIntent(intent); OnBackPressed()
//                 is public. CurrentActivity/IsInForeground follow those calls.
//   Activities    These three events are raised on the main thread, as work posted when the app asked (from
//                 any thread). event ActivityStartRequested(context, intent): Context.StartActivity with an
//                 intent naming an activity class (intent.ComponentType; Flags, Extras). The host creates/reuses
//                 it and runs its lifecycle (honouring [Activity(NoHistory = true)]). An intent without a class
//                 (system screens such as settings) is only shown (Show). event ActivityFinishRequested(
//                 activity): Activity.Finish() (OnBackPressed at the root ends in it); the host pauses, stops
//                 and destroys it. event ProcessKilled: Process.KillProcess(MyPid()); the host ends the app.
//   Background    "pause": PerformPause + PerformStop (Forms sends App.OnSleep on stop); "resume":
//                 PerformStart + PerformResume (App.OnResume).
//   Screen        Show(text) + event Shown + ShownTexts: one-off outputs for the host's screen (notifications,
//                 browser/launcher/e-mail/dialer/share requests, system screens opened).
//   Browser       Browser: the phone's browser app, a native web view with the page Browser.OpenAsync opened, in
//                 front of the app until the host closes it (sets null).
//   Dialogs       Dialogs (open, last on top) + event DialogOpened: alerts and action sheets (Forms
//                 DisplayAlert/DisplayActionSheet), Acr.UserDialogs alerts/confirms/loading, permission
//                 requests. HostDialog.Answer(buttonText) closes one and hands the choice to the app;
//                 Answer(null) is a dismissal (back). A dialog without buttons (loading) is closed by the app.
//                 Forms sends a page's alerts only once the page is platform-enabled: LoadApplication marks the
//                 app's tree and modal pages; a page shown outside it (e.g. a popup) needs IsPlatformEnabled = true.
//   Permissions   IsPermissionGranted / SetPermission (kept in DataDir); PermissionAnswer: null = a request
//                 opens an "Allow"/"Don't allow" dialog, true/false = requests are answered so at once. The
//                 dialog covers the activity: event PermissionDialog(true) when it opens (the host pauses the
//                 activity, as "pause"), (false) once answered, after the result (the host resumes it).
//   Notifications (NotificationManager)Application.Context.GetSystemService(Context.NotificationService):
//                 ActiveNotifications and Open(id) (a tap). AlarmManager: Alarms (they fire by themselves).
//   Firebase      RemoteConfig: the values the remote-config server holds (FetchAndActivate takes them).
//                 DeliverPush(data): a push message arrives (in front: the app's FirebaseMessagingService
//                 .OnMessageReceived on a worker thread; else a notification that opens the launcher activity
//                 with the data as extras). The first GetToken() makes this install's token (kept in DataDir)
//                 and hands it to the service's OnNewToken. Recorded: calls made to the Firebase/Play stand-ins.
//   Device        Android.Hardware.Camera.NumberOfCameras (1; set 0 for a phone without camera); Build is an
//                 Android 13 (SDK 33) phone, so notification permission is asked at run time.
//   Tests         Reset(): drops dialogs, shown texts, recorded calls, activities and queued work.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text.Json;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.App
{
    public static class AndroidHostBridge
    {
        static string _dataDir;
        static readonly object Gate = new object();
        static readonly List<string> ShownList = new List<string>();
        static readonly List<string> RecordedList = new List<string>();
        static readonly List<HostDialog> DialogList = new List<HostDialog>();
        static readonly List<Activity> Live = new List<Activity>();
        static Activity _resumed;
        static readonly JsonStore PermissionStore = new JsonStore("android-permissions.json");
        static List<Assembly> _appAssemblies;

        public static string DataDir
        {
            get
            {
                _dataDir ??= Environment.GetEnvironmentVariable("QUANOBEX_DATA_DIR") is { Length: > 0 } env
                    ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".quanobex");
                Directory.CreateDirectory(_dataDir);
                return _dataDir;
            }
            set => _dataDir = value;
        }

        public static MainThreadQueue MainThread { get; } = new MainThreadQueue();

        public static string PackageName { get; set; } = "com.zenvaria.quanobex";
        public static string VersionName { get; set; } = "1.0";
        public static int VersionCode { get; set; } = 1;

        public static event Action<Context, Intent> ActivityStartRequested;
        public static event Action<Activity> ActivityFinishRequested;
        public static event Action ProcessKilled;
        public static event Action<string> Shown;
        public static event Action<HostDialog> DialogOpened;
        public static event Action<bool> PermissionDialog;

        public static Type ApplicationType => AppTypes(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute))).FirstOrDefault();
        public static Type LauncherActivityType => AppTypes(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true).FirstOrDefault();

        /// <summary>The resumed activity, else the newest one alive.</summary>
        public static Activity CurrentActivity { get { lock (Gate) return _resumed ?? Live.LastOrDefault(); } }
        public static bool IsInForeground { get { lock (Gate) return _resumed != null; } }

        public static IReadOnlyList<string> ShownTexts { get { lock (Gate) return ShownList.ToList(); } }
        public static IReadOnlyList<string> Recorded { get { lock (Gate) return RecordedList.ToList(); } }
        public static IReadOnlyList<HostDialog> Dialogs { get { lock (Gate) return DialogList.ToList(); } }

        public static IDictionary<string, string> RemoteConfig { get; } = new ConcurrentDictionary<string, string>();

        public static bool? PermissionAnswer { get; set; }

        public static Android.Webkit.WebView Browser { get; set; }

        public static void Show(string text)
        {
            lock (Gate) ShownList.Add(text);
            Shown?.Invoke(text);
        }

        public static void Record(string call) { lock (Gate) RecordedList.Add(call); }

        public static bool IsPermissionGranted(string permission) => PermissionStore.Get("granted", permission) == "true";
        public static void SetPermission(string permission, bool granted) => PermissionStore.Set("granted", permission, granted ? "true" : "false");
        internal static bool WasDenied(string permission) => PermissionStore.Get("granted", permission) == "false";

        /// <summary>
        /// A runtime permission request (ActivityCompat, Essentials): answered at once by PermissionAnswer or by a
        /// dialog; the result reaches activity.OnRequestPermissionsResult on the main thread.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Record("RequestPermissions " + string.Join(",", permissions));
            var missing = permissions.Where(p => !IsPermissionGranted(p)).ToArray();
            void Answer(bool allow)
            {
                foreach (var p in missing) SetPermission(p, allow);
                var results = permissions.Select(p => IsPermissionGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
                MainThread.Post(() => activity?.OnRequestPermissionsResult(requestCode, permissions, results));
            }
            if (missing.Length == 0 || PermissionAnswer.HasValue) { Answer(PermissionAnswer ?? true); return; }
            MainThread.Post(() => PermissionDialog?.Invoke(true));
            OpenDialog("Permission", "Allow the app: " + string.Join(", ", missing) + "?", new[] { "Allow", "Don't allow" }, b =>
            {
                Answer(b == "Allow");
                MainThread.Post(() => PermissionDialog?.Invoke(false));
            });
        }

        public static void DeliverPush(IDictionary<string, string> data) => Firebase.Messaging.FirebaseMessagingService.Deliver(data);

        public static void Reset()
        {
            lock (Gate) { ShownList.Clear(); RecordedList.Clear(); DialogList.Clear(); Live.Clear(); _resumed = null; Browser = null; }
            MainThread.Clear();
        }

        /// <summary>Opens a dialog on the host's screen; onAnswer gets the button chosen (null: dismissed).</summary>
        public static HostDialog OpenDialog(string title, string message, IEnumerable<string> buttons, Action<string> onAnswer)
        {
            var dialog = new HostDialog(title, message, buttons.Where(b => b != null).ToList(), onAnswer);
            lock (Gate) DialogList.Add(dialog);
            DialogOpened?.Invoke(dialog);
            return dialog;
        }

        internal static bool CloseDialog(HostDialog dialog) { lock (Gate) return DialogList.Remove(dialog); }

        internal static Java.IO.File AppFolder(string name)
        {
            var path = Path.Combine(DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        // Android carries these out after the caller returns: so here, as work on the main thread.
        internal static void RaiseStartActivity(Context context, Intent intent) => MainThread.Post(() =>
        {
            if (intent.ComponentType == null) Show("Opened: " + intent.Action);
            else ActivityStartRequested?.Invoke(context, intent);
        });

        internal static void RaiseFinish(Activity activity) => MainThread.Post(() => ActivityFinishRequested?.Invoke(activity));
        internal static void RaiseProcessKilled() => MainThread.Post(() => ProcessKilled?.Invoke());

        internal static void SetCurrent(Activity activity, bool resumed)
        {
            lock (Gate)
            {
                if (!Live.Contains(activity)) Live.Add(activity);
                if (resumed) _resumed = activity;
            }
        }

        internal static void ClearResumed(Activity activity) { lock (Gate) if (_resumed == activity) _resumed = null; }
        internal static void Forget(Activity activity) { lock (Gate) { Live.Remove(activity); if (_resumed == activity) _resumed = null; } }

        /// <summary>Concrete classes, in the assemblies beside the host that reference Mono.Android (the app's "package").</summary>
        internal static IEnumerable<Type> AppTypes(Func<Type, bool> match)
        {
            _appAssemblies ??= Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(ReferencesMonoAndroid)
                .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f))).ToList();
            return _appAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && match(t));
        }

        static bool ReferencesMonoAndroid(string file)
        {
            try
            {
                using var pe = new PEReader(File.OpenRead(file));
                if (!pe.HasMetadata) return false;
                var md = pe.GetMetadataReader();
                return md.IsAssembly && md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == "Mono.Android");
            }
            catch (BadImageFormatException) { return false; }
        }
    }

    /// <summary>An alert, action sheet, confirm, loading overlay or permission request on the host's screen.</summary>
    public sealed class HostDialog
    {
        readonly Action<string> _onAnswer;

        internal HostDialog(string title, string message, IReadOnlyList<string> buttons, Action<string> onAnswer)
        {
            Title = title; Message = message; Buttons = buttons; _onAnswer = onAnswer;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public bool IsOpen { get; private set; } = true;

        /// <summary>Closes the dialog and gives the app the button chosen (null: dismissed with back).</summary>
        public void Answer(string button)
        {
            if (Close()) _onAnswer?.Invoke(button);
        }

        /// <summary>Closes the dialog without an answer (the app closed it).</summary>
        public bool Close()
        {
            IsOpen = false;
            return AndroidHostBridge.CloseDialog(this);
        }

        public override string ToString() => string.Join(" ", new[] { Title, Message }.Where(t => !string.IsNullOrEmpty(t)).Concat(Buttons.Select(b => "[" + b + "]")));
    }

    /// <summary>The main thread's queue of work and timers, pumped by the host (see AndroidHostBridge).</summary>
    public sealed class MainThreadQueue
    {
        readonly object _lock = new object();
        readonly List<(long Due, Action Work, long Seq)> _items = new List<(long, Action, long)>();
        long _seq;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly SynchronizationContext _context;
        int _threadId = -1;

        public MainThreadQueue() { _context = new QueueContext(this); }

        public bool IsMainThread => Environment.CurrentManagedThreadId == Volatile.Read(ref _threadId);
        public int Pending { get { lock (_lock) return _items.Count; } }

        public void Post(Action work) => PostDelayed(TimeSpan.Zero, work);

        public void PostDelayed(TimeSpan delay, Action work) => Add(delay, work, false);

        /// <summary>
        /// A zero-interval timer's next tick: due now, behind the work already posted. RunPending neither counts it as
        /// work nor runs one posted while it runs, so a step still ends and the next input is read.
        /// </summary>
        public void PostTick(Action work) => Add(TimeSpan.Zero, work, true);

        void Add(TimeSpan delay, Action work, bool tick)
        {
            lock (_lock)
            {
                var due = _clock.ElapsedMilliseconds + (long)Math.Max(0, delay.TotalMilliseconds);
                var item = (due, work, tick ? ++_seq : 0);
                var i = _items.FindIndex(x => x.Due > due);
                if (i < 0) _items.Add(item); else _items.Insert(i, item);
                Monitor.PulseAll(_lock);
            }
        }

        public void Clear() { lock (_lock) _items.Clear(); }

        /// <summary>Runs the work due now (and what it posts for now) on the calling thread; returns how many ran (ticks aside).</summary>
        public int RunPending() => Pump(TimeSpan.Zero, null);

        /// <summary>Runs the queue for this long (real time), sleeping while nothing is due.</summary>
        public void RunFor(TimeSpan time) => Pump(time, null);

        /// <summary>Runs the queue until done() holds (checked after each piece of work) or the timeout passes.</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout) { Pump(timeout, done); return done(); }

        int Pump(TimeSpan time, Func<bool> done)
        {
            Volatile.Write(ref _threadId, Environment.CurrentManagedThreadId);
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            var count = 0;
            long ticksBefore;
            lock (_lock) ticksBefore = _seq;
            try
            {
                var end = _clock.ElapsedMilliseconds + (long)time.TotalMilliseconds;
                while (done == null || !done())
                {
                    Action work = null;
                    lock (_lock)
                    {
                        var now = _clock.ElapsedMilliseconds;
                        if (_items.Count > 0 && _items[0].Due <= now && (time > TimeSpan.Zero ? now < end : _items[0].Seq <= ticksBefore))
                        {
                            work = _items[0].Work;
                            if (_items[0].Seq == 0) count++;
                            _items.RemoveAt(0);
                        }
                        else if (now >= end) break;
                        else Monitor.Wait(_lock, (int)(Math.Min(end, _items.Count > 0 ? _items[0].Due : end) - now));
                    }
                    if (work == null) continue;
                    try { work(); }
                    catch (Exception e) when (AndroidEnvironment.Raise(e)) { }
                }
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            return count;
        }

        sealed class QueueContext : SynchronizationContext
        {
            readonly MainThreadQueue _queue;
            public QueueContext(MainThreadQueue queue) { _queue = queue; }
            public override void Post(SendOrPostCallback d, object state) => _queue.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>A JSON file in the data folder holding named sections of string values (re-read if DataDir changes).</summary>
    internal sealed class JsonStore
    {
        readonly string _fileName;
        string _loadedFrom;
        Dictionary<string, Dictionary<string, string>> _data;

        public JsonStore(string fileName) { _fileName = fileName; }

        Dictionary<string, Dictionary<string, string>> Data(out string path)
        {
            path = Path.Combine(AndroidHostBridge.DataDir, _fileName);
            if (_loadedFrom != path)
            {
                _data = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) : new();
                _loadedFrom = path;
            }
            return _data;
        }

        public string Get(string section, string key)
        {
            lock (this) return Data(out _).TryGetValue(section ?? "", out var s) && s.TryGetValue(key, out var v) ? v : null;
        }

        /// <summary>Sets a value; null removes it.</summary>
        public void Set(string section, string key, string value)
        {
            lock (this)
            {
                var data = Data(out var path);
                if (!data.TryGetValue(section ?? "", out var s)) data[section ?? ""] = s = new Dictionary<string, string>();
                if (value == null) s.Remove(key); else s[key] = value;
                File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        public void Clear(string section)
        {
            lock (this)
            {
                var data = Data(out var path);
                data.Remove(section ?? "");
                File.WriteAllText(path, JsonSerializer.Serialize(data));
            }
        }
    }
}
