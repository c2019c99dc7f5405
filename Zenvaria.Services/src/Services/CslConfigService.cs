/*
 * Supplies the log library with device and app identity values. Each property is computed again on
 * every read from the config service or the platform repositories, so nothing is cached between
 * reads.
 */
using System.Globalization;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// The log library's identity of this device and app, read from the platform.
    /// </summary>
    public class CslConfigService : ICslConfigService
    {
        public CslConfigService(IConfigService configService, ISystemInfoRepository systemInfoRepository, ICrossDeviceInfoRepository crossDeviceInfoRepository)
        {
            ConfigService = configService;
            SystemInfoRepository = systemInfoRepository;
            CrossDeviceInfoRepository = crossDeviceInfoRepository;
        }

        public string UserKey => ConfigService.CslUserKey;
        public string ApiKey => ConfigService.CslApiKey;
        public string DevId => CrossDeviceInfoRepository.GetUniqueDeviceId();
        /// <summary>
        /// Manufacturer and model are joined by one space, so manufacturer "X" and model "Y" give
        /// "X Y"; DevName is the model alone.
        /// </summary>
        public string DevModel => CrossDeviceInfoRepository.GetManufacturerName() + " " + SystemInfoRepository.GetPhoneModel();
        public string DevName => SystemInfoRepository.GetPhoneModel();
        public string OsVersion => SystemInfoRepository.GetOperationSystemVersion();
        /// <summary>
        /// Reflects the current culture at the time of the read, for example "en-US".
        /// </summary>
        public string OsLocale => CultureInfo.CurrentCulture.Name;
        public string AppName => ConfigService.CslAppName;
        /// <summary>
        /// For example, version "2.1" and build "345" give "2.1 (345)".
        /// </summary>
        public string AppVersion => $"{SystemInfoRepository.GetAppVersion()} ({SystemInfoRepository.GetBuildNumber()})";

        private IConfigService ConfigService { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private ICrossDeviceInfoRepository CrossDeviceInfoRepository { get; }
    }
}
