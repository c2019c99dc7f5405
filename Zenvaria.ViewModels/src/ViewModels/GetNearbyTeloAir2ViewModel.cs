/*
 * Asks the user to bring the device nearby, then routes to the next QR step. Continuing picks the
 * manual code-entry page or the scanner based on AppModel.HasNoCamera, and the not-around command
 * navigates back.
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
    public class GetNearbyTeloAir2ViewModel : PersistentSettingsViewModelBase
    {
        private DelegateCommand _notAroundCommand;

        public GetNearbyTeloAir2ViewModel(
            IDeviceService deviceService, 
            INavigationService navigationService, 
            IPageDialogService pageDialogService, 
            IAppModel appModel, 
            ISharedLibraryService sharedLibraryService, 
            ILoggerService loggerService
            ) : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
        {
        }

        public DelegateCommand NotAroundCommand =>
            _notAroundCommand ?? (_notAroundCommand = new DelegateCommand(NotAround));
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.GetNearbyTeloAir2;

            base.OnNavigatedTo(parameters);
        }

        protected override void PersistSettings()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // Without a camera the scanner cannot be used, so the user is sent to the manual
                // code-entry page.
                if (AppModel.HasNoCamera)
                {
                    await NavigateToUri(PageNames.QrCodeNotWorking);
                }
                else
                {
                    await NavigateToUri(PageNames.ScanQrCode);
                }
            });

            // The base step is called after the navigation lambda is handed to HandleExceptions.
            base.PersistSettings();
        }

        private void NotAround()
        {
            // Going back is also wrapped in HandleExceptions, like every other navigation in these
            // view models.
            LoggerService.HandleExceptions(async () =>
            {
                await GoBack();
            });
        }
    }
}
