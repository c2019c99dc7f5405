/*
 * Shows the page for when the Telo could not join the chosen Wi-Fi network, and offers two
 * commands. Try again returns to the network setup, and Read guide opens the user guide. Both run
 * their navigation through the logger's HandleExceptions, so the command returns at once and any
 * navigation error is logged rather than thrown.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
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
    /// The Telo could not join the chosen network: try again from the network list, or read the
    /// guide.
    /// </summary>
    public class ConnectingToTeloWifiFailedViewModel : AppModelViewModelBase
    {
        private DelegateCommand _tryAgainCommand;
        private DelegateCommand _readGuideCommand;

        public ConnectingToTeloWifiFailedViewModel(IDeviceService deviceService,
                                                   INavigationService navigationService,
                                                   IPageDialogService pageDialogService,
                                                   IAppModel appModel,
                                                   ISharedLibraryService sharedLibraryService,
                                                   ILoggerService loggerService,
                                                   IConfigService configService,
                                                   IZenvariaBleConfigService zenvariaBleConfigService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            ConfigService = configService;
            ZenvariaBleConfigService = zenvariaBleConfigService;
        }

        private IConfigService ConfigService { get; }
        private IZenvariaBleConfigService ZenvariaBleConfigService { get; }

        /// <summary>
        /// Built on first read and then cached, so every binding gets the same command instance;
        /// ReadGuideCommand works the same way.
        /// </summary>
        public DelegateCommand TryAgainCommand => _tryAgainCommand ?? (_tryAgainCommand = new DelegateCommand(TryAgain));

        public DelegateCommand ReadGuideCommand => _readGuideCommand ?? (_readGuideCommand = new DelegateCommand(ReadGuide));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ConnectingToTeloWifiFailed;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// This page replaced the page the Wi-Fi was set from ("../"): the password page of a
        /// secured network, with the network list below it, or the list itself for an open one.
        /// </summary>
        private void TryAgain()
        {
            // HandleExceptions does not await the work, so TryAgain returns before the navigation
            // finishes.
            LoggerService.HandleExceptions(async () =>
            {
                // With no selected connection, the null check makes this false, so the app goes to
                // the network list as it would for an open network.
                if (ZenvariaBleConfigService.SelectedTeloWifiConnection?.SecurityUI == true)
                    await GoBack();
                else
                    await NavigateToUri("../ChooseWifiFromTelo");
            });
        }

        private void ReadGuide()
        {
            // Navigates to the OpenWebPage page, passing the configured user guide URI as the
            // parameter to show.
            LoggerService.HandleExceptions(async () => await NavigateToUri("OpenWebPage", ConfigService.UserGuideUri));
        }
    }
}
