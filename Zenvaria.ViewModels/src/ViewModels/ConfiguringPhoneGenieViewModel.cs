/*
 * Holds two almost identical final setup screens, one for the base station and one for the Telo,
 * each recording its page on arrival and offering finish and back commands. Finishing uploads
 * records, stamps the installation time on AppModel, and then makes the dashboard the navigation
 * root. Back also resets the root, to an earlier setup page, instead of popping. The two classes
 * differ only in their Description text, their CurrentPage value and their back target, and both
 * create their commands lazily and cache them.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Final status-light check for the base station; the user either finishes to the dashboard or
    /// goes back to the LTE connection screen.
    /// </summary>
    public class ConfiguringPhoneGenieViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Null until GoToDashboardCommand is first read, then reused for every later read.
        /// </summary>
        private DelegateCommand _goToDashboardCommand;
        private DelegateCommand _goBackCommand;        
        public ConfiguringPhoneGenieViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(
            deviceService,
            navigationService,
            pageDialogService,
            appModel,
            sharedLibraryService,
            loggerService)
        {
        }

        #region Public Properties
        /// <summary>
        /// The text is constant, so it needs no change notification.
        /// </summary>
        public string Description => "Please look at the Base Station. Let us know if the status light is on, so we can guide you forward.";
        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods


        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The page is recorded before base.OnNavigatedTo runs.
            AppModel.CurrentPage = AppPages.ConfiguringPhoneGenie;
            base.OnNavigatedTo(parameters);
        }
        #endregion ViewModelLifecycleMethods

        #region Command Methods
        /// <summary>
        /// The ?? assignment builds the command only once, so every binding gets the same instance.
        /// </summary>
        public DelegateCommand GoToDashboardCommand =>
            _goToDashboardCommand ?? (_goToDashboardCommand = new DelegateCommand(GoToDashboard));

        public DelegateCommand GoBackCommand =>
            _goBackCommand ?? (_goBackCommand = new DelegateCommand(GoBack));
        #endregion Command Methods

        #endregion Public Methods

        #region Private Properties
        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides
        #endregion Overrides

        #region Private Methods
        /// <summary>
        /// Records are uploaded and the install time is stamped in UTC before navigating, and the
        /// dashboard replaces the navigation stack so Back cannot return into setup.
        /// </summary>
        private void GoToDashboard()
        {
            // This runs before the timestamp and navigation, and its result is not inspected here.
            SharedLibraryService.UploadAllRecords();
            // UTC keeps the stored time independent of the device's time zone.
            AppModel.TeloInstallationTimeStamp = DateTime.UtcNow;
            // Only the navigation is wrapped; the upload and timestamp lines above run outside the
            // logger handler.
            LoggerService.HandleExceptions(async () =>
            {
                // The leading slash makes this an absolute Prism path, so the stack is rebuilt as
                // NavigationPage with Dashboard inside.
                await NavigateToNewRootUri("/NavigationPage/Dashboard");
            });
        }

        /// <summary>
        /// A new root replaces the stack rather than popping, so the earlier setup pages are
        /// discarded.
        /// </summary>
        private void GoBack()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // Returns to the LTE connection screen as the only page under NavigationPage.
                await NavigateToNewRootUri("/NavigationPage/ConnectToTeloLte");
            });
        }
        #endregion Private Methods
    }
    /// <summary>
    /// Same as ConfiguringPhoneGenieViewModel but for the Telo, and Back returns to the connection
    /// type choice.
    /// </summary>
    public class ConfiguringTeloViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Null until GoToDashboardCommand is first read, then cached.
        /// </summary>
        private DelegateCommand _goToDashboardCommand;
        private DelegateCommand _goBackCommand;        
        public ConfiguringTeloViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(
            deviceService,
            navigationService,
            pageDialogService,
            appModel,
            sharedLibraryService,
            loggerService)
        {
        }

        #region Public Properties
        /// <summary>
        /// Differs from the base-station text only in the device it names.
        /// </summary>
        public string Description => "Please look at the Telo. Let us know if the status light is on, so we can guide you forward.";
        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods


        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A page value distinct from ConfiguringPhoneGenie, so AppModel can tell the two
            // screens apart.
            AppModel.CurrentPage = AppPages.ConfiguringTelo;
            base.OnNavigatedTo(parameters);
        }
        #endregion ViewModelLifecycleMethods

        #region Command Methods
        public DelegateCommand GoToDashboardCommand =>
            _goToDashboardCommand ?? (_goToDashboardCommand = new DelegateCommand(GoToDashboard));

        public DelegateCommand GoBackCommand =>
            _goBackCommand ?? (_goBackCommand = new DelegateCommand(GoBack));
        #endregion Command Methods

        #endregion Public Methods

        #region Private Properties
        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides
        #endregion Overrides

        #region Private Methods
        /// <summary>
        /// Upload and timestamp come first, then the dashboard becomes the new root.
        /// </summary>
        private void GoToDashboard()
        {
            // The same order as the base-station screen: upload, stamp, then navigate.
            SharedLibraryService.UploadAllRecords();
            AppModel.TeloInstallationTimeStamp = DateTime.UtcNow;
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToNewRootUri("/NavigationPage/Dashboard");
            });
        }

        /// <summary>
        /// Rebuilds the stack with TeloConnectionType as its only page, which is the screen
        /// ChooseProductFeaturesViewModel opens when the user accepts.
        /// </summary>
        private void GoBack()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // An absolute path, so the pages between the connection type choice and this
                // screen are discarded rather than popped.
                await NavigateToNewRootUri("/NavigationPage/TeloConnectionType");
            });
        }
        #endregion Private Methods
    }
}
