/*
 * Drives the camera scan of a device activation QR code. Each decoded payload is logged through
 * SharedLibraryService, then passed upper-cased to VerifyTeloDeviceId from
 * VerifyTeloDeviceIdViewModelBase, the same call QrCodeNotWorkingViewModel makes for a typed code.
 * The other two commands log the tapped link and open the manual-entry or help page. All commands
 * are built lazily and cached.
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
using Zenvaria.Utilities;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ScanQrCodeViewModel : VerifyTeloDeviceIdViewModelBase
    {
        private DelegateCommand<object> _qrCodeCollectedCommand;
        private DelegateCommand _qrCodeNotWorkingCommand;
        private DelegateCommand _needHelpFindingQrCodeCommand;

        public ScanQrCodeViewModel(IDeviceService deviceService,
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
        /// Only the getter is overridden, and it returns the base value unchanged.
        /// </summary>
        public override bool EnableScanning => base.EnableScanning;

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ScanQrCode;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Generic over object so the scanner can hand over its decoded payload as the command
        /// argument.
        /// </summary>
        public DelegateCommand<object> QrCodeCollectedCommand =>
            _qrCodeCollectedCommand ?? (_qrCodeCollectedCommand = new DelegateCommand<object>(QrCodeCollected));

        public DelegateCommand QrCodeNotWorkingCommand =>
            _qrCodeNotWorkingCommand ?? (_qrCodeNotWorkingCommand = new DelegateCommand(QrCodeNotWorking));

        public DelegateCommand NeedHelpFindingQrCodeCommand =>
            _needHelpFindingQrCodeCommand ?? (_needHelpFindingQrCodeCommand = new DelegateCommand(NeedHelpFindingQrCode));

        private void QrCodeCollected(object value)
        {
            // The as cast yields null for a non-string payload. There is no empty check here, so
            // null or blank values are still logged and passed on.
            var activationCode = value as string;

            SharedLibraryService.LogTelosetupQrBar("ActivationCode", activationCode);

            LoggerService.HandleExceptions(async () =>
            {
                // Upper-casing matches the manual-entry path, so a scanned code and a typed one in
                // different case reach VerifyTeloDeviceId identically. A null code stays null
                // through ?.ToUpper.
                await VerifyTeloDeviceId(activationCode?.ToUpper());
            });
        }

        private void QrCodeNotWorking()
        {
            // The tap label is logged first, then the page is opened by relative URI.
            LogControlTapping("QR CODE NOT WORKING?");

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("QrCodeNotWorking");
            });
        }

        private void NeedHelpFindingQrCode()
        {
            // Logs this link's label before navigating to the scan help page.
            LogControlTapping("NEED HELP FINDING QR CODE?");

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("ScanQrCodeHelp");
            });
        }
    }
}
