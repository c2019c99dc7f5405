/*
 * Handles a rate-us popup. RateUsCommand takes the chosen rating as its command parameter: high
 * ratings go to the dashboard and then the platform's store review page, low ratings go to the
 * user guide. NotNowCommand just goes back. The store identifier comes from IConfigService and is
 * chosen by the OS type reported by ISystemInfoRepository.
 */
using System;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ZenvariaRateUsPopupViewModel : NavigationViewModelBase
    {
        public ZenvariaRateUsPopupViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            IStoreReviewRepository storeReviewRepository,
            IConfigService configService,
            ISystemInfoRepository systemInfoRepository)
            : base(deviceService, navigationService, pageDialogService, sharedLibraryService, loggerService)
        {
            AppModel = appModel;
            StoreReviewRepository = storeReviewRepository;
            ConfigService = configService;
            SystemInfoRepository = systemInfoRepository;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.ZenvariaRateUsPopup;
        }

        /// <summary>
        /// Typed as object because the rating arrives as a raw command parameter; RateUs checks its
        /// type.
        /// </summary>
        public DelegateCommand<object> RateUsCommand =>
            _rateUsCommand ?? (_rateUsCommand = new DelegateCommand<object>(RateUs));
        public DelegateCommand NotNowCommand =>
            _notNowCommand ?? (_notNowCommand = new DelegateCommand(NotNow));

        private IStoreReviewRepository StoreReviewRepository { get; }
        private IAppModel AppModel { get; }
        private IConfigService ConfigService { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }

        private void RateUs(object rating)
        {
            // Only a boxed int is accepted; null, a number in text form or any other type makes
            // the command do nothing.
            if (rating is int ratingValue)
            {
                LoggerService.HandleExceptions(async () =>
                {
                    // Ratings above 3 count as positive: 4 or 5 takes this branch, while 3 or
                    // less, including zero or negative values, goes to the user guide.
                    if (ratingValue > 3)
                    {
                        // The absolute URI replaces the whole stack before the review page opens,
                        // so the popup is no longer in the stack when the user comes back.
                        await NavigateToNewRootUri("/NavigationPage/Dashboard");
                        // iOS gets ConfigService.AppStoreId, and every other OS type gets
                        // AppBundleId.
                        if (SystemInfoRepository.GetOsType() == OsTypeEnum.IOS)
                        {
                            StoreReviewRepository.OpenStoreReviewPage(ConfigService.AppStoreId);
                        }
                        else
                        {
                            StoreReviewRepository.OpenStoreReviewPage(ConfigService.AppBundleId);
                        }
                    }
                    else
                    { await NavigateToNewRootUri("/NavigationPage/Dashboard/DashboardOptions/UserGuide"); }
                });
            }
        }

        private void NotNow()
        {
            // Declining goes back without recording a rating or opening any other page.
            LoggerService.HandleExceptions(async () => { await GoBack(); });
        }

        /// <summary>
        /// Backing field for RateUsCommand, created on first read.
        /// </summary>
        private DelegateCommand<object> _rateUsCommand;
        private DelegateCommand _notNowCommand;
    }
}
