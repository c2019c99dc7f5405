/*
 * Bootstraps the Prism application: it takes a shared dependency container, registers the app's
 * services and page/view-model pairs, and then chooses and opens the first page on startup.
 * OnInitialized resolves the services it needs into properties. It initializes the shared library,
 * runs the migration check and schedules crash logging and a record upload. OnResume and OnSleep
 * use the same resolved services to log foreground and background transitions, restore the BLE
 * connection and clear the activation code. RegisterTypes must fill the container before
 * OnInitialized resolves anything.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Interfaces;
using QuanoBex.PlatformRepositories;
using QuanoBex.Views;
using Zenvaria.ServiceLocator;
using Zenvaria.ViewModels.ViewModels;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Forms;

namespace QuanoBex
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Returns the static shared container extension instead of building a new container, so
        /// this app's registrations live in the container exposed as
        /// PrismContainerExtension.Current.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() => PrismContainerExtension.Current;

        /// <summary>
        /// These service properties stay null until OnInitialized resolves them; OnResume and the
        /// crash/upload timer callbacks read them afterwards, and OnSleep reads CslRepository and
        /// SharedLibraryService.
        /// </summary>
        ICslRepository CslRepository { get; set; }

        ISharedLibraryService SharedLibraryService { get; set; }

        IAppModel AppModel { get; set; }

        IZenvariaBleStatusService ZenvariaBleStatusService { get; set; }

        ILoggerService LoggerService { get; set; }

        /// <summary>
        /// The base constructor runs before this body, and Prism's base setup builds the container,
        /// calls RegisterTypes and then OnInitialized. InitializeAppModel therefore runs only after
        /// startup navigation has been started.
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
            this.Container.Resolve<IAppModel>().InitializeAppModel();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Shared services are registered first; the app-specific registrations below are added
            // to the same registry afterwards.
            ServicesInitializer.InitializeServices(containerRegistry, Container);

            // Registered as a singleton because OnInitialized assigns NavigationService to the
            // resolved instance. Every later resolution must return that same object, or it would
            // not have the navigation service set.
            containerRegistry.RegisterSingleton<IPrismNavigationRepository, PrismNavigationRepository>();
            // A plain registration, so each resolution creates a new instance.
            containerRegistry.Register<IMd5HashRepository, Md5HashRepository>();

            // NavigationPage is registered so that URIs beginning with "/NavigationPage/" can be
            // resolved during navigation.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Each call pairs a page with its view model; the page's type name becomes the key
            // used in navigation URIs such as "Dashboard" or "StartHere".
            containerRegistry.RegisterForNavigation<StartHere, StartHereViewModel>();
            containerRegistry.RegisterForNavigation<Login, LoginViewModel>();
            containerRegistry.RegisterForNavigation<Dashboard, DashboardViewModel>();
            containerRegistry.RegisterForNavigation<DashboardOptions, DashboardOptionsViewModel>();
            containerRegistry.RegisterForNavigation<DebugMenu, DebugMenuViewModel>();
            containerRegistry.RegisterForNavigation<DebugData, DebugDataViewModel>();
            containerRegistry.RegisterForNavigation<UserGuide, UserGuideViewModel>();
            containerRegistry.RegisterForNavigation<OpenWebPage, OpenWebPageViewModel>();
            containerRegistry.RegisterForNavigation<ZenvariaMarket, ZenvariaMarketViewModel>();
            containerRegistry.RegisterForNavigation<NewCustomerOptions, NewCustomerOptionsViewModel>();
            containerRegistry.RegisterForNavigation<CreditCardInfo, CreditCardInfoViewModel>();
            containerRegistry.RegisterForNavigation<ChooseProductFeatures, ChooseProductFeaturesViewModel>();
            containerRegistry.RegisterForNavigation<TermsAndConditions, TermsAndConditionsViewModel>();
            containerRegistry.RegisterForNavigation<TermsAndConditionsLte, TermsAndConditionsLteViewModel>();
            containerRegistry.RegisterForNavigation<CreateZenvariaAccount, CreateZenvariaAccountViewModel>();
            containerRegistry.RegisterForNavigation<CreateZenvariaAccountStep2, CreateZenvariaAccountStep2ViewModel>();
            containerRegistry.RegisterForNavigation<ServiceAddress, ServiceAddressViewModel>();
            containerRegistry.RegisterForNavigation<PremierTrialDisclaimer, PremierTrialDisclaimerViewModel>();
            containerRegistry.RegisterForNavigation<ChooseZenvariaPhoneNumber, ChooseZenvariaPhoneNumberViewModel>();
            containerRegistry.RegisterForNavigation<ChooseZenvariaPhoneNumberList, ChooseZenvariaPhoneNumberListViewModel>();
            containerRegistry.RegisterForNavigation<ChooseZenvariaPhoneNumberConfirmation, ChooseZenvariaPhoneNumberConfirmationViewModel>();
            containerRegistry.RegisterForNavigation<ChooseTeloType, ChooseTeloTypeViewModel>();
            containerRegistry.RegisterForNavigation<GetNearbyTeloAir2, GetNearbyTeloAir2ViewModel>();
            containerRegistry.RegisterForNavigation<ScanQrCode, ScanQrCodeViewModel>();
            containerRegistry.RegisterForNavigation<ScanQrCodeHelp, ScanQrCodeHelpViewModel>();
            containerRegistry.RegisterForNavigation<QrCodeNotWorking, QrCodeNotWorkingViewModel>();
            containerRegistry.RegisterForNavigation<GenieQrCodeNotWorking, GenieQrCodeNotWorkingViewModel>();
            containerRegistry.RegisterForNavigation<TeloConnectionType, TeloConnectionTypeViewModel>();
            containerRegistry.RegisterForNavigation<ConnectToTeloWifi, ConnectToTeloWifiViewModel>();
            containerRegistry.RegisterForNavigation<ConnectToTeloWired, ConnectToTeloWiredViewModel>();
            containerRegistry.RegisterForNavigation<ConnectToTeloLte, ConnectToTeloLteViewModel>();
            // This page is registered without a view model type, so it gets no explicit view-model
            // pairing here.
            containerRegistry.RegisterForNavigation<ConnectingToTeloFailed>();
            containerRegistry.RegisterForNavigation<ConnectingToTeloWifiFailed, ConnectingToTeloWifiFailedViewModel>();
            containerRegistry.RegisterForNavigation<ConnectionToTeloCrashed, ConnectionToTeloCrashedViewModel>();
            containerRegistry.RegisterForNavigation<ChooseWifiFromTelo, ChooseWifiFromTeloViewModel>();
            containerRegistry.RegisterForNavigation<EnterTeloWifiPassword, EnterTeloWifiPasswordViewModel>();
            containerRegistry.RegisterForNavigation<TeloStatus, TeloStatusViewModel>();
            containerRegistry.RegisterForNavigation<LteStatus, LteStatusViewModel>();
            containerRegistry.RegisterForNavigation<LteStatusHelp, LteStatusHelpViewModel>();
            containerRegistry.RegisterForNavigation<LteHistoricalData, LteHistoricalDataViewModel>();
            containerRegistry.RegisterForNavigation<LteBillingPlans, LteBillingPlansViewModel>();
            containerRegistry.RegisterForNavigation<LteBillingPlanDetails, LteBillingPlanDetailsViewModel>();
            containerRegistry.RegisterForNavigation<ScanLteQrCode, ScanLteQrCodeViewModel>();
            containerRegistry.RegisterForNavigation<ScanLteQrCodeHelp, ScanLteQrCodeHelpViewModel>();
            containerRegistry.RegisterForNavigation<LteQrCodeNotWorking, LteQrCodeNotWorkingViewModel>();
            containerRegistry.RegisterForNavigation<ConfiguringPhoneGenie, ConfiguringPhoneGenieViewModel>();
            containerRegistry.RegisterForNavigation<ConfiguringTelo, ConfiguringTeloViewModel>();
            containerRegistry.RegisterForNavigation<WaitWhileConfiguringPhoneGenie, WaitWhileConfiguringPhoneGenieViewModel>();
            containerRegistry.RegisterForNavigation<WaitWhileConfiguringTelo, WaitWhileConfiguringTeloViewModel>();
            containerRegistry.RegisterForNavigation<UpdateApp, UpdateAppViewModel>();
            containerRegistry.RegisterForNavigation<PermissionForPushNotifications, PermissionForPushNotificationsViewModel>();
            containerRegistry.RegisterForNavigation<PermissionForCamera, PermissionForCameraViewModel>();
            containerRegistry.RegisterForNavigation<PermissionForBluetooth, PermissionForBluetoothViewModel>();
            containerRegistry.RegisterForNavigation<GuideToStatusLights, GuideToStatusLightsViewModel>();
            containerRegistry.RegisterForNavigation<PlayVoiceMessage, PlayVoiceMessageViewModel>();
            containerRegistry.RegisterForNavigation<ConfirmVoiceMessage, ConfirmVoiceMessageViewModel>();
            // Popup pages are registered the same way as full pages, as ordinary navigation
            // targets.
            containerRegistry.RegisterForNavigation<ZenvariaPhoneNumberInfoPopup, ZenvariaPhoneNumberInfoPopupViewModel>();
            containerRegistry.RegisterForNavigation<ZenvariaRateUsPopup, ZenvariaRateUsPopupViewModel>();
            containerRegistry.RegisterForNavigation<ZenvariaRateUsPromptPopup, ZenvariaRateUsPromptPopupViewModel>();
        }

        protected override void OnInitialized()
        {
            // Loads the XAML-defined application resources before any page is created or navigated
            // to.
            InitializeComponent();
            AppModel = this.Container.Resolve<IAppModel>();
            ZenvariaBleStatusService = this.Container.Resolve<IZenvariaBleStatusService>();

            CslRepository = this.Container.Resolve<ICslRepository>();
            LoggerService = this.Container.Resolve<ILoggerService>();
            SharedLibraryService = this.Container.Resolve<ISharedLibraryService>();
            // Resolved only as a local, because it is used just once here during startup.
            var migrationService = this.Container.Resolve<IMigrationService>();
            var crossDeviceInfoRepository = this.Container.Resolve<ICrossDeviceInfoRepository>();
            var crashlyticsRepository = this.Container.Resolve<ICrashlyticsRepository>();
            // The instance resolved here is the singleton registered in RegisterTypes; the later
            // cast to PrismNavigationRepository depends on that concrete registration.
            var prismNavigationRepository = this.Container.Resolve<IPrismNavigationRepository>();

            // The migration check runs before the shared library is initialized and before any
            // navigation, routed through the logger's exception handler.
            LoggerService.HandleExceptions(() => migrationService.CheckIfMigrationNeeded());

            // Crash reports are tagged with the device's unique id.
            crashlyticsRepository.SetUserIdentifier(crossDeviceInfoRepository.GetUniqueDeviceId());
            // Initialized before the one-second timer fires, because the crash check, the upload
            // and LogAppStart all go through this service.
            SharedLibraryService.InitSharedLibrary();

            // Runs LogCrashAndScheduleUpload once, one second after startup. The callback returns
            // false, so the timer does not repeat.
            Device.StartTimer(TimeSpan.FromSeconds(1), LogCrashAndScheduleUpload);

            ((PrismNavigationRepository)prismNavigationRepository).NavigationService = NavigationService;

            // The leading "/" makes each URI absolute, so the main page is replaced by a new
            // NavigationPage whose first page is Dashboard or StartHere.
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
            // The base handler runs before the foreground event is logged and BLE is restored.
            base.OnResume();
            // The foreground event is logged before the BLE restore, so it is recorded even if the
            // restore does not complete.
            CslRepository.LogSystemAppFg();
            // Each return to the foreground logs the event and restores the BLE connection:
            // listening again, then the device's code.
            ZenvariaBleStatusService.RestoreBleConnection();
        }

        /// <summary>
        /// Matches the Func&lt;bool&gt; callback form that Device.StartTimer expects; the return
        /// value decides whether the timer fires again.
        /// </summary>
        bool LogCrashAndScheduleUpload()
        {
            // The crash check runs before the upload timer is scheduled, so any crash record it
            // writes is there for the upload four seconds later.
            SharedLibraryService.LogCrashIfNeeded();

            // Uploads once, four seconds after the crash check, so about five seconds after
            // startup.
            Device.StartTimer(TimeSpan.FromSeconds(4), () =>
            {
                // Runs on the nested timer; returning false stops that timer after this single
                // upload.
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
            // Records are uploaded on every move to the background, after the activation code has
            // been cleared.
            SharedLibraryService.UploadAllRecords();
            // The base handler is called last, after the logging and the upload have been started.
            base.OnSleep();
        }
    }
}
