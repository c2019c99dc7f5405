using System;
using Xamarin.Essentials;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    /// <summary>
    /// Platform and device identity. The unique id is made once per install and kept in the preferences.
    /// </summary>
    public class CrossDeviceInfoRepository_Droid : ICrossDeviceInfoRepository
    {
        const string UNIQUE_DEVICE_ID_KEY = "unique_device_id";

        public string GetPlatformName()
        {
            return DeviceInfo.Platform.ToString();
        }

        /// <summary>
        /// The app id sent when asking for a request token: this install's unique id.
        /// </summary>
        public string GenerateAppId()
        {
            return GetUniqueDeviceId();
        }

        public string GetCurrentTrackingVersion()
        {
            return VersionTracking.CurrentVersion;
        }

        public string GetManufacturerName()
        {
            return DeviceInfo.Manufacturer;
        }

        public string GetUniqueDeviceId()
        {
            var id = Preferences.Get(UNIQUE_DEVICE_ID_KEY, null);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                Preferences.Set(UNIQUE_DEVICE_ID_KEY, id);
            }
            return id;
        }
    }
}
