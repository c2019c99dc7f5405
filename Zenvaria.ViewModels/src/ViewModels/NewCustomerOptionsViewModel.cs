/*
 * Offers a new customer four starting choices as bindable commands. Three of them follow the same
 * steps in the same order: reset the saved navigation preferences, reset the product features in
 * the shared AppModel.ActivationInfo, send one analytics event labelled with the choice, then
 * navigate to the first page of that flow. The fourth only opens the market page. Clearing the
 * features before adding any keeps features from an earlier choice out of the new one.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class NewCustomerOptionsViewModel : VerifyTeloIsConnectedViewModelBase
    {
        public NewCustomerOptionsViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            IAnalyticRepository analyticRepository,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, userDialogRepository, zenvariaBleStatusService, sharedLibraryService, loggerService)
        {
            AnalyticRepository = analyticRepository;
        }

        /// <summary>
        /// Each command is built on first read and cached in its backing field, so the view gets
        /// the same instance every time; the other three command properties work the same way.
        /// </summary>
        public DelegateCommand ActivateNewTeloCommand =>
            _activateNewTeloCommand ?? (_activateNewTeloCommand = new DelegateCommand(ActivateNewTelo));

        public DelegateCommand ActivatePhoneGenieCommand =>
            _activatePhoneGenieCommand ?? (_activatePhoneGenieCommand = new DelegateCommand(ActivatePhoneGenie));

        public DelegateCommand ActivateTelo4GCommand =>
            _activateTelo4GCommand ?? (_activateTelo4GCommand = new DelegateCommand(ActivateTelo4G));

        public DelegateCommand BrowseWhatZenvariaHasToOfferCommand =>
            _browseWhatZenvariaHasToOfferCommand ?? (_browseWhatZenvariaHasToOfferCommand = new DelegateCommand(BrowseWhatZenvariaHasToOffer));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Records this page as current in the shared AppModel before the base navigation logic
            // runs.
            AppModel.CurrentPage = AppPages.NewCustomerOptions;
            base.OnNavigatedTo(parameters);
        }

        private IAnalyticRepository AnalyticRepository { get; }

        private void ActivateNewTelo()
        {
            // The reset comes before the features change, as in the other two activation commands,
            // so every new-product flow starts from the same point.
            NavigationPreferencesViewModelBase.ResetNavigationPreferences();
            // Only clears the features, so this flow starts with an empty feature set, unlike
            // ActivatePhoneGenie and ActivateTelo4G, which add to it.
            AppModel.ActivationInfo.ClearProductFeatures();
            // All three product choices send the same event name; the second argument is the only
            // thing that tells them apart.
            AnalyticRepository.SendEvent("ZenvariaSelectedNewProduct", "Telo");
            LoggerService.HandleExceptions(async () => { await NavigateToUri("ChooseTeloType"); });
        }

        /// <summary>
        /// The Base Station's code is typed in; with the Phone Genie feature the card page then
        /// leads on to the 4G adapter.
        /// </summary>
        private void ActivatePhoneGenie()
        {
            NavigationPreferencesViewModelBase.ResetNavigationPreferences();
            // ClearProductFeatures returns an object that takes chained AddFeature calls, so one
            // expression clears the set and then adds the PhoneGenie feature.
            AppModel.ActivationInfo.ClearProductFeatures().AddFeature(ProductFeaturesEnum.PhoneGenie);
            AnalyticRepository.SendEvent("ZenvariaSelectedNewProduct", "PhoneGenie");
            LoggerService.HandleExceptions(async () => { await NavigateToUri("GenieQrCodeNotWorking"); });
        }

        /// <summary>
        /// A Telo Air 2 with the 4G adapter: the Telo's activation, with the adapter already chosen
        /// on ChooseProductFeatures.
        /// </summary>
        private void ActivateTelo4G()
        {
            NavigationPreferencesViewModelBase.ResetNavigationPreferences();
            // Two AddFeature calls are chained, so this flow carries both TeloAir2 and
            // GtcLteAdapter after the clear.
            AppModel.ActivationInfo.ClearProductFeatures().AddFeature(ProductFeaturesEnum.TeloAir2).AddFeature(ProductFeaturesEnum.GtcLteAdapter);
            AnalyticRepository.SendEvent("ZenvariaSelectedNewProduct", "Telo4G");
            // Apart from the features, only the analytics label and the target page differ from
            // the other activation commands.
            LoggerService.HandleExceptions(async () => { await NavigateToUri("GetNearbyTeloAir2"); });
        }

        private void BrowseWhatZenvariaHasToOffer()
        {
            // Browsing resets no preferences or features and sends no analytics event, so any
            // activation state in AppModel is left as it was.
            LoggerService.HandleExceptions(async () => { await NavigateToUri("ZenvariaMarket"); });
        }

        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        private DelegateCommand _activateNewTeloCommand;
        private DelegateCommand _browseWhatZenvariaHasToOfferCommand;
        private DelegateCommand _activatePhoneGenieCommand;
        private DelegateCommand _activateTelo4GCommand;

    }
}
