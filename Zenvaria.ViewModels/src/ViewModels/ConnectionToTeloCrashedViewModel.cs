/*
 * Screen shown after a BLE failure that cannot be recovered. It offers two ways forward: dialing
 * the support number from IUserSupportService through the Xamarin.Essentials repository, or
 * opening the configured activation set-up address in the OpenWebPage screen. The intro is a fixed
 * FormattedString with its middle phrase in bold. Both commands are created on first read and then
 * reused.
 */
using System;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Bluetooth to the Telo failed for good: the alternative set-up instructions, or a call to
    /// support as UserGuideViewModel places it.
    /// </summary>
    public class ConnectionToTeloCrashedViewModel : AppModelViewModelBase
    {
        private DelegateCommand _dialSupportPhoneCommand;
        private DelegateCommand _openActivationSetupUriCommand;

        public ConnectionToTeloCrashedViewModel(IDeviceService deviceService,
                                                INavigationService navigationService,
                                                IPageDialogService pageDialogService,
                                                IAppModel appModel,
                                                ISharedLibraryService sharedLibraryService,
                                                ILoggerService loggerService,
                                                IConfigService configService,
                                                IUserSupportService userSupportService,
                                                IXamarinEssentialsRepository xamarinEssentialsRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            ConfigService = configService;
            UserSupportService = userSupportService;
            XamarinEssentialsRepository = xamarinEssentialsRepository;
        }

        private IConfigService ConfigService { get; }
        private IUserSupportService UserSupportService { get; }
        private IXamarinEssentialsRepository XamarinEssentialsRepository { get; }

        /// <summary>
        /// A getter-only property with an initializer, so one FormattedString instance is built per
        /// view model and bound for the life of the page.
        /// </summary>
        public FormattedString IntroFormattedString { get; } = new FormattedString
        {
            Spans =
            {
                new Span { Text = "Your phone lost its Bluetooth connection to the Telo and " },
                new Span { Text = "could not set it up", FontAttributes = FontAttributes.Bold },
                new Span { Text = "." }
            }
        };

        public DelegateCommand DialSupportPhoneCommand => _dialSupportPhoneCommand ?? (_dialSupportPhoneCommand = new DelegateCommand(DialSupportPhone));

        public DelegateCommand OpenActivationSetupUriCommand => _openActivationSetupUriCommand ?? (_openActivationSetupUriCommand = new DelegateCommand(OpenActivationSetupUri));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConnectionToTeloCrashed;
            base.OnNavigatedTo(parameters);
        }

        private void DialSupportPhone()
        {
            // The try covers both getting the number and placing the call, so a failure in either
            // one reaches the catch.
            try
            {
                XamarinEssentialsRepository.PlacePhoneCall(UserSupportService.GetSupportPhoneNumber());
            }
            catch (Exception ex)
            {
                // The message of the caught exception becomes the dialog text. Showing the dialog
                // also goes through HandleExceptions, like the other actions on this screen.
                LoggerService.HandleExceptions(async () => await DisplayDialog("Can't dial the phone number", ex.Message));
            }
        }

        private void OpenActivationSetupUri()
        {
            // The address goes through the object overload as the single parameter under
            // PARAMETER_KEY. Because ActivationSetupUri is read inside the lambda, any failure
            // while reading it also passes through HandleExceptions. OpenWebPage is pushed, so
            // Back returns here.
            LoggerService.HandleExceptions(async () => await NavigateToUri("OpenWebPage", ConfigService.ActivationSetupUri));
        }
    }
}
