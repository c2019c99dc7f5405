/*
 * Drives a help and support page. On first arrival it builds a menu of two option groups, each
 * option bound to a DelegateCommand. The "learn more" commands navigate to the status-light guide
 * or open the configured user guide URI. The support commands compose a support email, which
 * includes LTE adapter status when the activation has that feature, or dial the support number. On
 * Android, with stored credentials, a delete option opens the account deletion URL in the browser.
 * Failures in the device actions are shown to the user as dialogs with the exception message.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Dashboard;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace Zenvaria.ViewModels.ViewModels
{
	public class UserGuideViewModel : AppModelViewModelBase
	{
        List<DashboardOptionGroup> _menuOptions;
        public List<DashboardOptionGroup> MenuOptions
        {
            get { return _menuOptions; }
            set
            {
                // This is a reference comparison. Assigning the same list instance raises no
                // change, and edits made inside the list are never announced.
                if (_menuOptions == value)
                    return;

                _menuOptions = value;
                RaisePropertyChanged();
            }
        }

        DelegateCommand _openTeloLightsGuideCommand;
        /// <summary>
        /// Like the commands below, it is created on first read and the same instance is returned
        /// afterwards.
        /// </summary>
        public DelegateCommand OpenTeloLightsGuideCommand => _openTeloLightsGuideCommand = _openTeloLightsGuideCommand ?? new DelegateCommand(OpenTeloLightsGuide);

        DelegateCommand _openUserGuideCommand;
        public DelegateCommand OpenUserGuideCommand => _openUserGuideCommand ?? (_openUserGuideCommand = new DelegateCommand(OpenUserGuide));

        DelegateCommand _openEmailClientCommand;
        public DelegateCommand OpenEmailClientCommand => _openEmailClientCommand ?? (_openEmailClientCommand = new DelegateCommand(OpenEmailClient));

        DelegateCommand _dialSupportPhoneCommand;
        public DelegateCommand DialSupportPhoneCommand => _dialSupportPhoneCommand ?? (_dialSupportPhoneCommand = new DelegateCommand(DialSupportPhone));

        DelegateCommand _deleteAccountCommand;
        public DelegateCommand DeleteAccountCommand => _deleteAccountCommand ?? (_deleteAccountCommand = new DelegateCommand(DeleteAccount));

        public UserGuideViewModel(IDeviceService deviceService,
                                  IConfigService configService,
                                  INavigationService navigationService,
                                  IPageDialogService pageDialogService,
                                  IAppModel appModel,
                                  IUserSupportService userSupportService,
                                  IXamarinEssentialsRepository xamarinEssentialsRepository,
                                  ISharedLibraryService sharedLibraryService,
                                  ILoggerService loggerService,
                                  IAppVersionService appVersionService,
                                  ILteManagerRepository lteManagerRepository,
                                  ISystemInfoRepository systemInfoRepository) : base(deviceService,
                                                                                     navigationService,
                                                                                     pageDialogService,
                                                                                     appModel,
                                                                                     sharedLibraryService,
                                                                                     loggerService)
        {
            UserSupportService = userSupportService;
            ConfigService = configService;
            XamarinEssentialsRepository = xamarinEssentialsRepository;

            AppVersionService = appVersionService;

            LteManagerRepository = lteManagerRepository;

            SystemInfoRepository = systemInfoRepository;
        }


        /// <summary>
        /// Recomputed on every read, with no change notification.
        /// </summary>
        public string VersionTitle => AppVersionService.GetAppVersionText();

        IAppVersionService AppVersionService { get; }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.UserGuide;

            base.OnNavigatedTo(parameters);

            // The menu is built only once per view model instance. Returning to the page keeps the
            // earlier list, so whether the Delete Account entry appears depends on the state at
            // the first visit.
            if (MenuOptions == null)
            {
                var menuOptions = new List<DashboardOptionGroup>
                {
                    new DashboardOptionGroup("LEARN MORE")
                    {
                        new DashboardOption
                        {
                            Title = "Guide to status light",
							Command = OpenTeloLightsGuideCommand
                        },
                         new DashboardOption
                        {
                            Title = "FAQ",
                            Command = OpenUserGuideCommand
                        }
                    },
                    new DashboardOptionGroup("REACH OUT TO SUPPORT")
                    {
                        new DashboardOption
                        {
                            Title = "Email customer service",
                            Command = OpenEmailClientCommand
                        },
                        new DashboardOption
                        {
                            Title = "Call customer support",
                            Command = DialSupportPhoneCommand
                        }
                    }
                };

                // Both conditions must hold: on other systems, or without existing credentials,
                // the support group keeps its two entries.
                if (SystemInfoRepository.GetOsType() == OsTypeEnum.Android && AppModel.HasExistingCredentials)
                {
                    // Index 1 is the support group, so Delete Account becomes its third entry.
                    menuOptions[1].Add(new DashboardOption()
                    {
                        Title = "Delete Account",
                        Command = DeleteAccountCommand
                    });
                }

                // Assigned only after the list is complete, so a single change notification
                // carries the finished menu.
                MenuOptions = menuOptions;
            }
        }

        IUserSupportService UserSupportService { get; }
        IConfigService ConfigService { get; }

        IXamarinEssentialsRepository XamarinEssentialsRepository { get; }

        ILteManagerRepository LteManagerRepository { get; }

        private ISystemInfoRepository SystemInfoRepository { get; }


        private void OpenTeloLightsGuide()
        {
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("GuideToStatusLights");
            });
        }

        private void OpenUserGuide()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // The configured user guide URI is passed as the parameter to the web-page
                // destination.
                await NavigateToUri("OpenWebPage", ConfigService.UserGuideUri);
            });
        }

        private void OpenEmailClient()
        {
            LoggerService.HandleExceptions(async () =>
            {
                LteServiceResponse lteStatus = null;
                // LTE status is fetched only when the activation has the adapter feature.
                // Otherwise the email body is built with a null status.
                if (AppModel.ActivationInfo.HasLteAdapterFeature())
                {
                    lteStatus = await LteManagerRepository.GetStatusAsync(AppModel.ActivationInfo.GetMyxId());
                }

                var to = UserSupportService.GetSupportEmail();
                var subject = UserSupportService.BuildSupportEmailSubject();
                var html = UserSupportService.BuildSupportEmailBody(lteStatus);

                // Only the send is wrapped. A failure there becomes a dialog showing the exception
                // message, while errors from the status fetch or the builders go to
                // HandleExceptions.
                try
                {
                    await XamarinEssentialsRepository.SendEmail(to, subject, html);
                }
                catch (Exception ex)
                {
                    await DisplayDialog("Email client not found", ex.Message);
                }
            });
        }

        /// <summary>
        /// The call is placed outside HandleExceptions. Only the dialog runs inside it, so a
        /// dialing failure reaches the user as a message rather than a logged exception.
        /// </summary>
        private void DialSupportPhone()
        {
            var number = UserSupportService.GetSupportPhoneNumber();

            try
            {
                XamarinEssentialsRepository.PlacePhoneCall(number);
            }
            catch (Exception ex)
            {
                LoggerService.HandleExceptions(async () =>
                {
                    await DisplayDialog("Can't dial the phone number", ex.Message);
                });
            }
        }

        /// <summary>
        /// new Uri throws when AccountDeleteUri is null or malformed. Because that happens inside
        /// the try, it is shown in the same dialog as a browser failure.
        /// </summary>
        private void DeleteAccount()
        {
            LoggerService.HandleExceptions(async () =>
            {
                try
                {
                    await XamarinEssentialsRepository.OpenUrlInBrowserAsync(new Uri(ConfigService.AccountDeleteUri));
                }
                catch (Exception ex)
                {
                    await DisplayDialog("Can't delete the account", ex.Message);
                }
            });
        }
	}
}
