/*
 * Base view model for a screen that takes a Telo device code, checks it, looks it up and then
 * routes the app. EnableScanning is turned on in InitializeAsync, off in OnNavigatedFrom, and off
 * while VerifyTeloDeviceId runs. Each failure or cancelled lookup turns scanning back on so the
 * user can try another code. An Unauthorized lookup stores the new activation code and then routes
 * by a navigation preference, which VerifyTeloIsConnectedViewModelBase may have saved. A
 * successful lookup copies the device info, sets the locale and goes on to the terms page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    public class VerifyTeloDeviceIdViewModelBase : PersistentSettingsViewModelBase
    {
        #region constructor

        public VerifyTeloDeviceIdViewModelBase(IDeviceService deviceService,
            IConfigService configService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            Interfaces.Repositories.AppModel.IAppModel appModel,
            IDeviceInfoRepository deviceInfoRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            ILoggerService loggerService,
            IPushNotificationService pushNotificationService,
            ISharedLibraryService sharedLibraryService,
            IDeviceCodeService deviceCodeService,
            ILteStatusService lteStatusService,
            IUserDialogRepository userDialogRepository,
            IUserPermissionRepository userPermissionRepository) :
            base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
        {
            DeviceInfoRepository = deviceInfoRepository;
            PushNotificationService = pushNotificationService;
            ConfigService = configService;
            ZenvariaBleStatusService = zenvariaBleStatusService;
            DeviceCodeService = deviceCodeService;
            LteStatusService = lteStatusService;
            UserDialogRepository = userDialogRepository;
            UserPermissionRepository = userPermissionRepository;
        }

        #endregion

        #region OnNavigatedFrom/OnNavigatingTo 

        /// <summary>
        /// Scanning is stopped before the base handles leaving, so no code is collected after the
        /// page is gone.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            EnableScanning = false;
            base.OnNavigatedFrom(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            EnableScanning = true;
            await base.InitializeAsync(parameters);
        }

        #endregion

        #region public members and commands

        /// <summary>
        /// The setter raises PropertyChanged only when the value really changes, so repeated writes
        /// of the same value make no extra notifications.
        /// </summary>
        public virtual bool EnableScanning
        {
            get => _enableScanning;
            set
            {
                if (_enableScanning == value)
                    return;

                _enableScanning = value;
                RaisePropertyChanged();
            }
        }

        private DelegateCommand _infoCommand;

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public DelegateCommand InfoCommand => _infoCommand ?? (_infoCommand = new DelegateCommand(Info));

        /// <summary>
        /// Returns at once on a null code and leaves scanning as it is. Otherwise it turns scanning
        /// off for the whole check.
        /// </summary>
        protected async Task VerifyTeloDeviceId(string collectedCode)
        {
            if (collectedCode == null)
                return;

            EnableScanning = false;
            ErrorDetails errorDetails = null;

            // A null result means the collected code is not a valid device id, and the else branch
            // below builds the "Invalid activation code" error.
            string actCode = DeviceCodeService.VerifyTeloDeviceId(collectedCode);
            if (actCode != null)
            {
                var response = await DeviceInfoRepository.GetDeviceInfoAsync(actCode);

                // A cancelled or timed-out lookup shows no error. It only turns scanning back on.
                if (IsResponseCanceledOrTimedOut(response))
                {
                    EnableScanning = true;
                    return;
                }
                // Unauthorized (a known device) is no failure here: it is routed below.
                if (!response.IsSuccessful && response.Status != StatusPartner.Unauthorized)
                {
                    // An Unavailable status gets the "Communication Error" title, and any other
                    // failure gets "Device ID Issue". A non-empty server message, with HTML tags
                    // stripped, replaces the default text.
                    errorDetails = new ErrorDetails
                    {
                        Title = response.Status == StatusPartner.Unavailable
                            ? "Communication Error"
                            : "Device ID Issue",
                        Message = response.Message != null && response.Message.Length > 0
                            ? response.Message.StripHtmlTags()
                            : "The specified Telo ID isn't a valid device ID. Please try again."
                    };
                    ShowErrorDetails(errorDetails);
                    EnableScanning = true;
                    return;
                }

                // A user who already has credentials may go on only with a known device. A plain
                // successful lookup, which is not Unauthorized, is refused here.
                if (AppModel.HasExistingCredentials && response.IsSuccessful && response.Status != StatusPartner.Unauthorized)
                {
                    ShowErrorDetails(new ErrorDetails
                    {
                        Title = "Device ID Issue",
                        Message = "The specified Telo ID isn't activated yet. Please, log out and activate."
                    });
                    EnableScanning = true;
                    return;
                }

                // The previous id is read before DeviceCode is replaced two lines below, so the
                // token update gets both the new id and the old one.
                var prevDeviceId = AppModel.ActivationInfo.GetMyxId();
                await PushNotificationService.UpdateTokenNameAsync(actCode.GetMyxId(), prevDeviceId, false);
                AppModel.ActivationInfo.DeviceCode = actCode;
                // From this point on, both remaining paths (Unauthorized and successful) use the
                // new activation code.
                SharedLibraryService.UpdateUserData();

                if (!AppModel.ActivationInfo.CanCommunicateOverBle())
                    ZenvariaBleStatusService.SetActivationCode(null); // bypass updating command status for this step

                // Without credentials, a known device goes to Login. With credentials, the page
                // comes from the saved preference. In both cases the method returns here with
                // scanning still off.
                if (response.Status == StatusPartner.Unauthorized)
                {
                    if (AppModel.HasExistingCredentials)
                    {
                        // This is awaited before the preference is read, ahead of the LteStatus
                        // case that checks HasLteAdapterFeature.
                        await LteStatusService.CheckIfLteAdapterExistsAsync();

                        // When no preference is stored, or it holds a page other than the three
                        // below, nothing navigates and the method returns with scanning off.
                        AppPages? preferredPage = GetNavigationPref<VerifyTeloDeviceIdViewModelBase>(DefaultOverrideName);
                        if (preferredPage != null)
                        {
                            switch (preferredPage)
                            {
                                case AppPages.TeloStatus:
                                    if (AppModel.ActivationInfo.CanCommunicateOverBle())
                                    {
                                        // The token source goes to the progress dialog, and its
                                        // token goes to IsTeloAvailable. A null result is handled
                                        // below as cancellation.
                                        var cancelSource = new CancellationTokenSource();
                                        bool? isTeloConnected;
                                        using (UserDialogRepository.Progress(cancelSource, "Connecting to Telo Air 2"))
                                        {
                                            // The steps run in order: listening starts, the
                                            // activation code is set (it was cleared above only
                                            // for devices without BLE), and then availability is
                                            // checked, all while the progress dialog is shown.
                                            await ZenvariaBleStatusService.StartListening();
                                            ZenvariaBleStatusService.SetActivationCode(actCode);
                                            isTeloConnected = await ZenvariaBleStatusService.IsTeloAvailable(cancelSource.Token);
                                        }

                                        // Operation cancelled
                                        if (isTeloConnected == null)
                                        {
                                            await NavigateToNewRootUri("/NavigationPage/Dashboard");
                                            break;
                                        }

                                        // Bluetooth is off or the Telo wasn't reached. The
                                        // preference is saved again so the Wi-Fi screen can route
                                        // on to TeloStatus.
                                        // It is set after the navigation, because the Dashboard
                                        // clears it on the way.
                                        if (!await ZenvariaBleStatusService.IsBluetoothEnabled() || isTeloConnected != true)
                                        {
                                            await NavigateToNewRootUri("/NavigationPage/Dashboard/ConnectToTeloWifi");
                                            SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.TeloStatus, DefaultOverrideName);
                                            break;
                                        }

                                        // Navigate to Telo status
                                        await NavigateToNewRootUri("/NavigationPage/Dashboard/TeloStatus");
                                    }
                                    else
                                    {
                                        await NavigateToNewRootUri("/NavigationPage/Dashboard");
                                    }
                                    break;

                                // The fallbacks are tried in order: an LTE adapter leads to
                                // LteStatus, no camera leads to the QR help page, missing camera
                                // permission leads to the permission page, and otherwise the QR
                                // scanner opens.
                                case AppPages.LteStatus:
                                    if (AppModel.ActivationInfo.HasLteAdapterFeature())
                                    {
                                        await NavigateToNewRootUri("/NavigationPage/Dashboard/LteStatus");
                                        break;
                                    }
                                    if (AppModel.HasNoCamera)
                                    {
                                        await NavigateToNewRootUri("/NavigationPage/Dashboard/LteQrCodeNotWorking");
                                        break;
                                    }
                                    if (await UserPermissionRepository.NeedsCameraPermissionAsync())
                                    {
                                        await NavigateToNewRootUri("/NavigationPage/Dashboard/PermissionForCamera");
                                        break;
                                    }
                                    await NavigateToNewRootUri("/NavigationPage/Dashboard/ScanLteQrCode");
                                    break;

                                case AppPages.Login:
                                    await NavigateToNewRootUri("/NavigationPage/Dashboard");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        await NavigateToNewRootUri("/NavigationPage/StartHere/Login");
                    }
                    return;
                }
                // Failed responses that are not Unauthorized have already returned, and
                // Unauthorized has returned too, so a response that reaches this point is
                // successful.
                if (response.IsSuccessful)
                {
                    // The copy must come first, because the locale is read from the country of the
                    // device info that was just copied.
                    AppModel.ActivationInfo.DeviceInfo.Copy(response);
                    AppModel.UserLocale = AppModel.ActivationInfo.DeviceInfo.DeviceCountry().ZenvariaLocale;
                    await NavigateToUri("TermsAndConditions");
                    return;
                }
            }
            else
            {
                errorDetails = new ErrorDetails
                {
                    Title = "Invalid activation code",
                    Message = "The specified Telo ID isn't a valid device ID. Please try again."
                };
            }
            // This is reached from the invalid-code branch, where errorDetails is set.
            if (errorDetails != null)
            {
                ShowErrorDetails(errorDetails);
            }
            EnableScanning = true;
        }

        #endregion

        #region private/protected properties

        /// <summary>
        /// Services set once in the constructor. The protected ones can be used by derived screens.
        /// </summary>
        protected IConfigService ConfigService { get; }
        private IPushNotificationService PushNotificationService { get; }
        private IZenvariaBleStatusService ZenvariaBleStatusService { get; }
        private IDeviceInfoRepository DeviceInfoRepository { get; }
        private ILteStatusService LteStatusService { get; }
        protected IUserDialogRepository UserDialogRepository { get; }
        protected IDeviceCodeService DeviceCodeService { get; }
        protected IUserPermissionRepository UserPermissionRepository { get; }

        /// <summary>
        /// The field is volatile, so a write to scanning from one thread is seen by reads on
        /// another.
        /// </summary>
        private volatile bool _enableScanning;

        #endregion

        /// <summary>
        /// The tap is logged first. The navigation to the user guide page runs inside
        /// HandleExceptions, so an error it throws goes to the logger service.
        /// </summary>
        private void Info()
        {
            LogControlTapping("Info icon");
            LoggerService.HandleExceptions(async () =>
                await NavigateToUri("OpenWebPage", ConfigService.UserGuideUri));
        }
    }
}
