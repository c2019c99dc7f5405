/*
 * Declares platform and device identity queries: platform, manufacturer, unique device ID, app ID
 * and tracking version.
 */
namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface ICrossDeviceInfoRepository
    {
        string GetPlatformName();

        string GenerateAppId();

        string GetCurrentTrackingVersion();

        string GetManufacturerName();

        string GetUniqueDeviceId();
    }
}
