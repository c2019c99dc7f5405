// Stand-in for Acr.UserDialogs, Plugin.CurrentActivity and Plugin.VersionTracking: the members the app's code
// calls. Dialogs go to the host's screen (AndroidHostBridge.OpenDialog); versions are kept in the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
    }

    public static class UserDialogs
    {
        /// <summary>
        /// This Init does nothing, and Instance below works without it; the library's Init sets up
        /// its Android dialogs for the activity, and its Instance throws if Init was never called.
        /// </summary>
        public static void Init(Activity activity) { }
        public static IUserDialogs Instance { get; set; } = new HostDialogs();

        sealed class HostDialogs : IUserDialogs
        {
            static Task<string> Ask(string title, string message, string[] buttons, CancellationToken? cancelToken)
            {
                var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                var dialog = AndroidHostBridge.OpenDialog(title, message, buttons, b => answer.TrySetResult(b));
                cancelToken?.Register(() => { dialog.Close(); answer.TrySetCanceled(); });
                return answer.Task;
            }

            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
                Ask(title, message, new[] { okText ?? "Ok" }, cancelToken);

            public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
                await Ask(title, message, new[] { okText ?? "Ok", cancelText ?? "Cancel" }, cancelToken) == (okText ?? "Ok");

            public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
            {
                var progress = new Progress(title ?? "Loading", onCancel, onCancel == null ? null : cancelText ?? "Cancel");
                if (show) progress.Show();
                return progress;
            }
        }

        /// <summary>A loading overlay: a dialog without buttons (or with the cancel button) until hidden. As the
        /// library's one shared overlay: showing one replaces the one shown, and disposing any closes the one shown.</summary>
        sealed class Progress : IProgressDialog
        {
            static readonly object Gate = new object();
            static HostDialog _shown;
            readonly string _title, _cancelText;
            readonly Action _onCancel;

            public Progress(string title, Action onCancel, string cancelText) { _title = title; _onCancel = onCancel; _cancelText = cancelText; }

            public void Show()
            {
                lock (Gate)
                {
                    _shown?.Close();
                    _shown = AndroidHostBridge.OpenDialog(_title, null, new[] { _cancelText }, b => { if (b != null) _onCancel?.Invoke(); });
                }
            }

            public void Dispose() { lock (Gate) { _shown?.Close(); _shown = null; } }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Tracker();

        /// <summary>Follows the activity the host has created or resumed last; else the one given.</summary>
        sealed class Tracker : ICurrentActivity
        {
            Activity _given;
            /// <summary>
            /// A value that is set, or given to Init, is returned only while the host has no
            /// current activity, whereas the plugin's setter replaces the activity it returns.
            /// </summary>
            public Activity Activity { get => AndroidHostBridge.CurrentActivity ?? _given; set => _given = value; }
            public Context AppContext => Application.Context;
            public void Init(Activity activity, Bundle bundle) => _given = activity;
        }
    }
}

namespace Plugin.VersionTracking
{
    public interface IVersionTracking
    {
        void Track();
        bool IsFirstLaunchEver { get; }
        bool IsFirstLaunchForCurrentVersion { get; }
        bool IsFirstLaunchForCurrentBuild { get; }
        string CurrentVersion { get; }
        string CurrentBuild { get; }
        string PreviousVersion { get; }
        string PreviousBuild { get; }
    }

    public static class CrossVersionTracking
    {
        public static IVersionTracking Current { get; } = new Tracker();

        /// <summary>The versions and builds launched so far, kept in the data folder; Track() adds this launch's.</summary>
        sealed class Tracker : IVersionTracking
        {
            static readonly JsonStore Store = new JsonStore("version-tracking.json");

            public bool IsFirstLaunchEver { get; private set; }
            public bool IsFirstLaunchForCurrentVersion { get; private set; }
            public bool IsFirstLaunchForCurrentBuild { get; private set; }
            public string CurrentVersion => AndroidHostBridge.VersionName;
            public string CurrentBuild => AndroidHostBridge.VersionCode.ToString();
            public string PreviousVersion { get; private set; }
            public string PreviousBuild { get; private set; }

            public void Track()
            {
                var versions = Trail("versions", CurrentVersion, out var newVersion, out var previousVersion);
                var builds = Trail("builds", CurrentBuild, out var newBuild, out var previousBuild);
                IsFirstLaunchEver = versions == 1 && builds == 1 && newVersion && newBuild;
                IsFirstLaunchForCurrentVersion = newVersion;
                IsFirstLaunchForCurrentBuild = newBuild;
                PreviousVersion = previousVersion;
                PreviousBuild = previousBuild;
            }

            static int Trail(string key, string current, out bool isNew, out string previous)
            {
                var trail = (Store.Get("", key) ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
                isNew = !trail.Contains(current);
                if (isNew) trail.Add(current);
                Store.Set("", key, string.Join("\n", trail));
                previous = trail.Count >= 2 ? trail[^2] : null;
                return trail.Count;
            }
        }
    }
}
