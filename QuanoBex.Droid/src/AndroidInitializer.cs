/*
 * Supplies the Android side of dependency injection. An instance is passed to the App constructor,
 * and Prism calls RegisterTypes so that later Resolve calls on the app container return the
 * platform classes mapped here.
 */
using GalriTo.DataStructures.Interfaces;
using QuanoBex.Droid.PlatformRepositories;
using QuanoBex.Droid.PlatformRepositories.Keyboard;
using QuanoBex.Droid.PlatformRepositories.SystemInfo;
using QuanoBex.Droid.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.Keyboard;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Prism;
using Prism.Ioc;
using SharedLibrary.Droid.PlatformRepositories;

namespace QuanoBex.Droid
{
    /// <summary>
    /// Registers the Android implementations of the shared interfaces for Prism to resolve.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        /// <summary>
        /// Only maps interfaces to types and builds nothing. A constructor failure in any of these
        /// classes shows up when that interface is first resolved, not during registration.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register gives a new instance per resolve; only the Csl repository below is a
            // singleton, so its state is shared by every consumer, including MainActivity's
            // lifecycle logging.
            containerRegistry.Register<IUserPermissionRepository, UserPermissionRepository_Droid>();
            containerRegistry.Register<IKeyboardRepository, KeyboardRepository_Droid>();
            containerRegistry.Register<ISystemInfoRepository, SystemInfoRepository_Droid>();
            containerRegistry.Register<IConsoleRepository, ConsoleRepository_Droid>();
            containerRegistry.Register<IFirebaseRepository, FirebaseRepository_Droid>();
            containerRegistry.Register<ICrashlyticsRepository, CrashlyticsRepository_Droid>();
            // As a transient mapping, the instance MainActivity resolves in OnCreate is its own,
            // separate from the one any other consumer receives.
            containerRegistry.Register<IPushNotificationRepository, PushNotificationRepository_Droid>();
            containerRegistry.Register<ISystemActionRepository, SystemActionRepository_Droid>();
            // MainActivity resolves this once and keeps it for its start, stop and low-memory
            // logging.
            containerRegistry.RegisterSingleton<ICslRepository, CslRepository_Droid>();
            containerRegistry.Register<IBuildInfoRepository, BuildInfoRepository_Droid>();
            containerRegistry.Register<ISettingRepository, SettingRepository_Droid>();
            containerRegistry.Register<IUserDialogRepository, UserDialogRepository_Droid>();
            containerRegistry.Register<IXamarinEssentialsRepository, XamarinEssentialsRepository_Droid>();
            containerRegistry.Register<ICrossDeviceInfoRepository, CrossDeviceInfoRepository_Droid>();
            containerRegistry.Register<IAnalyticRepository, AnalyticRepository_Droid>();
            // Each line is an independent mapping, so their order here does not affect which
            // implementation a resolve returns.
            containerRegistry.Register<IStoreReviewRepository, StoreReviewRepository_Droid>();
        }
    }
}
