/*
 * Base view model that wraps Prism's navigation and dialog services and gives each Prism lifecycle
 * callback an empty virtual body for screens to override. Navigation calls go straight to
 * INavigationService. The object overloads put one value into a new NavigationParameters under
 * PARAMETER_KEY, so a sender and a receiver only have to agree on that one key. The logger and
 * shared library services are stored here for subclasses, and control taps are reported through
 * the shared library service.
 */
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.ViewModels;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    /// <summary>
    /// Navigation, dialogs and the page lifecycle for every screen's view model. A single navigation
    /// parameter travels under PARAMETER_KEY.
    /// </summary>
    public abstract class NavigationViewModelBase : ViewModelBase, INavigationAware, IInitialize, IInitializeAsync, IDestructible, IApplicationLifecycleAware, ILoggerViewModel
    {
        /// <summary>
        /// Any code that sends or reads the single parameter must use this constant; a literal of
        /// another spelling would not find the value.
        /// </summary>
        public const string PARAMETER_KEY = "PARAMETER_KEY";

        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;

        protected NavigationViewModelBase(IDeviceService deviceService,
                                          INavigationService navigationService,
                                          IPageDialogService pageDialogService,
                                          ISharedLibraryService sharedLibraryService,
                                          ILoggerService loggerService) : base(deviceService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            SharedLibraryService = sharedLibraryService;
            LoggerService = loggerService;
        }

        protected ILoggerService LoggerService { get; }

        protected ISharedLibraryService SharedLibraryService { get; }

        public void LogControlTapping(string controlTitle)
        {
            // Only forwards the tap to the shared library service. ConnectToTeloWifiViewModel
            // calls it before doing any Bluetooth work.
            SharedLibraryService.LogControlTapping(controlTitle);
        }

        protected Task NavigateToUri(string uri) => _navigationService.NavigateAsync(uri);

        /// <summary>
        /// Builds a new one-entry NavigationParameters on each call, so no parameters are shared
        /// between navigations.
        /// </summary>
        protected Task NavigateToUri(string uri, object param) =>
            _navigationService.NavigateAsync(uri, new NavigationParameters { { PARAMETER_KEY, param } });

        protected Task NavigateToUri(string uri, NavigationParameters parameters) => _navigationService.NavigateAsync(uri, parameters);

        /// <summary>
        /// The uri should be absolute ("/NavigationPage/..."): the whole stack, popups included, is replaced.
        /// </summary>
        protected Task NavigateToNewRootUri(string uri) => NavigateToUri(uri.StartsWith("/") ? uri : "/" + uri);

        /// <summary>
        /// Adds a leading slash when it is missing, so "NavigationPage/Dashboard" becomes
        /// "/NavigationPage/Dashboard", which Prism treats as absolute. uri must not be null, since
        /// StartsWith is called on it first.
        /// </summary>
        protected Task NavigateToNewRootUri(string uri, object param) => NavigateToUri(uri.StartsWith("/") ? uri : "/" + uri, param);

        protected Task GoBack(INavigationParameters parameters = null) => _navigationService.GoBackAsync(parameters);

        /// <summary>
        /// The single button reads "OK" unless the caller passes other text. The task finishes when
        /// the alert is dismissed.
        /// </summary>
        protected Task DisplayDialog(string title, string message, string cancel = "OK") =>
            _pageDialogService.DisplayAlertAsync(title, message, cancel);

        /// <summary>
        /// Returns the tapped button's text ("Cancel" when cancelled).
        /// </summary>
        protected Task<string> DisplayActionSheet(string title, params string[] buttons) =>
            _pageDialogService.DisplayActionSheetAsync(title, "Cancel", null, buttons);

        /// <summary>
        /// The hooks from INavigationAware, IInitialize, IInitializeAsync, IDestructible and
        /// IApplicationLifecycleAware do nothing here. Screens override only the ones they need.
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }

        public virtual void Initialize(INavigationParameters parameters) { }

        public virtual Task InitializeAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual void Destroy() { }

        /// <summary>
        /// Prism calls OnSleep and OnResume on the view model of the page showing when the app
        /// sleeps or resumes.
        /// </summary>
        public virtual void OnSleep() { }

        public virtual void OnResume() { }
    }
}
