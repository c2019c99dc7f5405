/*
 * View model for a static guide page: on each navigation to it, it records itself as the current
 * page in AppModel and then runs the base handling.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class GuideToStatusLightsViewModel : AppModelViewModelBase
    {
        public GuideToStatusLightsViewModel(IDeviceService deviceService,
            INavigationService navigationService, IPageDialogService pageDialogService, IAppModel appModel, ISharedLibraryService sharedLibraryService, ILoggerService loggerService) : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Set before the base call so the base handling sees this page as current.
            AppModel.CurrentPage = AppPages.GuideToStatusLights;
            
            base.OnNavigatedTo(parameters);
        }
    }
}
