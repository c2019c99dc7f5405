/*
 * Shows the market web page. OnNavigatedTo asks IZenvariaMarketRepository for the address, sets
 * the bindable Url and logs it. The base navigation logic runs without waiting for that request.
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
    public class ZenvariaMarketViewModel : AppModelViewModelBase
    {
        public ZenvariaMarketViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            IZenvariaMarketRepository zenvariaMarketRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            ZenvariaMarketRepository = zenvariaMarketRepository;
        }

        public string Url
        {
            get { return _url; }
            set
            {
                // An equal address returns early and raises no change event.
                if (_url == value)
                { return; }

                _url = value;
                RaisePropertyChanged();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ZenvariaMarket;
            LoggerService.HandleExceptions(async () =>
            {
                // The address is assigned when the request completes, and the Url setter's change
                // event is how the view learns of it.
                Url = await ZenvariaMarketRepository.GetZenvariaMarketAsync();
                SharedLibraryService.LogTelosetupNavigatingToWebSiteUrl(Url);
            });

            // Called right after the request starts, so the base logic does not depend on the
            // address having arrived.
            base.OnNavigatedTo(parameters);
        }

        private string _url;
        private IZenvariaMarketRepository ZenvariaMarketRepository { get; }
    }
}
