/*
 * Builds the options menu as titled entries, each bound to a command that is created on first use
 * and then reused. Every handler except the console output in Debug runs inside
 * LoggerService.HandleExceptions as an async lambda, and most of them just navigate to a named
 * page. OnNavigatedTo sets the current page on each visit but fills MenuOptions only while it is
 * null. Whether the menu has the push permission and debug entries depends on that first build.
 * Logout waits on the authentication service under a progress dialog, then starts again from the
 * start page unless the response was cancelled or timed out.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.DataStructures.Models.Dashboard;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Threading;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Options menu reached from the dashboard, with help, legal pages, notification permission,
    /// debug and logout.
    /// </summary>
    public class DashboardOptionsViewModel : PersistentSettingsViewModelBase
    {
        #region Fields

        /// <summary>
        /// Stays null until the first OnNavigatedTo, and that null is what allows the one-time
        /// build there.
        /// </summary>
        private List<DashboardOption> _menuOptions;

        private DelegateCommand _helpCommand;

        private DelegateCommand _termsAndConditionsCommand;

        private DelegateCommand _privacyPolicyCommand;

        private DelegateCommand _logOutCommand;

        private DelegateCommand _notificationPermissionCommand;

        private DelegateCommand _debugCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Six services go to the base class; the other six are kept in the private get-only
        /// properties below for the command handlers.
        /// </summary>
        public DashboardOptionsViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            IAuthenticationService authenticationService,
            ISharedLibraryService sharedLibraryService,
            IConfigService configService,
            IUserDialogRepository userDialogRepository,
            IUserSupportService userSupportService,
            IAppVersionService appVersionService,
            IUserPermissionRepository userPermissionRepository)
            : base(deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  loggerService,
                  sharedLibraryService)
        {
            AuthenticationService = authenticationService;
            ConfigService = configService;
            UserDialogRepository = userDialogRepository;
            UserSupportService = userSupportService;
            AppVersionService = appVersionService;
            UserPermissionRepository = userPermissionRepository;
        }

        #endregion

        #region Properties

        private IAuthenticationService AuthenticationService { get; }

        private IConfigService ConfigService { get; }

        private IUserDialogRepository UserDialogRepository { get; }

        private IUserSupportService UserSupportService { get; }

        private IAppVersionService AppVersionService { get; }

        private IUserPermissionRepository UserPermissionRepository { get; }

        /// <summary>
        /// The setter compares references, so assigning the same list instance raises nothing, and
        /// adding to the list in place would not notify the view either.
        /// </summary>
        public List<DashboardOption> MenuOptions
        {
            get => _menuOptions;
            set
            {
                if (_menuOptions == value)
                    return;
                _menuOptions = value;
                RaisePropertyChanged(nameof(MenuOptions));
            }
        }

        /// <summary>
        /// Not cached: every read of this property calls the version service again, and no change
        /// notification is ever raised for it.
        /// </summary>
        public string VersionTitle => AppVersionService.GetAppVersionText();

        /// <summary>
        /// Created on first access and then reused, so the menu entry and any other binding share
        /// one command instance per action.
        /// </summary>
        public DelegateCommand HelpCommand => _helpCommand ?? (_helpCommand = new DelegateCommand(Help));

        public DelegateCommand TermsAndConditionsCommand =>
            _termsAndConditionsCommand ?? (_termsAndConditionsCommand = new DelegateCommand(TermsAndConditions));

        public DelegateCommand PrivacyPolicyCommand =>
            _privacyPolicyCommand ?? (_privacyPolicyCommand = new DelegateCommand(PrivacyPolicy));

        public DelegateCommand LogOutCommand => _logOutCommand ?? (_logOutCommand = new DelegateCommand(LogOut));

        public DelegateCommand NotificationPermissionCommand =>
            _notificationPermissionCommand ??
            (_notificationPermissionCommand = new DelegateCommand(NotificationPermission));

        public DelegateCommand DebugCommand => _debugCommand ?? (_debugCommand = new DelegateCommand(Debug));

        #endregion

        #region Methods

        /// <summary>
        /// The menu is built only on the first visit; later visits reuse it, so a permission
        /// granted meanwhile leaves the Push Notifications entry in place.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs on every visit, including later ones that skip the menu build below.
            AppModel.CurrentPage = AppPages.DashboardOptions;
            if (MenuOptions == null)
            {
                var menuOptions = new List<DashboardOption>
                {
                    new DashboardOption { Title = "Help", Command = HelpCommand },
                    new DashboardOption { Title = "Terms of service", Command = TermsAndConditionsCommand },
                    new DashboardOption { Title = "Privacy policy", Command = PrivacyPolicyCommand },
                };

                // The permission entry is offered only while push permission is still missing.
                if (!UserPermissionRepository.PushNotifPermissionsGranted())
                {
                    menuOptions.Add(new DashboardOption
                    {
                        Title = "Push Notifications",
                        Command = NotificationPermissionCommand
                    });
                }
                if (ConfigService.IsDebugMode)
                {
                    menuOptions.Add(new DashboardOption { Title = "Debug", Command = DebugCommand });
                }
                // Log out is added last so it stays at the bottom of the list.
                menuOptions.Add(new DashboardOption { Title = "Log out", Command = LogOutCommand });
                // The finished list is assigned once, so the view gets a single change
                // notification and not one per entry.
                MenuOptions = menuOptions;
            }
        }

        private void Help()
        {
            // Help itself awaits nothing; the navigation runs inside the lambda passed to the
            // logger wrapper.
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("UserGuide");
                });
        }

        private void TermsAndConditions()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    var navigationParameters = new NavigationParameters();
                    // True is passed under PARAMETER_KEY, and it is the only parameter given to
                    // the terms page.
                    navigationParameters.Add(
                        PARAMETER_KEY,
                        true);
                    await NavigateToUri("TermsAndConditions", navigationParameters);
                });
        }

        private void PrivacyPolicy()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // The privacy policy goes through the general web page route, with the
                    // configured URI as its argument.
                    await NavigateToUri("OpenWebPage", ConfigService.PrivacyPolicyUri);
                });
        }

        /// <summary>
        /// Logout shows a progress dialog while the token is revoked.
        /// </summary>
        private void LogOut()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // This source is never cancelled here, so the call ends only by completing or
                    // by its own timeout.
                    var cancelSource = new CancellationTokenSource();

                    RevokeTokenResponse response;
                    // The using block disposes the progress handle when the await completes or
                    // throws, so the dialog is gone before the navigation check below.
                    using (UserDialogRepository.Progress("Logging out"))
                        response = await AuthenticationService.TryLogoutAsync(cancelSource.Token);

                    // A cancelled or timed-out logout leaves the user on this page; otherwise the
                    // stack is reset to the start page.
                    if (!IsResponseCanceledOrTimedOut(response))
                    {
                        // The path starts at the root with NavigationPage and then StartHere, so
                        // the start page opens inside a navigation page.
                        await NavigateToNewRootUri("/NavigationPage/StartHere");
                    }
                });
        }

        private void NotificationPermission()
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // This entry is added only on the first build, so after permission is granted
                    // it can still be present and opens the same page.
                    await NavigateToUri("PermissionForPushNotifications");
                });
        }

        /// <summary>
        /// App info goes to the console even when the menu navigation is then skipped.
        /// </summary>
        private void Debug()
        {
            // Runs before and outside HandleExceptions, so an exception here is not passed through
            // the logger wrapper and stops the navigation below.
            UserSupportService.OutputAppInfoToConsole();
            LoggerService.HandleExceptions(
                async () =>
                {
                    // Checked again here because the command exists even when the menu entry was
                    // not added.
                    if (ConfigService.IsDebugMode)
                    {
                        // Reached only when the debug flag is read as set at tap time, which can
                        // differ from its value when the menu was built.
                        await NavigateToUri("DebugMenu");
                    }
                });
        }

        #endregion
    }
}
