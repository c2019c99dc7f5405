/*
 * Handles the first rating prompt with three commands, each run through
 * LoggerService.HandleExceptions. The five-star command first leaves the prompt. It then either
 * asks the platform for a native review on iOS or opens the in-app rating popup on other systems.
 * The issues command resets the navigation stack to the user guide, and the dismiss command simply
 * goes back. CurrentPage is updated after the base navigation handler has run.
 */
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
    /// <summary>
    /// First rating prompt: the five-star choice uses the native review request on iOS and the
    /// in-app rating popup elsewhere.
    /// </summary>
    public class ZenvariaRateUsPromptPopupViewModel : NavigationViewModelBase
    {
        public ZenvariaRateUsPromptPopupViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            ISystemInfoRepository systemInfoRepository,
            IStoreReviewRepository storeReviewRepository
            ) : base(deviceService, navigationService, pageDialogService, sharedLibraryService, loggerService)
        {
            // AppModel is kept here because the base constructor call does not receive it.
            AppModel = appModel;
            SystemInfoRepository = systemInfoRepository;
            StoreReviewRepository = storeReviewRepository;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.ZenvariaRateUsPromptPopup;
        }

        public DelegateCommand FiveStarsCommand =>
            _fiveStarsCommand ?? (_fiveStarsCommand = new DelegateCommand(FiveStars));
        public DelegateCommand ImHavingIssuesCommand =>
            _imHavingIssuesCommand ?? (_imHavingIssuesCommand = new DelegateCommand(ImHavingIssues));
        public DelegateCommand NotNowCommand =>
            _notNowCommand ?? (_notNowCommand = new DelegateCommand(NotNow));

        private IAppModel AppModel { get; }
        private ISystemInfoRepository SystemInfoRepository { get; }
        private IStoreReviewRepository StoreReviewRepository { get; }

        private void FiveStars()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // Closes this prompt before branching, so the Android popup is pushed from the
                // previous page and not stacked on top of this one.
                await GoBack();
                // Any OS value other than IOS takes the else branch to the in-app popup.
                if (SystemInfoRepository.GetOsType() == OsTypeEnum.IOS)
                {
                    // RequestReview takes no store id, unlike OpenStoreReviewPage in
                    // ZenvariaRateUsPopupViewModel, which needs an App Store id or a bundle id.
                    StoreReviewRepository.RequestReview();
                }
                else
                {
                    // The URI is relative, so the popup is pushed onto whichever page GoBack
                    // returned to. ZenvariaRateUsPopupViewModel then sends ratings of 4 or 5 to
                    // the store.
                    await NavigateToUri("ZenvariaRateUsPopup");
                }
            });
        }

        private void ImHavingIssues()
        {
            // Replaces the whole navigation stack, so Back cannot return to the prompt.
            LoggerService.HandleExceptions(async () => { await NavigateToNewRootUri("/NavigationPage/Dashboard/DashboardOptions/UserGuide"); });
        }

        private void NotNow()
        {
            // This only pops the prompt and leaves the page beneath it in place, unlike
            // ImHavingIssues, which replaces the whole stack.
            LoggerService.HandleExceptions(async () => { await GoBack(); });
        }

        private DelegateCommand _fiveStarsCommand;
        private DelegateCommand _imHavingIssuesCommand;
        private DelegateCommand _notNowCommand;
    }
}
