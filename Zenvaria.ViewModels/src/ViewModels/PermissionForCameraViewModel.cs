/*
 * Drives a screen that asks for camera permission before QR scanning. The grant command awaits the
 * platform permission request and moves on to the scan page only when it returns true. The other
 * command goes straight to manual entry without touching the camera. Both commands are created
 * lazily on first access, and their work runs inside LoggerService.HandleExceptions.
 */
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
    /// <summary>
    /// Asks for camera permission so a QR code can be scanned; manual IMEI entry is offered as the
    /// alternative.
    /// </summary>
    public class PermissionForCameraViewModel : VerifyTeloIsConnectedViewModelBase
    {
        public PermissionForCameraViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            IUserPermissionRepository userPermissionRepository,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, userDialogRepository, zenvariaBleStatusService, sharedLibraryService, loggerService)
        {
            UserPermissionRepository = userPermissionRepository;
        }

        /// <summary>
        /// The command is built on first read and cached in _grantAccessToCameraCommand, so every
        /// binding that reads the property gets the same instance.
        /// </summary>
        public DelegateCommand GrantAccessToCameraCommand =>
            _grantAccessToCameraCommand ?? (_grantAccessToCameraCommand = new DelegateCommand(GrantAccessToCamera));

        public DelegateCommand WantEnterImeiMyselfCommand =>
            _wantEnterImeiMyselfCommand ?? (_wantEnterImeiMyselfCommand = new DelegateCommand(WantEnterImeiMyself));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.PermissionForCamera;
            base.OnNavigatedTo(parameters);
        }

        private IUserPermissionRepository UserPermissionRepository { get; }

        private void GrantAccessToCamera()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // The request is awaited, so the navigation decision below uses the answer from
                // the system prompt rather than the permission state from before it.
                bool result = await UserPermissionRepository.GrantCameraPermissionsAsync();

                // On refusal the screen stays put, leaving the manual-entry button as the way
                // forward.
                if (result)
                { await NavigateToUri("ScanLteQrCode"); }
            });
        }
        private void WantEnterImeiMyself()
        {
            // This path never asks for the camera, so it moves the user forward whether or not
            // permission is ever granted.
            LoggerService.HandleExceptions(async () => { await NavigateToUri("LteQrCodeNotWorking"); });
        }

        private DelegateCommand _grantAccessToCameraCommand;
        private DelegateCommand _wantEnterImeiMyselfCommand;
    }
}
