// Stand-in for ZXing.Net.Mobile's Android PermissionsHandler (not served): the camera permission, asked through the host.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        const int RequestCode = 4321;
        static readonly string[] Needed = { global::Android.Manifest.Permission.Camera };
        static readonly List<TaskCompletionSource<bool>> Waiting = new List<TaskCompletionSource<bool>>();

        /// <summary>
        /// The context is ignored here: the answer comes from the host's permission store, whereas
        /// the library checks the permission through the given context.
        /// </summary>
        public static bool NeedsPermissionRequest(Context context) => Needed.Any(p => !AndroidHostBridge.IsPermissionGranted(p));

        /// <summary>Asks for the camera; completes when the activity hands the answer to OnRequestPermissionsResult.</summary>
        public static Task<bool> RequestPermissionsAsync(Activity activity)
        {
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Waiting) Waiting.Add(answer);
            AndroidHostBridge.RequestPermissions(activity, Needed, RequestCode);
            return answer.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode != RequestCode) return;
            List<TaskCompletionSource<bool>> done;
            lock (Waiting) { done = Waiting.ToList(); Waiting.Clear(); }
            var granted = grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted);
            done.ForEach(a => a.TrySetResult(granted));
        }
    }
}
