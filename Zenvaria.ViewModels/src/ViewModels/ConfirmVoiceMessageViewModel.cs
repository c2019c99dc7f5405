/*
 * Asks whether the welcome voice message was heard. One command replaces the whole stack with the
 * dashboard; the other pushes the user guide on top of this page. Both navigations run through
 * LoggerService.HandleExceptions. OnNavigatedTo records this page in AppModel.CurrentPage before
 * calling the base.
 */
using Zenvaria.DataStructures.Enums;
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
    /// Asks whether the welcome voice message played: yes ends the setup on the dashboard, no opens
    /// the help guide.
    /// </summary>
    public class ConfirmVoiceMessageViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Both commands are created on first read and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        private DelegateCommand _goToDashboardCommand;
        private DelegateCommand _goToHelpGuideCommand;

        public ConfirmVoiceMessageViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
        }

        public string Description => "Pick up a phone connected to your Telo. You should hear the 'Welcome to Zenvaria!' voice message.";

        public DelegateCommand GoToDashboardCommand =>
            _goToDashboardCommand ?? (_goToDashboardCommand = new DelegateCommand(GoToDashboard));

        public DelegateCommand GoToHelpGuideCommand =>
            _goToHelpGuideCommand ?? (_goToHelpGuideCommand = new DelegateCommand(GoToHelpGuide));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConfirmVoiceMessage;
            base.OnNavigatedTo(parameters);
        }

        private void GoToDashboard()
        {
            // The absolute uri drops the set-up pages from the stack, so Back cannot return to
            // this question.
            LoggerService.HandleExceptions(async () => await NavigateToNewRootUri("/NavigationPage/Dashboard"));
        }

        private void GoToHelpGuide()
        {
            // The relative uri pushes the guide on top of this page, so Back comes back to the
            // question.
            LoggerService.HandleExceptions(async () => await NavigateToUri("UserGuide"));
        }
    }
}
