/*
 * Shows a web page whose address arrives as a navigation parameter. OnNavigatedTo copies the
 * address into the bindable Url and logs it through SharedLibraryService before the base
 * navigation logic runs.
 */
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.DataStructures.Enums;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class OpenWebPageViewModel : AppModelViewModelBase
    {
        public OpenWebPageViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
        }

        public string Url
        {
            get { return _url; }
            set
            {
                // An equal value returns early, so setting the same address again raises no change
                // notification.
                if (_url == value)
                { return; }

                _url = value;
                RaisePropertyChanged();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.OpenWebPage;
            // Without the key, Url keeps its previous value and nothing is logged.
            if (parameters.ContainsKey(PARAMETER_KEY))
            {
                // The as cast gives null when the parameter is not a string, so Url can become
                // null here, and that null is still passed to the log call.
                Url = parameters[PARAMETER_KEY] as string;
                SharedLibraryService.LogTelosetupNavigatingToWebSiteUrl(Url);
            }

            base.OnNavigatedTo(parameters);
        }

        private string _url;
    }
}
