/*
 * Carousel of three Telo preparation steps with a Connect command. The command checks Bluetooth,
 * searches for the Telo over BLE behind a progress dialog, and picks the next screen from the
 * result. The search gives three results. Null ends quietly. False either changes the directive
 * text or opens the crash screen, depending on the BLE service's UnresolvableErrorHappened flag.
 * True moves on to one of two screens, chosen by a navigation preference stored for
 * VerifyTeloDeviceIdViewModelBase, and that preference is cleared before navigating.
 */
using System.Collections.Generic;
using System.Threading;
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
    /// <summary>
    /// Gets the Telo ready for Bluetooth, then connects to it: on to the Wi-Fi networks it sees, or
    /// to its status when the status check sent the user here.
    /// </summary>
    public class ConnectToTeloWifiViewModel : CarouselViewModelBase
    {
        private DelegateCommand _proceedCommand;
        /// <summary>
        /// This is the first directive. A failed search replaces it with the not-found message, and
        /// nothing here sets it back on a later attempt.
        /// </summary>
        private string _userDirectiveText = "Follow the steps below, keep your phone close to your Telo, then tap CONNECT TO TELO.";

        public ConnectToTeloWifiViewModel(IDeviceService deviceService,
                                          INavigationService navigationService,
                                          IPageDialogService pageDialogService,
                                          IAppModel appModel,
                                          ISharedLibraryService sharedLibraryService,
                                          ILoggerService loggerService,
                                          IUserDialogRepository userDialogRepository,
                                          IZenvariaBleStatusService zenvariaBleStatusService,
                                          IUserPermissionRepository userPermissionRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService, new List<CarouselItem>
            {
                new CarouselItem { Title = "Plug in your Telo", SubTitle = "Connect the power adapter to your Telo.", ImageUri = "telo_light_off" },
                new CarouselItem { Title = "Wait for the light", SubTitle = "The status light turns on when your Telo is ready.", ImageUri = "telo_blue" },
                new CarouselItem { Title = "Stay close", SubTitle = "Keep your phone within a few feet of your Telo.", ImageUri = "telo_product" }
            })
        {
            UserDialogRepository = userDialogRepository;
            ZenvariaBleStatusService = zenvariaBleStatusService;
            UserPermissionRepository = userPermissionRepository;
        }

        private IUserDialogRepository UserDialogRepository { get; }
        private IZenvariaBleStatusService ZenvariaBleStatusService { get; }
        private IUserPermissionRepository UserPermissionRepository { get; }

        public string UserDirectiveText
        {
            get => _userDirectiveText;
            set
            {
                if (_userDirectiveText == value) return;
                _userDirectiveText = value;
                RaisePropertyChanged(nameof(UserDirectiveText));
            }
        }

        public Color BackgroundColor => Color.White;

        public DelegateCommand ProceedCommand => _proceedCommand ?? (_proceedCommand = new DelegateCommand(Proceed));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConnectToTeloWifi;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Bluetooth off asks for it as the dashboard does; a cancelled search stays; a Telo not
        /// found stays with a note, or goes to the crash page after an unresolvable BLE error.
        /// </summary>
        private void Proceed()
        {
            // The tap is logged before any check, so it is recorded even when Bluetooth turns out
            // to be off.
            LogControlTapping("Connect to Telo");
            LoggerService.HandleExceptions(async () =>
            {
                if (!await ZenvariaBleStatusService.IsBluetoothEnabled())
                {
                    // Only a false answer from the dialog opens the Bluetooth settings. Either way
                    // the method returns, so the user has to tap Connect again after turning
                    // Bluetooth on.
                    if (!await UserDialogRepository.ConfirmAsync(string.Empty, "Turn On Bluetooth to Allow \"Zenvaria Setup\" to Connect to Accessories", "OK", "Settings"))
                        UserPermissionRepository.ShowBluetoothSettings();
                    return;
                }

                // A new token source is made on each tap. It goes to the progress dialog, and its
                // token goes to IsTeloAvailable, so the dialog and the search share one
                // cancellation.
                var cancelSource = new CancellationTokenSource();
                bool? isTeloConnected;
                // The using block closes the progress dialog once the search returns, or when any
                // of the three calls throws. This happens before any navigation or text change.
                using (UserDialogRepository.Progress(cancelSource, "Connecting to Telo Air 2"))
                {
                    // Listening is started and awaited before the scan is requested. FindBleDevice
                    // is not awaited, and the result comes from IsTeloAvailable.
                    await ZenvariaBleStatusService.StartListening();
                    ZenvariaBleStatusService.FindBleDevice();
                    isTeloConnected = await ZenvariaBleStatusService.IsTeloAvailable(cancelSource.Token);
                }

                // On a bool?, comparing with null and comparing with false are separate tests, so
                // each of the three results takes its own branch.
                if (isTeloConnected == null)
                    return;
                if (isTeloConnected == false)
                {
                    if (ZenvariaBleStatusService.UnresolvableErrorHappened)
                        await NavigateToUri("ConnectionToTeloCrashed");
                    else
                        UserDirectiveText = "We couldn't find your Telo. Check the steps below and tap CONNECT TO TELO again.";
                    return;
                }

                // VerifyTeloIsConnectedViewModelBase leaves TeloStatus here when the status check
                // could not reach the Telo.
                var destination = GetNavigationPref<VerifyTeloDeviceIdViewModelBase>(DefaultOverrideName) == AppPages.TeloStatus ? "TeloStatus" : "ChooseWifiFromTelo";
                // The preference is cleared after every successful connection. A later pass
                // through this screen therefore goes to ChooseWifiFromTelo unless something sets
                // the preference again.
                ClearNavigationPref<VerifyTeloDeviceIdViewModelBase>(DefaultOverrideName);
                // Both destinations are relative, so they are pushed on top of this screen and
                // Back returns here.
                await NavigateToUri(destination);
            });
        }
    }
}
