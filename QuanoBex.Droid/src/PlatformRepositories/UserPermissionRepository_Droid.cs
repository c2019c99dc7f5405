/*
 * Checks and requests the runtime permissions the app uses (camera, Bluetooth, location and
 * notifications) and opens the related settings screens. Checks use the application context.
 * Requests use the current activity, because Android shows the prompt over it. Bluetooth and
 * notification checks report granted on versions before those permissions became runtime ones (12
 * and 13). Camera requests go through ZXing's handler and Bluetooth requests through Shiny's BLE
 * manager.
 */
using Android.Content;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Zenvaria.Interfaces.PlatformRepositories;
using Plugin.CurrentActivity;
using Shiny.BluetoothLE;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Context = Android.Content.Context;
using AndroidApp = Android.App.Application;
using ZXing.Net.Mobile.Android;
using Android.Content.PM;
using Permission = Android.Content.PM.Permission;
using static Android.Provider.Settings;
using System.Reactive.Linq;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class UserPermissionRepository_Droid : IUserPermissionRepository
    {
        public UserPermissionRepository_Droid(IBleManager bleManager, IXamarinEssentialsRepository xamarinEssentialsRepository)
        {
            BleManager = bleManager;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
        }

        private IBleManager BleManager { get; }
        private IXamarinEssentialsRepository XamarinEssentialsRepository { get; }

        /// <summary>
        /// This is read on every use, so settings screens are started from whichever activity is in
        /// front.
        /// </summary>
        Context CurrentContext => CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Nothing is awaited here, so the task is already complete when it is returned.
        /// </summary>
        public async Task<bool> NeedsCameraPermissionAsync()
        {
            return PermissionsHandler.NeedsPermissionRequest(CrossCurrentActivity.Current.AppContext);
        }

        public bool BluetoothPermissionGranted()
        {
            // From Android 12, scanning and connecting are separate runtime permissions, and both
            // must be granted.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                return ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.AppContext, Android.Manifest.Permission.BluetoothScan) == Permission.Granted &&
                        ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.AppContext, Android.Manifest.Permission.BluetoothConnect) == Permission.Granted;
            }

            return true;
            
        }

        public async Task GrantBluetoothPermissions()
        {
            await BleManager.RequestAccess();
        }

        /// <summary>
        /// Returns true without prompting when the camera permission is already held. Otherwise it
        /// returns the result of the prompt.
        /// </summary>
        public async Task<bool> GrantCameraPermissionsAsync()
        {
            var needsPermissions = await NeedsCameraPermissionAsync();

            if (needsPermissions)
            {
                return await PermissionsHandler.RequestPermissionsAsync(CrossCurrentActivity.Current.Activity);
            }

            return true;
        }

        public void CheckLocationPermission()
        {
            if (LocationPermissionDenied())
            {
                // Asks for fine and coarse location together with request code 0. The answer is
                // delivered to the activity's permission callback, not returned here.
                ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity, new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }, 0);
            }
        }
        
        public bool LocationPermissionDenied()
        {
            // Only fine location is checked, so holding coarse location alone still counts as
            // denied.
            if (ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.AppContext, Android.Manifest.Permission.AccessFineLocation) == Permission.Denied)
            {
                return true;
            }
            return false;
        }

        public void ShowBluetoothSettings()
        {
            var intent = new Intent();
            intent.SetAction(ActionBluetoothSettings);
            CurrentContext.StartActivity(intent);
        }

        public void ShowNotificationSettings()
        {
            XamarinEssentialsRepository.OpenSettings();
        }

        public void RegisterForPushNotifications()
        {
            // The notification permission exists only from Android 13 (Tiramisu). On older
            // versions there is nothing to ask for.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity, new string[] { Android.Manifest.Permission.PostNotifications }, 0);
            }
        }

        public bool PushNotifPermissionsGranted()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                return ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.AppContext, Android.Manifest.Permission.PostNotifications) == Permission.Granted;
            }
            return true;
        }

        public async Task<bool> ShouldShowPushNotifRationale()
        {
            // Android answers true after the user has denied the request once, unless they also
            // chose not to be asked again.
            return ActivityCompat.ShouldShowRequestPermissionRationale(CrossCurrentActivity.Current.Activity, Android.Manifest.Permission.PostNotifications);
        }
    }
}
