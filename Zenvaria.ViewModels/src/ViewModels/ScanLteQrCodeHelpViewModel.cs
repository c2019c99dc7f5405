/*
 * Backs the help page for the LTE QR scan. On arrival it records itself as the current page. Its
 * one command logs the help-icon tap and navigates to the user guide.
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
    public class ScanLteQrCodeHelpViewModel : AppModelViewModelBase
    {
        private DelegateCommand _openUserGuideCommand;

        public ScanLteQrCodeHelpViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
        }

        /// <summary>
        /// Built on first read and cached in the field, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand OpenUserGuideCommand =>
            _openUserGuideCommand ?? (_openUserGuideCommand = new DelegateCommand(OpenUserGuide));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ScanLteQrCodeHelp;

            base.OnNavigatedTo(parameters);
        }

        private void OpenUserGuide()
        {
            // The tap is logged before navigating, so it is recorded even if the navigation then
            // fails.
            LogControlTapping("HELP icon");

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("UserGuide");
            });
        }
    }
}
