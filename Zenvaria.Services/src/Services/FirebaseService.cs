/*
 * Copies the fetched minimum builds into the shared config service, picks the minimum for this OS
 * and compares whole build numbers. Navigation goes through the logger's fire-and-forget wrapper,
 * so a failure is logged instead of thrown.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// After a remote config fetch: takes the minimum supported builds into the config and, when
    /// this build is older than its OS's minimum, makes UpdateApp the new root.
    /// </summary>
    public class FirebaseService : IFirebaseService
    {
        public FirebaseService(IFirebaseRepository firebaseRepository, IConfigService configService, ISystemInfoRepository systemInfoRepository,
            IPrismNavigationRepository prismNavigationRepository, ILoggerService loggerService)
        {
            FirebaseRepository = firebaseRepository;
            ConfigService = configService;
            SystemInfoRepository = systemInfoRepository;
            PrismNavigationRepository = prismNavigationRepository;
            LoggerService = loggerService;
        }

        public void OnConfigFetchCallback()
        {
            // When a remote value is missing (null), the config keeps its current value.
            ConfigService.SupportAndroidMinimumBuildNumber = FirebaseRepository.GetStringValue(nameof(IConfigService.SupportAndroidMinimumBuildNumber)) ?? ConfigService.SupportAndroidMinimumBuildNumber;
            ConfigService.SupportiOsMinimumBuildNumber = FirebaseRepository.GetStringValue(nameof(IConfigService.SupportiOsMinimumBuildNumber)) ?? ConfigService.SupportiOsMinimumBuildNumber;

            var osType = SystemInfoRepository.GetOsType();
            // Any OS other than Android uses the iOS minimum.
            var minimum = osType == OsTypeEnum.Android ? ConfigService.SupportAndroidMinimumBuildNumber : ConfigService.SupportiOsMinimumBuildNumber;
            // Both values must parse as long, so an empty or non-numeric minimum skips the check.
            // With a minimum of "120", build "118" navigates and build "120" does not.
            if (long.TryParse(minimum, out var minimumBuild) && long.TryParse(SystemInfoRepository.GetBuildNumber(), out var build) && build < minimumBuild)
            {
                // The OS type travels as the navigation parameter. HandleExceptions is not
                // awaited, so this method returns before navigation finishes.
                LoggerService.HandleExceptions(() => PrismNavigationRepository.NavigateToNewRoot("/UpdateApp", osType));
            }
        }

        private IFirebaseRepository FirebaseRepository { get; }
        private IConfigService ConfigService { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private IPrismNavigationRepository PrismNavigationRepository { get; }
        private ILoggerService LoggerService { get; }
    }
}
