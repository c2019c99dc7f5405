/*
 * Asks for Bluetooth permission before the device flow goes on, and offers a wired route instead.
 * A grant request is followed by CheckPermissions. On success it starts the BLE status service and
 * navigates; on a repeated refusal it offers the system settings; on a first refusal it only
 * remembers that it asked. OnSleep and OnResume share two flags, so returning to the app rechecks
 * the permission without another tap.
 */
using System;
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

namespace Zenvaria.ViewModels.ViewModels
{
    public class PermissionForBluetoothViewModel : VerifyTeloIsConnectedViewModelBase
    {
        public PermissionForBluetoothViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            IUserPermissionService userPermissionService,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            IUserPermissionRepository userPermissionRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, userDialogRepository, zenvariaBleStatusService, sharedLibraryService, loggerService)
        {
            UserPermissionService = userPermissionService;
            UserPermissionRepository = userPermissionRepository;
        }

        public DelegateCommand GrantAccessToBluetoothCommand =>
            _grantAccessToBluetoothCommand ?? (_grantAccessToBluetoothCommand = new DelegateCommand(GrantAccessToBluetooth));

        public DelegateCommand WantToUseEthernetCommand =>
            _wantToUseEthernetCommand ?? (_wantToUseEthernetCommand = new DelegateCommand(WantToUseEthernet));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.PermissionForBluetooth;
            base.OnNavigatedTo(parameters);
        }

        private IUserPermissionService UserPermissionService { get; }
        private IUserPermissionRepository UserPermissionRepository { get; }

        /// <summary>
        /// The request and the check run in one handler, so the result decides at once between
        /// navigating and prompting for settings.
        /// </summary>
        private void GrantAccessToBluetooth()
        {
            LoggerService.HandleExceptions(async () =>
                      {
                          await UserPermissionRepository.GrantBluetoothPermissions();
                          await CheckPermissions();
                      });
        }

        /// <summary>
        /// Has three outcomes. A granted permission moves on. A refusal after an earlier one asks
        /// to open settings. A first refusal only sets _requestedOnce. For example, tap and deny
        /// gives no dialog; tap and deny again shows the settings dialog.
        /// </summary>
        private async Task CheckPermissions()
        {
            if (UserPermissionRepository.BluetoothPermissionGranted())
            {
                // Listening is awaited before FindBleDevice, so the device search starts only once
                // the status service is listening.
                await ZenvariaBleStatusService.StartListening();
                ZenvariaBleStatusService.FindBleDevice();
                // A saved preference of ConnectToTeloWifi sends the user to the Wi-Fi page; any
                // other value, or none, goes to TeloStatus through
                // VerifyTeloIsConnectedBeforeNavigating.
                if (this.GetNavigationPref<PermissionForBluetoothViewModel>(DefaultOverrideName) == AppPages.ConnectToTeloWifi)
                { await NavigateToUri("ConnectToTeloWifi"); }
                else
                { await this.VerifyTeloIsConnectedBeforeNavigating("TeloStatus"); }

                // The preference is cleared only after navigating, so it steers this one exit and
                // no later visit.
                NavigationPreferencesViewModelBase.ClearNavigationPref<PermissionForBluetoothViewModel>(DefaultOverrideName);
            }
            else if (_requestedOnce)
            {
                // If the user declines the dialog, nothing more happens; the page waits for
                // another tap or a resume.
                if (await UserDialogRepository.ConfirmAsync("Would you like to open app settings?", "Give the app the permission to use Bluetooth"))
                { UserPermissionRepository.ShowBluetoothSettings(); }
            }
            else
            { _requestedOnce = true; }
        }

        private void WantToUseEthernet()
        {
            // Takes the wired setup path without asking for Bluetooth.
            LoggerService.HandleExceptions(async () => { await NavigateToUri("ConnectToTeloWired"); });
        }

        public override void OnSleep()
        {
            base.OnSleep();
            // A recheck is armed only after at least one request has been made; before that,
            // leaving and returning does nothing here.
            if (_requestedOnce)
            { _checkPermissionsOnReturn = true; }
        }

        public override void OnResume()
        {
            base.OnResume();
            // The flag is cleared right after the recheck is started, so each return from the
            // background triggers at most one recheck.
            if (_checkPermissionsOnReturn)
            {
                 LoggerService.HandleExceptions(CheckPermissions);
                _checkPermissionsOnReturn = false;
            }
        }

        private DelegateCommand _grantAccessToBluetoothCommand;
        private DelegateCommand _wantToUseEthernetCommand;
        /// <summary>
        /// Set by the first refused check and never reset in this class; it selects the settings
        /// prompt and lets OnSleep arm a recheck.
        /// </summary>
        private bool _requestedOnce;
        /// <summary>
        /// Set in OnSleep and consumed in OnResume.
        /// </summary>
        private bool _checkPermissionsOnReturn;
    }
}
