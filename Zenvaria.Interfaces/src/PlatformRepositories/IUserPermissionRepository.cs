/*
 * Declares platform checks and requests for Bluetooth, camera, location and push-notification
 * permissions, plus ways to open the Bluetooth and notification settings; some calls are awaited
 * while others return at once.
 */
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    /// <summary>
    /// Checks and requests Bluetooth, camera, location and push permissions.
    /// </summary>
    public interface IUserPermissionRepository
    {
        Task<bool> NeedsCameraPermissionAsync();

        bool BluetoothPermissionGranted();

        Task GrantBluetoothPermissions();

        Task<bool> GrantCameraPermissionsAsync();

        /// <summary>
        /// Returns no result, so this call by itself reports nothing about the location permission
        /// state.
        /// </summary>
        void CheckLocationPermission();

        bool LocationPermissionDenied();

        void ShowBluetoothSettings();

        void ShowNotificationSettings();

        void RegisterForPushNotifications();

        bool PushNotifPermissionsGranted();

        Task<bool> ShouldShowPushNotifRationale();
    }
}
