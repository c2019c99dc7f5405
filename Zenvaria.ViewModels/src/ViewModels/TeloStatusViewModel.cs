/*
 * Keeps a status page in step with a BLE status service. The constructor subscribes to the
 * service's PropertyChanged and Destroy unsubscribes. Each change is re-raised as notifications
 * for this class's derived properties. Those properties turn the service's status strings into
 * flags by comparing them with constants from the config service. A progress popup is shown on the
 * main thread while the service reports loading, and is disposed when loading ends or the app
 * sleeps. A cancellation token source shared by those paths stops a queued popup from being
 * created after a sleep.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    public class TeloStatusViewModel : VerifyTeloIsConnectedViewModelBase
    {
        private IDisposable _loadingStatusPopup;
        private DelegateCommand _changeWifiNetworkCommand;
        private DelegateCommand _showTeloFaqCommand;

        /// <summary>
        /// Replaced with a new source each time a popup is requested, and cancelled in OnSleep; the
        /// queued main-thread action checks it before creating the popup.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public TeloStatusViewModel(IDeviceService deviceService,
                                   IUserDialogRepository userDialogRepository,
                                   INavigationService navigationService,
                                   IPageDialogService pageDialogService,
                                   IAppModel appModel,
                                   IZenvariaBleStatusService zenvariaBleStatusService,
                                   IZenvariaBleConfigService zenvariaBleConfigService,
                                   ISharedLibraryService sharedLibraryService,
                                   ILoggerService loggerService,
                                   IConfigService configService,
                                   IUserPermissionRepository userPermissionRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, userDialogRepository, zenvariaBleStatusService, sharedLibraryService, loggerService)
        {
            // The service's event holds a reference to this view model until Destroy removes the
            // handler, so Destroy must run for the page to be released.
            ZenvariaBleStatusService.PropertyChanged += OnBleServicePropertyChanged;

            ZenvariaBleConfigService = zenvariaBleConfigService;
            ConfigService = configService;
            UserPermissionRepository = userPermissionRepository;
        }

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand ChangeWifiNetworkCommand => _changeWifiNetworkCommand ?? (_changeWifiNetworkCommand = new DelegateCommand(ChangeWifiNetwork));
        public DelegateCommand ShowTeloFaqCommand => _showTeloFaqCommand ?? (_showTeloFaqCommand = new DelegateCommand(ShowTeloFaq));

        public override void Destroy()
        {
            ZenvariaBleStatusService.PropertyChanged -= OnBleServicePropertyChanged;

            base.Destroy();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.TeloStatus;

            base.OnNavigatedTo(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Runs before base initialization so the popup appears even when the service is
            // already loading and raises no further change.
            DisplayLoadingPopupIfNeeded();

            await base.InitializeAsync(parameters);
        }

        public override void OnSleep()
        {
            base.OnSleep();

            // The cancel and dispose happen only once per source; a second sleep without a new
            // popup request does nothing.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();

                DisposeLoadingStatusPopup();
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The source was cancelled on sleep, so the next call clears the stale popup field and
            // can start a fresh popup if loading is still in progress.
            DisplayLoadingPopupIfNeeded();
        }

        public bool ConnectedToTelo => ZenvariaBleStatusService.ConnectedToTelo;

        public bool ZenvariaServiceLive => ZenvariaBleStatusService.InService == ZenvariaBleConfigService.ZenvariaServiceLiveConstant;
        public bool ZenvariaServiceOffline => ZenvariaBleStatusService.InService == ZenvariaBleConfigService.ZenvariaServiceOfflineConstant;
        /// <summary>
        /// Both null and empty count as unknown, so this is true before any service state has been
        /// read.
        /// </summary>
        public bool ZenvariaServiceUnknown => string.IsNullOrEmpty(ZenvariaBleStatusService.InService);

        public bool InLoadingStatus => ZenvariaBleStatusService.InLoadingStatus;

        /// <summary>
        /// A null ServiceType also counts as not connected, so this flag is true until the service
        /// reports a type.
        /// </summary>
        public bool NotConnectedToInternet => ZenvariaBleStatusService.ServiceType == ZenvariaBleConfigService.WiFiStatusNotConnectedConstant || ZenvariaBleStatusService.ServiceType == null;
        public bool DialoutConnectedToWiFi => ZenvariaBleStatusService.ServiceType == ZenvariaBleConfigService.WiFiStatusDialoutConstant;
        public bool WiredConnectedToInternet => ZenvariaBleStatusService.ServiceType == ZenvariaBleConfigService.WiFiStatusWiredConstant;

        public string ConnectedWifiName => ZenvariaBleStatusService.ConnectedWifiName;
        public bool IsVisibleWifiName => !string.IsNullOrEmpty(ConnectedWifiName);

        public string InUseText => "Connected";
        public string NotUsingText => "Disconnected";

        private void OnBleServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ZenvariaBleStatusService.ConnectedToTelo))
            {
                RaisePropertyChanged(nameof(ConnectedToTelo));
            }

            // A Wi-Fi name change also re-raises the three connection flags, although they read
            // only ServiceType.
            if (e.PropertyName == nameof(ZenvariaBleStatusService.ServiceType) || e.PropertyName == nameof(ZenvariaBleStatusService.ConnectedWifiName))
            {
                RaisePropertyChanged(nameof(NotConnectedToInternet));
                RaisePropertyChanged(nameof(DialoutConnectedToWiFi));
                RaisePropertyChanged(nameof(WiredConnectedToInternet));
            }

            if (e.PropertyName == nameof(ZenvariaBleStatusService.ConnectedWifiName))
            {
                RaisePropertyChanged(nameof(ConnectedWifiName));
                RaisePropertyChanged(nameof(IsVisibleWifiName));
            }

            if (e.PropertyName == nameof(ZenvariaBleStatusService.InService))
            {
                RaisePropertyChanged(nameof(ZenvariaServiceLive));
                RaisePropertyChanged(nameof(ZenvariaServiceOffline));
                RaisePropertyChanged(nameof(ZenvariaServiceUnknown));
            }

            // Runs after every service change, whatever its name, which is how a change in
            // InLoadingStatus shows or removes the popup; InLoadingStatus itself is never
            // re-raised.
            DisplayLoadingPopupIfNeeded();
        }

        private void DisplayLoadingPopupIfNeeded()
        {
            // A cancelled source means the earlier popup was disposed or never made, so the
            // reference is dropped to let a new source and popup be created.
            if (_cancellationTokenSource.IsCancellationRequested)
            {
                _loadingStatusPopup = null;
            }

            if (InLoadingStatus)
            {
                if (_loadingStatusPopup == null)
                {
                    // Calls made before the queued action runs still see a null field, so each one
                    // replaces the source and queues another action; the check inside the action
                    // keeps it to one popup.
                    _cancellationTokenSource = new CancellationTokenSource();

                    // The popup is created on the main thread, and the field is set only when this
                    // queued action runs. By then loading may have ended, an earlier queued action
                    // may have made the popup, or a sleep may have cancelled the source: then it
                    // makes none.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (InLoadingStatus && _loadingStatusPopup == null && !_cancellationTokenSource.IsCancellationRequested)
                            _loadingStatusPopup = UserDialogRepository.Progress(_cancellationTokenSource,
                                                                            "Retrieving status...");
                    });
                }
            }
            else
            {
                // Safe to call when no popup exists, because the dispose helper uses a
                // null-conditional call.
                DisposeLoadingStatusPopup();
            }
        }

        private void DisposeLoadingStatusPopup()
        {
            _loadingStatusPopup?.Dispose();
            _loadingStatusPopup = null;
        }

        private void ShowTeloFaq()
        {
            // The async navigation runs inside the logger's exception handler, so a failure is
            // passed to it instead of escaping the command.
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("OpenWebPage", ConfigService.UserGuideUri);
            });
        }

        private void ChangeWifiNetwork()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // The base class checks the BLE connection before it navigates to the Wi-Fi
                // selection page.
                await VerifyTeloIsConnectedBeforeNavigating("ChooseWifiFromTelo");
            });
        }

        private IZenvariaBleConfigService ZenvariaBleConfigService { get; }
        private IConfigService ConfigService { get; }
        private IUserPermissionRepository UserPermissionRepository { get; }
    }
}
