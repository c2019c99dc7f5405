// Stand-in for Shiny's Android activity hooks (not served; kept here because they take Android types). Shiny's
// simulated BLE manager (stubs/Shiny) asks nothing of the activity, so the hooks only note the activity's events.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Shiny
{
    public static class AndroidExtensions
    {
        public static void ShinyOnCreate(Activity activity) => AndroidHostBridge.Record("Shiny OnCreate " + activity.GetType().Name);
        public static void ShinyOnNewIntent(Activity activity, Intent intent) => AndroidHostBridge.Record("Shiny OnNewIntent " + activity.GetType().Name);
        public static void ShinyOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) => AndroidHostBridge.Record($"Shiny OnActivityResult {requestCode} {resultCode}");
        public static void ShinyOnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Permission[] grantResults) =>
            AndroidHostBridge.Record($"Shiny OnRequestPermissionsResult {requestCode}");
    }
}
