/*
 * Declares system queries: app version and build, phone model, OS name, type and version, carrier
 * name, and a minimum-version check.
 */
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.Interfaces.PlatformRepositories.SystemInfo
{
    public interface ISystemInfoRepository
    {
        string GetAppVersion();

        string GetBuildNumber();

        string GetPhoneModel();

        string GetOperationSystemName();

        OsTypeEnum GetOsType();

        string GetOperationSystemVersion();

        /// <summary>
        /// minor defaults to 0, so CheckSystemVersion(14) checks against version 14.0.
        /// </summary>
        bool CheckSystemVersion(int major, int minor = 0);

        string GetCarrierName();
    }
}
