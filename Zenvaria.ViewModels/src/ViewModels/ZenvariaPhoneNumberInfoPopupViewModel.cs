/*
 * Backs an information popup. On arrival it records itself as the current page in the shared
 * AppModel, and its one dismiss command goes back one page.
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
    public class ZenvariaPhoneNumberInfoPopupViewModel : NavigationViewModelBase
    {
        public ZenvariaPhoneNumberInfoPopupViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, sharedLibraryService, loggerService)
        {
            // NavigationViewModelBase is not given the AppModel, so this class keeps its own
            // reference in order to set CurrentPage.
            AppModel = appModel;
        }

        public DelegateCommand DismissPopupCommand =>
            _dismissPopupCommand ?? (_dismissPopupCommand = new DelegateCommand(DismissPopup));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Here the base runs first and CurrentPage is set afterwards.
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.ZenvariaPhoneNumberInfoPopup;
        }

        private IAppModel AppModel { get; }

        /// <summary>
        /// Created on the first read of DismissPopupCommand and reused after that.
        /// </summary>
        private DelegateCommand _dismissPopupCommand;

        private void DismissPopup()
        {
            // Dismissing only navigates back; no parameter is passed to the page below.
            LoggerService.HandleExceptions(async () => { await GoBack(); });
        }
    }
}
