/*
 * Answers the shared code's questions about the app and device: app version, build number, phone
 * model, OS name and version, API level, and carrier name. Each value is read from the package
 * manager, the Build fields or the telephony service at the time it is asked for.
 */
using Android.Content;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using CurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using AndroidBuild = Android.OS.Build;

namespace QuanoBex.Droid.PlatformRepositories.SystemInfo
{
    public class SystemInfoRepository_Droid : ISystemInfoRepository
    {
        public string GetAppVersion()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string GetBuildNumber()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
        }

        public string GetPhoneModel()
        {
            var manufacturer = AndroidBuild.Manufacturer;
            var model = AndroidBuild.Model;

            // Some makers put their name into the model string. For maker "Acme", the model "Acme
            // X1" is returned as is, while "X1" becomes "Acme X1". The comparison is
            // case-sensitive.
            return model.StartsWith(manufacturer)
                ? model
                : $"{manufacturer} {model}";
        }

        public string GetOperationSystemName()
        {
            return "Android";
        }

        public OsTypeEnum GetOsType()
        {
            return OsTypeEnum.Android;
        }

        public string GetOperationSystemVersion()
        {
            // For example, Android 13 gives "13 (SDK33)".
            return $"{AndroidBuild.VERSION.Release} (SDK{AndroidBuild.VERSION.Sdk})";
        }

        public bool CheckSystemVersion(int major, int minor)
        {
            // The device API level is compared with major. On API 33, major 31 gives true and
            // major 34 gives false.
            return (int) AndroidBuild.VERSION.SdkInt >= major;
        }

        public string GetCarrierName()
        {
            var telephonyManager = (Android.Telephony.TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);
            // The name comes from the SIM's service provider, not from the network the phone is
            // currently on.
            return telephonyManager.SimOperatorName;
        }
    }
}
