using System;
using System.Threading.Tasks;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Interfaces;
using QuanoBex.PlatformRepositories;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Forms;

namespace QuanoBex
{
    public partial class App : PrismApplication
    {
        protected override IContainerExtension CreateContainerExtension() => PrismContainerExtension.Current;

        ICslRepository CslRepository { get; set; }

        ISharedLibraryService SharedLibraryService { get; set; }

        IAppModel AppModel { get; set; }

        IZenvariaBleStatusService ZenvariaBleStatusService { get; set; }

        ILoggerService LoggerService { get; set; }

        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
            this.Container.Resolve<IAppModel>().InitializeAppModel();
        }

        protected override void OnInitialized()
        {
            InitializeComponent();
            AppModel = this.Container.Resolve<IAppModel>();
            ZenvariaBleStatusService = this.Container.Resolve<IZenvariaBleStatusService>();

            CslRepository = this.Container.Resolve<ICslRepository>();
            LoggerService = this.Container.Resolve<ILoggerService>();
            SharedLibraryService = this.Container.Resolve<ISharedLibraryService>();
            var migrationService = this.Container.Resolve<IMigrationService>();
            var crossDeviceInfoRepository = this.Container.Resolve<ICrossDeviceInfoRepository>();
            var crashlyticsRepository = this.Container.Resolve<ICrashlyticsRepository>();
            var prismNavigationRepository = this.Container.Resolve<IPrismNavigationRepository>();

            LoggerService.HandleExceptions(() => migrationService.CheckIfMigrationNeeded());

            // Crash reports are tagged with the device's unique id.
            crashlyticsRepository.SetUserIdentifier(crossDeviceInfoRepository.GetUniqueDeviceId());
            SharedLibraryService.InitSharedLibrary();

            // Runs LogCrashAndScheduleUpload once, one second after startup. The callback returns
            // false, so the timer does not repeat.
            Device.StartTimer(TimeSpan.FromSeconds(1), LogCrashAndScheduleUpload);

            ((PrismNavigationRepository)prismNavigationRepository).NavigationService = NavigationService;

            LoggerService.HandleExceptions(async () =>
            {
                // Stored credentials open the dashboard, otherwise the start screen. LogAppStart
                // runs only after that navigation has been awaited.
                if (AppModel.HasExistingCredentials)
                    await this.NavigationService.NavigateAsync("/NavigationPage/Dashboard");
                else
                    await this.NavigationService.NavigateAsync("/NavigationPage/StartHere");

                SharedLibraryService.LogAppStart();
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            CslRepository.LogSystemAppFg();
            // Each return to the foreground logs the event and searches for the BLE device again.
            ZenvariaBleStatusService.FindBleDevice();
        }

        bool LogCrashAndScheduleUpload()
        {
            SharedLibraryService.LogCrashIfNeeded();

            // Uploads once, four seconds after the crash check, so about five seconds after
            // startup.
            Device.StartTimer(TimeSpan.FromSeconds(4), () =>
            {
                SharedLibraryService.UploadAllRecords();
                return false;
            });

            return false;
        }

        async Task NavigateToStartPageAsync()
        {
            if (AppModel.HasExistingCredentials)
                await this.NavigationService.NavigateAsync("/NavigationPage/Dashboard");
            else
                await this.NavigationService.NavigateAsync("/NavigationPage/StartHere");

            SharedLibraryService.LogAppStart();
        }

        protected override void OnSleep()
        {
            // The activation code is cleared every time the app goes to the background.
            Container.Resolve<IZenvariaBleStatusService>().SetActivationCode(null);
            // The background record is written before the upload, so it is among the records sent.
            CslRepository.LogSystemAppBg();
            SharedLibraryService.UploadAllRecords();
            base.OnSleep();
        }
    }
}
