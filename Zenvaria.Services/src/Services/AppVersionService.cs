using System;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Used to get the applications version information.
    /// </summary>
    public class AppVersionService : IAppVersionService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppVersionService"/> class
        /// </summary>
        /// <param name="systemInfoRepository"><see cref="ISystemInfoRepository"/></param>
        public AppVersionService(ISystemInfoRepository systemInfoRepository)
        {
            SystemInfoRepository = systemInfoRepository;
        }

        /// <inheritdoc cref="IAppVersionService.GetAppVersionText"/>
        public String GetAppVersionText()
        {
            String appVersion = SystemInfoRepository.GetAppVersion();
            String buildNumber = SystemInfoRepository.GetBuildNumber();
            // Builds "v" + version + " (" + build + ")", e.g. version 2.3.1 and build 418 give
            // "v2.3.1 (418)".
            return "v" + appVersion + " (" + buildNumber + ")";
        }

        /// <inheritdoc cref="IAppVersionService.GetAppVersionTextForAnalytics"/>
        public string GetAppVersionTextForAnalytics()
        {
            // "v." in place of the display text's "v", so the same values give "v.2.3.1 (418)".
            return "v." + SystemInfoRepository.GetAppVersion() + " (" + SystemInfoRepository.GetBuildNumber() + ")";
        }

        /// <summary>
        /// Gets the system info repository.
        /// </summary>
        /// <value>The system info repository.</value>
        private ISystemInfoRepository SystemInfoRepository { get; }

    }
}
