/*
 * Sets the current page marker on arrival and offers one command, which logs the tap and then
 * opens the dashboard options page.
 */
using Prism.Commands;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Zenvaria.Interfaces.Repositories;
using Prism.Services;
using Prism.Navigation;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Static tips for a stronger signal. Its only action is opening the dashboard options.
    /// </summary>
    public class LteStatusHelpViewModel : AppModelViewModelBase
    {
        private DelegateCommand _optionsCommand;

        public LteStatusHelpViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(
                deviceService,
                navigationService,
                pageDialogService,
                appModel,
                sharedLibraryService,
                loggerService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.LteStatusHelp;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The command is created on first read and the same instance is returned after that, so
        /// the page always binds to one object.
        /// </summary>
        public DelegateCommand OptionsCommand => _optionsCommand ?? (_optionsCommand = new DelegateCommand(Options));

        private void Options()
        {
            // The tap is logged before navigation starts, so it is recorded even when the
            // navigation then fails inside HandleExceptions.
            LogControlTapping("Options icon");
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("DashboardOptions");
            });
        }
    }
}
