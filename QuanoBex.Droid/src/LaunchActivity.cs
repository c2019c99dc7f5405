/*
 * Splash launcher activity that, every time it resumes, starts a background task that opens
 * MainActivity with a copy of its own intent's extras. NoHistory keeps it off the back stack, and
 * back presses are ignored.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Android;
using Android.Content;
using QuanoBex.Droid;

namespace QuanoBex.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.UserPortrait)]
    public class LaunchActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            var task = new System.Threading.Tasks.Task(ProcessStartup);
            task.Start();
        }

        private void ProcessStartup()
        {
            var startActivityIntent = new Intent(Application.Context, typeof(MainActivity));
            // Copying the extras lets MainActivity.OnCreate hand a notification payload to
            // OnNewIntent as if MainActivity had been launched directly.
            startActivityIntent.PutExtras(Intent);
            StartActivity(startActivityIntent);
        }

        // Fully disables back navigation during startup.
        public override void OnBackPressed()
        {
        }
    }
}
