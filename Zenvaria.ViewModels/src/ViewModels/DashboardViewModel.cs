/*
 * Drives the main dashboard: bound commands open setup, status, help, store and sharing pages,
 * mostly through relative navigation wrapped in LoggerService.HandleExceptions. It also runs an
 * installation countdown that ends 45 minutes after AppModel.TeloInstallationTimeStamp. Initialize
 * computes the end time, OnNavigatedTo schedules a one-time local notification, and
 * StartTimerIfNeeded starts a RunTimer loop that updates TimeValue. OnNavigatedFrom and OnSleep
 * cancel that loop, and OnResume restarts it. When the countdown ends, RunTimer clears
 * UserState.InstallationNotificationScheduled and opens PlayVoiceMessage, while country and
 * feature checks expose which LTE or TeloAir2 options apply.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.States;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading;
using Xamarin.Forms;
using IZenvariaBleStatusService = Zenvaria.Interfaces.BleServices.IZenvariaBleStatusService;

namespace Zenvaria.ViewModels.ViewModels
{
    public class DashboardViewModel : VerifyTeloIsConnectedViewModelBase
    {
        /// <summary>
        /// These fields are marked volatile because the timer callback reads them while lifecycle
        /// methods write them. _hideNotifications is set only when a countdown was running at timer
        /// start, and it is cleared when the page is left or the app sleeps.
        /// </summary>
        private volatile string _timerValue;
        /// <summary>
        /// Set in Initialize to the installation timestamp, converted to local time, plus 45
        /// minutes; TimerIsActive compares it with DateTime.Now.
        /// </summary>
        private DateTime _installationTimerEnd;
        private volatile bool _hideNotifications;
        /// <summary>
        /// Belongs to the most recent StartTimerIfNeeded call; cancelling it stops only the timer
        /// loop that captured its token.
        /// </summary>
        private CancellationTokenSource _timerCancelSource;

        #region Constructor

        public DashboardViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            IConfigService configService,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            IUserPermissionService userPermissionService,
            IXamarinEssentialsRepository xamarinEssentialsRepository,
            IUserPermissionRepository userPermissionRepository,
            IPushNotificationRepository pushNotificationRepository,
            IProductFeatureService productFeatureService)
            : base(deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  userDialogRepository,
                  zenvariaBleStatusService,
                  sharedLibraryService,
                  loggerService)
        {
            ConfigService = configService;
            UserPermissionService = userPermissionService;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
            UserPermissionRepository = userPermissionRepository;
            PushNotificationRepository = pushNotificationRepository;
            ProductFeatureService = productFeatureService;
        }

        #endregion

        #region Properties

        private DelegateCommand _shareSpnCommand;

        private DelegateCommand _lteAdapterStatusCommand;

        private DelegateCommand _lteAdapterActivateCommand;

        private DelegateCommand _guideToStatusLightsCommand;

        private DelegateCommand _teloStatusCommand;

        private DelegateCommand _showTeloFaqCommand;

        private DelegateCommand _optionsCommand;

        private DelegateCommand _browseZenvariaStoreCommand;

        private DelegateCommand _openHelpCommand;

        private IConfigService ConfigService { get; }
        private IUserPermissionService UserPermissionService { get; }
        private IXamarinEssentialsRepository XamarinEssentialsRepository { get; }

        private IUserPermissionRepository UserPermissionRepository { get; }

        private IPushNotificationRepository PushNotificationRepository { get; }

        private IProductFeatureService ProductFeatureService { get; }

        public DelegateCommand ShareSpnCommand => _shareSpnCommand ?? (_shareSpnCommand = new DelegateCommand(ShareSpn));

        public DelegateCommand LteAdapterStatusCommand =>
            _lteAdapterStatusCommand ?? (_lteAdapterStatusCommand = new DelegateCommand(LteAdapterStatus));

        public DelegateCommand LteAdapterActivateCommand =>
            _lteAdapterActivateCommand ?? (_lteAdapterActivateCommand = new DelegateCommand(LteAdapterActivate));

        public DelegateCommand GuideToStatusLightsCommand =>
            _guideToStatusLightsCommand ?? (_guideToStatusLightsCommand = new DelegateCommand(GuideToStatusLights));

        public DelegateCommand TeloStatusCommand =>
            _teloStatusCommand ?? (_teloStatusCommand = new DelegateCommand(TeloStatus));

        public DelegateCommand ShowTeloFaqCommand =>
            _showTeloFaqCommand ?? (_showTeloFaqCommand = new DelegateCommand(ShowTeloFaq));

        public DelegateCommand OptionsCommand => _optionsCommand ?? (_optionsCommand = new DelegateCommand(Options));

        public DelegateCommand BrowseZenvariaStoreCommand =>
            _browseZenvariaStoreCommand ?? (_browseZenvariaStoreCommand = new DelegateCommand(BrowseZenvariaStore));

        public DelegateCommand OpenHelpCommand => _openHelpCommand ?? (_openHelpCommand = new DelegateCommand(OpenHelp));

        #region LTE Properties

        /// <summary>
        /// Always false in Canada. Elsewhere it is true when the default dashboard is shown or the
        /// activation lacks the TeloAir2 feature. Outside Canada, this flag and
        /// IsConfigureTeloAir2Available are never both false, and without the default dashboard
        /// exactly one of them is true. Example: a non-Canadian device with TeloAir2 and no default
        /// dashboard gets false here and true there.
        /// </summary>
        public bool IsLteServiceAvailable => AppModel.DeviceCountry() != SupportedCountry.SupportedCountry_Canada &&
                                             (ProductFeatureService.ShowDefaultDashboard() || !AppModel.ActivationInfo.HasTeloAir2Feature());

        public bool IsCanadianCustomer => AppModel.DeviceCountry() == SupportedCountry.SupportedCountry_Canada;

        public bool IsConfigureTeloAir2Available => ProductFeatureService.ShowDefaultDashboard() ||
                                                    AppModel.ActivationInfo.HasTeloAir2Feature();

        /// <summary>
        /// The number is formatted by FormatSeparatedNumber with the offsets 3 and 6 and a space
        /// separator; ShareSpn puts this value into the shared text.
        /// </summary>
        public string ZenvariaPhone => AppModel.ExistingAccountPhoneNumber.FormatSeparatedNumber(new[] { 3, 6 }, " ");

        #endregion LTE Properties

        /// <summary>
        /// Recomputed from DateTime.Now on every read, so nothing notifies automatically; the timer
        /// code raises its change on start, on each tick and when it stops.
        /// </summary>
        public bool TimerIsActive => _installationTimerEnd > DateTime.Now;

        public string TimeValue
        {
            get => _timerValue;
            set
            {
                if (_timerValue == value) return;
                _timerValue = value;
                RaisePropertyChanged(nameof(TimeValue));
            }
        }

        #endregion

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.Dashboard;
            // The notification is scheduled only during an active countdown, only with push
            // permission, and only while UserState.InstallationNotificationScheduled is false, so
            // it is set up once until RunTimer clears that flag at expiry. It fires two seconds
            // after the countdown ends.
            if (TimerIsActive && !AppModel.UserState.InstallationNotificationScheduled && UserPermissionRepository.PushNotifPermissionsGranted())
            {
                PushNotificationRepository.SendLocalNotification(
                    "Setup completed!",
                    "Please, check your device.",
                    "TeloInstallationComplete",
                    _installationTimerEnd.AddSeconds(2),
                    0);
                AppModel.UserState.InstallationNotificationScheduled = true;
            }

            // The timer starts even when the countdown is already over, so a single RunTimer call
            // can still handle an expiry that happened while the page was away.
            StartTimerIfNeeded();
            UpdateTeloAir2FeatureStatus();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Clearing the flag means a countdown that ends while the page is not shown leaves the
            // scheduled local notification in place.
            _hideNotifications = false;
            // Stops the running timer loop; StartTimerIfNeeded sets _timerCancelSource first, and
            // OnNavigatedTo always runs it.
            _timerCancelSource.Cancel();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The VerifyTeloDeviceIdViewModelBase preference stored under DefaultOverrideName is
            // cleared on each Initialize.
            NavigationPreferencesViewModelBase.ClearNavigationPref<VerifyTeloDeviceIdViewModelBase>(
                DefaultOverrideName);
            // Example: a timestamp of 10:00 local time gives an end of 10:45, and the countdown
            // runs until then.
            _installationTimerEnd = AppModel.TeloInstallationTimeStamp.ToLocalTime().AddMinutes(45);

            // NotifPermRetrievedOnce is set before navigating, so the push permission page opens
            // at most once while the flag holds, even if permission is still denied later. The
            // absolute URI rebuilds the stack as Dashboard, DashboardOptions, then the permission
            // page.
            if (!AppModel.NotifPermRetrievedOnce &&
                !UserPermissionRepository.PushNotifPermissionsGranted())
            {
                AppModel.NotifPermRetrievedOnce = true;
                LoggerService.HandleExceptions(
                    async () =>
                    {
                        await NavigateToNewRootUri("/NavigationPage/Dashboard/DashboardOptions/PermissionForPushNotifications");
                    });
            }

            base.Initialize(parameters);
        }

        public override void OnResume()
        {
            base.OnResume();
            // A new timer loop is started on resume because OnSleep cancelled the previous one.
            StartTimerIfNeeded();
            UpdateTeloAir2FeatureStatus();
        }

        public override void OnSleep()
        {
            base.OnSleep();
            _hideNotifications = false;
            _timerCancelSource.Cancel();
        }

        private void UpdateTeloAir2FeatureStatus()
        {
        }

        private void ShareSpn()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    await XamarinEssentialsRepository.ShareText("My new phone number: " + ZenvariaPhone);
                });
        }

        private void LteAdapterActivate()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // Both preferences are recorded before any navigation. The camera checks then
                    // pick the same three pages as the credit card flow, but through relative
                    // URIs, so the dashboard stays on the stack.
                    NavigationPreferencesViewModelBase.SetNavigationPref<TermsAndConditionsLteViewModel>(
                        AppPages.TermsAndConditionsLte,
                        DefaultOverrideName);
                    NavigationPreferencesViewModelBase.SetNavigationPref<ConfiguringPhoneGenieViewModel>(
                        AppPages.ConfiguringPhoneGenie,
                        DefaultOverrideName);

                    if (AppModel.HasNoCamera)
                    {
                        await NavigateToUri("LteQrCodeNotWorking");
                    }
                    else if (await UserPermissionRepository.NeedsCameraPermissionAsync())
                    {
                        await NavigateToUri("PermissionForCamera");
                    }
                    else
                    {
                        await NavigateToUri("ScanLteQrCode");
                    }
                });
        }

        private void LteAdapterStatus()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("LteStatus");
                });
        }

        private void GuideToStatusLights()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("GuideToStatusLights");
                });
        }

        private void TeloStatus()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // Without location permission the command stops here, and the ConfiguringTelo
                    // preference is not set.
                    if (!await UserPermissionService.GetLocationPermissionAsync())
                        return;

                    NavigationPreferencesViewModelBase.SetNavigationPref<ConfiguringTeloViewModel>(
                        AppPages.ConfiguringTelo,
                        DefaultOverrideName);

                    if (UserPermissionRepository.BluetoothPermissionGranted())
                    {
                        // The using block disposes the progress dialog once StartListening
                        // completes, closing it before the device search starts.
                        using (UserDialogRepository.Progress("Loading..."))
                        {
                            await ZenvariaBleStatusService.StartListening();
                        }

                        // FindBleDevice is not awaited, so the Bluetooth check below runs right
                        // after the search is started.
                        ZenvariaBleStatusService.FindBleDevice();

                        // With Bluetooth on, VerifyTeloIsConnectedBeforeNavigating from the base
                        // class decides whether to open TeloStatus. With Bluetooth off, the dialog
                        // offers OK and Settings: a false answer opens the Bluetooth settings, and
                        // a true one leaves the user on the dashboard.
                        if (await ZenvariaBleStatusService.IsBluetoothEnabled())
                        {
                            await VerifyTeloIsConnectedBeforeNavigating("TeloStatus");
                        }
                        else if (!await UserDialogRepository.ConfirmAsync(
                                     string.Empty,
                                     "Turn On Bluetooth to Allow \"Zenvaria Setup\" to Connect to Accessories",
                                     "OK",
                                     "Settings"))
                        {
                            UserPermissionRepository.ShowBluetoothSettings();
                        }
                    }
                    else
                    {
                        // Missing Bluetooth permission leads to its own permission page instead.
                        await NavigateToUri("PermissionForBluetooth");
                    }
                });
        }

        private void ShowTeloFaq()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // PhoneGenie accounts get PhoneGenieGuideUri instead of UserGuideUri; the
                    // chosen URI is passed to OpenWebPage as the navigation parameter.
                    string uri = ConfigService.UserGuideUri;
                    if (AppModel.ActivationInfo.HasPhoneGenieFeature())
                    {
                        uri = ConfigService.PhoneGenieGuideUri;
                    }

                    await NavigateToUri(
                        "OpenWebPage",
                        uri);
                });
        }

        private void Options()
        {
            // The tap is logged before navigation starts.
            LogControlTapping("Options icon");
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("DashboardOptions");
                });
        }

        private void BrowseZenvariaStore()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("ZenvariaMarket");
                });
        }

        private void OpenHelp()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("UserGuide");
                });
        }

        private void StartTimerIfNeeded()
        {
            // Each call gets a new source, so each loop has its own token. The closure keeps that
            // token, and the source is stored in _timerCancelSource after the timer starts, so
            // later cancellation reaches this loop.
            var cancelSource = new CancellationTokenSource();
            if (TimerIsActive)
            {
                // Only a countdown that is running now allows notifications to be cancelled when
                // it ends on this page.
                _hideNotifications = true;
            }

            // Device.StartTimer keeps calling RunTimer with a zero interval for as long as it
            // returns true. If the countdown is already over, the first call runs the expiry steps
            // and returns false.
            Device.StartTimer(
                TimeSpan.Zero,
                () => RunTimer(cancelSource.Token));
            RaisePropertyChanged(nameof(TimerIsActive));
            _timerCancelSource = cancelSource;
        }

        private bool RunTimer(CancellationToken token)
        {
            if (TimerIsActive && !token.IsCancellationRequested)
            {
                // Example: 12 minutes 5 seconds left shows "12:05". The format has no hours field,
                // which fits a 45-minute countdown as long as the timestamp is not in the future.
                TimeValue = _installationTimerEnd.Subtract(DateTime.Now).ToString("mm\\:ss");
                RaisePropertyChanged(nameof(TimerIsActive));
                return true;
            }

            // Local notifications are cancelled only when this page watched the countdown reach
            // zero. After a sleep or navigating away, the flag is false and they stay scheduled.
            if (!TimerIsActive &&
                _hideNotifications &&
                AppModel.UserState.InstallationNotificationScheduled)
            {
                PushNotificationRepository.CancelAllLocalNotifications();
            }

            // The scheduled flag is cleared before navigating, so PlayVoiceMessage opens once per
            // scheduled notification, and later calls after expiry skip this block.
            if (!TimerIsActive &&
                AppModel.UserState.InstallationNotificationScheduled)
            {
                AppModel.UserState.InstallationNotificationScheduled = false;
                LoggerService.HandleExceptions(
                    async () =>
                    {
                        await NavigateToUri("PlayVoiceMessage");
                    });
            }

            RaisePropertyChanged(nameof(TimerIsActive));
            // Returning false stops the Device.StartTimer loop. A cancelled token also ends up
            // here, but the expiry blocks above run only when the countdown is over.
            return false;
        }

        #endregion
    }
}
