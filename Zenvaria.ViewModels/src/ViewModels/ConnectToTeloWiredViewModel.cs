/*
 * Ethernet version of the set-up carousel. It has three steps, none with a title, and the first is
 * marked optional; the page title is given separately. Its only behavior beyond the carousel base
 * is AfterLastItem, which replaces the navigation stack with one of two configuring screens.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Ethernet set-up steps; Next on the last one goes where a Wi-Fi set-up goes once connected.
    /// </summary>
    public class ConnectToTeloWiredViewModel : CarouselViewModelBase
    {
        public ConnectToTeloWiredViewModel(IDeviceService deviceService,
                                           INavigationService navigationService,
                                           IPageDialogService pageDialogService,
                                           IAppModel appModel,
                                           ISharedLibraryService sharedLibraryService,
                                           ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService, new List<CarouselItem>
            {
                new CarouselItem { SubTitle = "Connect to your router", IsOptional = true, ImageUri = "telo_product" },
                new CarouselItem { SubTitle = "Plug in the power adapter", ImageUri = "telo_light_off" },
                new CarouselItem { SubTitle = "Wait for the status light", ImageUri = "telo_blue" }
            })
        {
        }

        public string PageTitle => "Connect your Telo with an Ethernet cable";

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConnectToTeloWired;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The same choice SelectTeloWifiViewModelBase makes after a Wi-Fi set-up.
        /// </summary>
        protected override async Task AfterLastItem()
        {
            // If the preference stored for ConfiguringTeloViewModel under DefaultOverrideName
            // equals AppPages.ConfiguringTelo, the waiting screen opens; any other value opens
            // ConfiguringTelo itself. Both uris are absolute, so neither the carousel nor the
            // pages before it stay on the stack.
            if (GetNavigationPref<ConfiguringTeloViewModel>(DefaultOverrideName) == AppPages.ConfiguringTelo)
                await NavigateToNewRootUri("/NavigationPage/WaitWhileConfiguringTelo");
            else
                await NavigateToNewRootUri("/NavigationPage/ConfiguringTelo");
        }
    }
}
