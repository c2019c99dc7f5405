using System.Collections.Generic;
using System.Threading.Tasks;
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
    /// 4G adapter set-up steps after its plan is active; Next on the last one goes to the Base
    /// Station's configuring screen.
    /// </summary>
    public class ConnectToTeloLteViewModel : CarouselViewModelBase
    {
        public ConnectToTeloLteViewModel(IDeviceService deviceService,
                                         INavigationService navigationService,
                                         IPageDialogService pageDialogService,
                                         IAppModel appModel,
                                         ISharedLibraryService sharedLibraryService,
                                         ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService, new List<CarouselItem>
            {
                new CarouselItem { Title = "Plug in the 4G adapter", SubTitle = "Connect the 4G adapter to the USB port of your Base Station.", ImageUri = "telo_4g_adapter" },
                new CarouselItem { Title = "Wait for the signal", SubTitle = "The adapter's light blinks green while it searches and turns solid green or blue once connected.", ImageUri = "green_4g_adapter" },
                new CarouselItem { Title = "Find a better spot", SubTitle = "If the light keeps blinking, move the adapter closer to a window.", ImageUri = "blinking_green_4g_adapter", IsOptional = true }
            })
        {
        }

        public DelegateCommand NextCommand => NextCarouselViewCommand;

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConnectToTeloLte;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// From the dashboard's "activate 4G adapter" (its preference) the waiting screen, otherwise
        /// the status light check that ends the activation; as SelectTeloWifiViewModelBase does for
        /// the Telo.
        /// </summary>
        protected override async Task AfterLastItem()
        {
            if (GetNavigationPref<ConfiguringPhoneGenieViewModel>(DefaultOverrideName) == AppPages.ConfiguringPhoneGenie)
                await NavigateToNewRootUri("/NavigationPage/WaitWhileConfiguringPhoneGenie");
            else
                await NavigateToNewRootUri("/NavigationPage/ConfiguringPhoneGenie");
        }
    }
}
