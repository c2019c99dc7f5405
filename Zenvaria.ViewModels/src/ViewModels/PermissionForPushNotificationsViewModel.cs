/*
 * Asks the user to allow push notifications and leaves the page as soon as the permission is found
 * granted. KeepMeUpdated either registers for notifications or, when the repository says a
 * rationale should be shown, offers to open the system notification settings. CheckPermission runs
 * on each appearance and each resume, so a grant made in the settings app closes the page without
 * another tap.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    public class PermissionForPushNotificationsViewModel : VerifyTeloIsConnectedViewModelBase, IPageLifecycleAware
    {
        public PermissionForPushNotificationsViewModel(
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

        public DelegateCommand KeepMeUpdatedCommand =>
            _keepMeUpdatedCommand ?? (_keepMeUpdatedCommand = new DelegateCommand(KeepMeUpdated));

        public DelegateCommand NotNowCommand =>
            _notNowCommand ?? (_notNowCommand = new DelegateCommand(NotNow));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.PermissionForPushNotifications;

        }

        #region Permissions

        private IUserPermissionRepository UserPermissionRepository { get; }

        private void KeepMeUpdated()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // When a rationale is due, the command does not register again; it offers the
                // settings page instead. Otherwise it calls RegisterForPushNotifications directly.
                if (await UserPermissionRepository.ShouldShowPushNotifRationale())
                {
                    if (await UserDialogRepository.ConfirmAsync("Would you like to open app settings?", "Give the app the permission to send you notifications"))
                    { UserPermissionRepository.ShowNotificationSettings(); }
                }
                else
                { UserPermissionRepository.RegisterForPushNotifications(); }
            });
        }

        private void NotNow()
        {
            // Declining only goes back one page and records nothing.
            LoggerService.HandleExceptions(async () => { await GoBack(); });
        }

        private void CheckPermission()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // While the permission is missing nothing happens, so the page stays open until a
                // grant is seen.
                if (UserPermissionRepository.PushNotifPermissionsGranted())
                {
                    // In Prism navigation each ../ goes back one page, so this leaves both this
                    // page and the one beneath it.
                    await NavigateToUri("../../");
                }
            });
        }

        #endregion

        #region IPageLifecycleAware

        /// <summary>
        /// Prism calls this each time the page is shown, including when the user navigates back to
        /// it.
        /// </summary>
        public void OnAppearing() => CheckPermission();

        /// <summary>
        /// Required by IPageLifecycleAware; nothing needs undoing when the page hides.
        /// </summary>
        public void OnDisappearing()
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            // Resuming covers a return from the settings app, which may not raise OnAppearing.
            CheckPermission();
        }

        #endregion

        private DelegateCommand _keepMeUpdatedCommand;
        private DelegateCommand _notNowCommand;
    }
}
