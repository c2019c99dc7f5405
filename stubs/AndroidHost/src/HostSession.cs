// Stand-in for the Android system that runs the app (activity manager, main thread, screen and input): one session
// of the app's process. Program drives it from standard input; tests drive it the same way.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Rg.Plugins.Popup.Services;
using ZXing.Net.Mobile.Forms;

namespace AndroidHost
{
    /// <summary>
    /// Start() creates the app's [Application] class and its launcher activity; Input(line) carries out one user
    /// action; Screen() is what the phone shows. Every step runs on the main thread (AndroidHostBridge.MainThread)
    /// until the app has been quiet for a moment.
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        readonly List<Activity> _stack = new List<Activity>();
        readonly HashSet<Activity> _started = new HashSet<Activity>();
        readonly HashSet<Activity> _resumed = new HashSet<Activity>();
        readonly List<string> _shown = new List<string>();
        int _shownSeen;
        string _message;
        Activity _covered;

        public bool Ended { get; private set; }

        /// <summary>How long a step may run at most before the screen is shown (then use `wait`).</summary>
        public TimeSpan StepTimeout { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>A step ends once no work has run on the main thread for this long.</summary>
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(300);

        static MainThreadQueue MainThread => AndroidHostBridge.MainThread;

        public void Start()
        {
            AndroidHostBridge.ActivityStartRequested += OnStartRequested;
            AndroidHostBridge.ActivityFinishRequested += OnFinishRequested;
            AndroidHostBridge.ProcessKilled += OnProcessKilled;
            AndroidHostBridge.Shown += OnShown;
            AndroidHostBridge.PermissionDialog += OnPermissionDialog;
            Step(() =>
            {
                var appType = AndroidHostBridge.ApplicationType;
                if (appType != null)
                    ((Application)Create(appType)).OnCreate();
                var launcher = AndroidHostBridge.LauncherActivityType ?? throw new InvalidOperationException("No activity has MainLauncher = true.");
                Launch(new Intent(Application.Context, launcher));
            });
        }

        /// <summary>One input line: tap, doubletap, link, type, back, pause, resume, wait, push, scan, ble, quit.</summary>
        public void Input(string line)
        {
            _message = null;
            _shownSeen = _shown.Count;
            line = (line ?? "").Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "": return;
                case "tap": Step(() => _message = ScreenText.Tap(rest) || TapNotification(rest) ? null : $"Nothing to tap called \"{rest}\"."); break;
                case "doubletap": Step(() => _message = ScreenText.Tap(rest, 2) ? null : $"Nothing to double-tap called \"{rest}\"."); break;
                case "link": Step(() => _message = ScreenText.FollowLink(rest) ? null : $"No link to {rest} on the web page shown."); break;
                case "type": Step(() => _message = ScreenText.Type(rest) ? null : $"No field for \"{rest}\"."); break;
                case "back": Step(Back); break;
                case "pause": Step(() => { if (Top is Activity a && _resumed.Contains(a)) { Pause(a); Stop(a); } }); break;
                case "resume": Step(() => { if (Top is Activity a) { StartIfStopped(a); Resume(a); } }); break;
                case "wait":
                    if (!double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds)) { _message = "wait <seconds>"; return; }
                    Run(() => MainThread.RunFor(TimeSpan.FromSeconds(seconds)));
                    Settle();
                    break;
                case "push":
                    var data = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                    AndroidHostBridge.DeliverPush(data);
                    Settle();
                    break;
                case "scan": Step(() => _message = ScannerCamera.Scan(rest) > 0 ? null : "The camera sees no scanner."); break;
                case "ble": Step(() => _message = Shiny.BluetoothLE.SimulatedBle.Set(rest) ? null : "ble off|on|away|near [myxid]|fail"); break;
                case "quit": Ended = true; break;
                default: _message = "Commands: tap <text>, doubletap <image>, link <address>, type <field> <text>, back, pause, resume, wait <seconds>, push <key>=<value>..., scan <text>, ble off|on|away|near [myxid]|fail, quit"; break;
            }
        }

        /// <summary>The phone's screen as text: the page on top and its texts, open dialogs, and what was shown since the last input.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            if (Ended)
                text.AppendLine("(the app is closed)");
            else if (Top == null)
                text.AppendLine("(no activity)");
            else if (!_resumed.Contains(Top) && Top != _covered)
                text.AppendLine("(home screen: the app is in the background)");
            else if (Top is Xamarin.Forms.Platform.Android.FormsAppCompatActivity)
                ScreenText.Write(text);
            else
                text.AppendLine($"== {Top.GetType().Name} ==");
            foreach (var dialog in AndroidHostBridge.Dialogs)
                text.AppendLine("!! " + dialog);
            lock (_shown)
                foreach (var shown in _shown.Skip(_shownSeen))
                    text.AppendLine(">> " + shown);
            if (_message != null)
                text.AppendLine("?? " + _message);
            return text.ToString().TrimEnd();
        }

        public void Dispose()
        {
            AndroidHostBridge.ActivityStartRequested -= OnStartRequested;
            AndroidHostBridge.ActivityFinishRequested -= OnFinishRequested;
            AndroidHostBridge.ProcessKilled -= OnProcessKilled;
            AndroidHostBridge.Shown -= OnShown;
            AndroidHostBridge.PermissionDialog -= OnPermissionDialog;
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
        }

        Activity Top => _stack.LastOrDefault();

        void OnShown(string text) { lock (_shown) _shown.Add(text); }

        void OnProcessKilled() => Ended = true;

        /// <summary>A permission dialog covers the activity on top: it pauses as with `pause` and resumes once the dialog is answered.</summary>
        void OnPermissionDialog(bool open)
        {
            if (open && Top is Activity a && _resumed.Contains(a)) { _covered = a; Pause(a); Stop(a); }
            else if (!open && _covered is Activity c) { _covered = null; if (_stack.Contains(c)) { StartIfStopped(c); Resume(c); } }
        }

        /// <summary>A tap in the notification shade: the newest notification whose title or text is <paramref name="text"/>.</summary>
        static bool TapNotification(string text)
        {
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var hit = manager.ActiveNotifications.LastOrDefault(n => new[] { n.Value.ToString(), n.Value.ContentTitle, n.Value.ContentText }.Any(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase)));
            if (hit.Value != null) manager.Open(hit.Key);
            return hit.Value != null;
        }

        void Back()
        {
            var dialog = AndroidHostBridge.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                // A dialog without buttons (loading) cannot be dismissed.
                if (dialog.Buttons.Count > 0) dialog.Answer(null);
                return;
            }
            // The browser in front closes, back to the app.
            if (AndroidHostBridge.Browser != null)
            {
                AndroidHostBridge.Browser = null;
                return;
            }
            Top?.OnBackPressed();
        }

        // The activity manager: a back stack, the lifecycle in Android's order, NoHistory and ClearTop.
        void OnStartRequested(Context context, Intent intent)
        {
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var i = _stack.FindIndex(a => a.GetType() == intent.ComponentType);
                if (i >= 0)
                    foreach (var above in _stack.Skip(i).Reverse().ToList())
                        Close(above, bringBackBelow: false);
            }
            Launch(intent);
        }

        void Launch(Intent intent)
        {
            var previous = Top;
            if (previous != null && _resumed.Contains(previous))
                Pause(previous);
            var activity = (Activity)Create(intent.ComponentType);
            _stack.Add(activity);
            activity.PerformCreate(intent, null);
            StartIfStopped(activity);
            Resume(activity);
            if (previous == null)
                return;
            Stop(previous);
            if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Destroy(previous);
        }

        void OnFinishRequested(Activity activity)
        {
            if (!_stack.Contains(activity))
                return;
            Close(activity, bringBackBelow: true);
            if (_stack.Count == 0)
                Ended = true;
        }

        void Close(Activity activity, bool bringBackBelow)
        {
            var wasTop = activity == Top;
            if (_resumed.Contains(activity))
                Pause(activity);
            if (wasTop && bringBackBelow && _stack.Count > 1 && _started.Contains(activity))
            {
                var below = _stack[_stack.Count - 2];
                StartIfStopped(below);
                Resume(below);
            }
            Stop(activity);
            Destroy(activity);
        }

        void StartIfStopped(Activity a) { if (_started.Add(a)) a.PerformStart(); }
        void Resume(Activity a) { if (_resumed.Add(a)) a.PerformResume(); }
        void Pause(Activity a) { if (_resumed.Remove(a)) a.PerformPause(); }
        void Stop(Activity a) { if (_started.Remove(a)) a.PerformStop(); }
        void Destroy(Activity a) { _stack.Remove(a); a.PerformDestroy(); }

        /// <summary>Android builds app classes through their (handle, ownership) constructor when they have one.</summary>
        static object Create(Type type) =>
            type.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) }) is ConstructorInfo jni
                ? jni.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                : Activator.CreateInstance(type);

        // The main thread.
        void Step(Action action)
        {
            MainThread.Post(action);
            Settle();
        }

        /// <summary>Pumps the main thread until the app has been quiet for QuietTime (or StepTimeout passed).</summary>
        void Settle()
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            Run(() =>
            {
                while (!Ended && total.Elapsed < StepTimeout)
                {
                    // Work queued for the app's background threads (not yet started) is not quiet either.
                    if (MainThread.RunPending() > 0 || ThreadPool.PendingWorkItemCount > 0) quiet.Restart();
                    else if (quiet.Elapsed >= QuietTime) break;
                    else Thread.Sleep(10);
                }
            });
        }

        /// <summary>An exception escaping the app's main-thread work ends the app, as a crash does.</summary>
        void Run(Action pump)
        {
            try { pump(); }
            catch (Exception e)
            {
                Ended = true;
                _message = "The app crashed: " + e;
            }
        }
    }
}
