/*
 * Gives derived page view models the shared IAppModel, which holds app-wide state such as the
 * current page and activation info. The constructor keeps the model and passes every other service
 * straight to the navigation-preferences base.
 */
using Prism.Services;
using Prism.Navigation;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
	public class AppModelViewModelBase : NavigationPreferencesViewModelBase
	{
        /// <summary>
        /// Set once in the constructor and never replaced, so every derived view model works on the
        /// instance that was injected.
        /// </summary>
        protected IAppModel AppModel { get; }

        protected AppModelViewModelBase(IDeviceService deviceService,
                                        INavigationService navigationService,
                                        IPageDialogService pageDialogService,
                                        IAppModel appModel,
                                        ISharedLibraryService sharedLibraryService,
                                        ILoggerService loggerService) : base(deviceService, navigationService, pageDialogService, sharedLibraryService, loggerService)
        {
            AppModel = appModel;
        }
	}
}
