/*
 * Drives the camera scan of an LTE QR code during setup. QrCodeCollected has DeviceCodeService
 * pull an IMEI and an ICCID from each decoded payload into AppModel.ActivationInfo. It moves on to
 * the billing-plan page only when both pass their format checks; otherwise it shows an error and
 * leaves scanning on for another try. The other two commands log the tapped link and open the
 * manual-entry or help page. All three commands are built lazily and cached in their fields.
 */
using System;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ScanLteQrCodeViewModel : VerifyTeloDeviceIdViewModelBase
    {
        private DelegateCommand<object> _qrCodeCollectedCommand;
        private DelegateCommand _qrCodeNotWorkingCommand;
        private DelegateCommand _needHelpFindingQrCodeCommand;

        public ScanLteQrCodeViewModel(IDeviceService deviceService,
            IConfigService configService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IDeviceInfoRepository deviceInfoRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            IUserPermissionRepository userPermissionRepository,
            ILoggerService loggerService,
            IPushNotificationService pushNotificationService,
            ISharedLibraryService sharedLibraryService,
            IDeviceCodeService deviceCodeService,
            ILteStatusService lteStatusService,
            IUserDialogRepository userDialogRepository)
            : base(deviceService, configService, navigationService, pageDialogService, appModel, deviceInfoRepository, zenvariaBleStatusService, loggerService, pushNotificationService, sharedLibraryService, deviceCodeService, lteStatusService, userDialogRepository, userPermissionRepository)
        {
        }

        /// <summary>
        /// Overrides only the getter, which returns the base value. The assignment in
        /// QrCodeCollected goes through the inherited setter.
        /// </summary>
        public override bool EnableScanning => base.EnableScanning;

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ScanLteQrCode;

            base.OnNavigatedTo(parameters);
        }

        public DelegateCommand QrCodeNotWorkingCommand =>
            _qrCodeNotWorkingCommand ?? (_qrCodeNotWorkingCommand = new DelegateCommand(QrCodeNotWorking));

        public DelegateCommand<object> QrCodeCollectedCommand =>
            _qrCodeCollectedCommand ?? (_qrCodeCollectedCommand = new DelegateCommand<object>(QrCodeCollected));

        public DelegateCommand NeedHelpFindingQrCodeCommand =>
            _needHelpFindingQrCodeCommand ?? (_needHelpFindingQrCodeCommand = new DelegateCommand(NeedHelpFindingQrCode));

        private void QrCodeCollected(object value)
        {
            // Drops non-string values and null, empty or whitespace-only payloads without showing
            // anything, so stray reads never raise the invalid-code dialog.
            if (!(value is string qrData) || string.IsNullOrWhiteSpace(qrData))
            {
                return;
            }

            LoggerService.Debug(qrData);

            // Both values are stored on ActivationInfo before validation. An invalid scan
            // therefore still overwrites any IMEI and ICCID stored earlier.
            AppModel.ActivationInfo.Imei = DeviceCodeService.GetImeiFromQrCode(qrData);
            AppModel.ActivationInfo.Iccid = DeviceCodeService.GetIccidFromQrCode(qrData);

            // Both checks must pass. For example, a valid IMEI with an invalid ICCID takes the
            // error branch.
            if (AppModel.ActivationInfo.Imei.IsValidImei() && AppModel.ActivationInfo.Iccid.IsValidIccid())
            {
                // Further reads while leaving the page do not navigate again.
                EnableScanning = false;
                LoggerService.HandleExceptions(async () =>
                {
                    await NavigateToUri("LteBillingPlans");
                });
            }
            else
            {
                // Scanning is not disabled on this branch, so the user can scan again right after
                // the error.
                var errorDetails = new ErrorDetailsViewModelBase.ErrorDetails
                {
                    Title = "Invalid QR code",
                    Message = "Please try again."
                };

                ShowErrorDetails(errorDetails);
            }
        }

        private void QrCodeNotWorking()
        {
            // The tap label is logged before navigating to manual entry of the LTE codes.
            LogControlTapping("QR CODE NOT WORKING?");

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("LteQrCodeNotWorking");
            });
        }

        private void NeedHelpFindingQrCode()
        {
            // Same pattern as QrCodeNotWorking: log the tapped label first, then navigate to the
            // LTE scan help page.
            LogControlTapping("NEED HELP FINDING QR CODE?");

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("ScanLteQrCodeHelp");
            });
        }
    }
}
