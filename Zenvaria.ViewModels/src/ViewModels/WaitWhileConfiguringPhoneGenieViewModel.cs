/*
 * Backs the page shown while a Base Station finishes configuring. It exposes fixed instruction
 * text and records its page in AppModel when navigated to. Its dashboard command uploads all
 * records through SharedLibraryService, then navigates to the dashboard as a new root.
 */
using System;
using Prism.Commands;
using Prism.Services;
using Prism.Navigation;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.DataStructures.Enums;
using Zenvaria.ViewModels.ViewModels.Base;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class WaitWhileConfiguringPhoneGenieViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Built on each read. The two Environment.NewLine values leave a blank line between the
        /// sentences.
        /// </summary>
        public string Description => "It may take 25-40 minutes until Base Station is ready to be used." + Environment.NewLine + Environment.NewLine + "Wait until the logo on the Base Station lights up with a solid blue.";

        public WaitWhileConfiguringPhoneGenieViewModel(IDeviceService deviceService,
                                                       INavigationService navigationService,
                                                       IPageDialogService pageDialogService,
                                                       IAppModel appModel,
                                                       ISharedLibraryService sharedLibraryService,
                                                       ILoggerService loggerService) : base(deviceService,
                                                                                            navigationService,
                                                                                            pageDialogService,
                                                                                            appModel,
                                                                                            sharedLibraryService,
                                                                                            loggerService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Recorded in the shared AppModel before the base navigation handling runs.
            AppModel.CurrentPage = AppPages.WaitWhileConfiguringPhoneGenie;

            base.OnNavigatedTo(parameters);
        }

        DelegateCommand _goToDashboardCommand;
        public DelegateCommand GoToDashboardCommand => _goToDashboardCommand ?? (_goToDashboardCommand = new DelegateCommand(GoToDashboard));

        private void GoToDashboard()
        {
			// The upload runs synchronously, before and outside HandleExceptions. If it throws,
			// the navigation below never starts and the exception is not handled here.
			SharedLibraryService.UploadAllRecords();

            LoggerService.HandleExceptions(async () =>
            {
                // The path begins with a slash, which makes it an absolute Prism path with
                // Dashboard inside NavigationPage.
                await NavigateToNewRootUri("/NavigationPage/Dashboard");
            });
        }
    }
}
