/*
 * Sends the Wi-Fi network and password chosen earlier, held by the BLE config service, to the Telo
 * through the BLE status service when the user proceeds, with a cancellable progress dialog shown
 * meanwhile. The async sequence runs inside LoggerService.HandleExceptions. The outcome picks the
 * next page: success logs the change and resets navigation to a configuring page, failure records
 * an analytics error and opens the failure page.
 */
using System;
using System.Threading;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Tutorials.Telo {
    public class SelectTeloWifiViewModelBase : PersistentSettingsViewModelBase {
        public SelectTeloWifiViewModelBase (IDeviceService deviceService,
                                            IZenvariaBleConfigService zenvariaBleConfigService,
                                            INavigationService navigationService,
                                            IPageDialogService pageDialogService,
                                            IAppModel appModel,
                                            IUserDialogRepository userDialogRepository,
                                            IZenvariaBleStatusService zenvariaBleStatusService,
                                            IAnalyticRepository analyticRepository,
                                            ILoggerService loggerService,
                                            ISharedLibraryService sharedLibraryService)
            : base (deviceService, navigationService,
                    pageDialogService, appModel, loggerService, sharedLibraryService) {
            UserDialogRepository = userDialogRepository;
            ZenvariaBleStatusService = zenvariaBleStatusService;
            ZenvariaBleConfigService = zenvariaBleConfigService;
            AnalyticRepository = analyticRepository;
        }

        protected IZenvariaBleConfigService ZenvariaBleConfigService { get; }
        protected IUserDialogRepository UserDialogRepository { get; }
        protected IZenvariaBleStatusService ZenvariaBleStatusService { get; }
        /// <summary>
        /// Private, unlike the other services, and used only to report the failure case below.
        /// </summary>
        IAnalyticRepository AnalyticRepository { get; }

        protected override void PersistSettings () {
            LoggerService.HandleExceptions (async () => {
                bool? success;
                // One token source serves both the progress dialog and SetWifi, and it is disposed
                // when the lambda ends.
                using var cts = new CancellationTokenSource ();

                // Leaving this block disposes the progress dialog, so it is closed before any
                // navigation below runs.
                using (UserDialogRepository.Progress (cts, "Connecting your Telo to your Wi-Fi network")) {
                    SharedLibraryService.LogTelosetupWiFiChanging (ZenvariaBleConfigService.SelectedTeloWifiConnection.Ssid);
                    success = await ZenvariaBleStatusService.SetWifi (ZenvariaBleConfigService.SelectedTeloWifiConnection, ZenvariaBleConfigService.SelectedWifiPassword, cts.Token);
                }

                // SetWifi gives a nullable result: true and false each lead to a page, while null
                // does nothing and the user stays here.
                if (success.HasValue) {
                    if (success.Value) {
                        SharedLibraryService.LogTelosetupWiFiChanged (ZenvariaBleConfigService.SelectedTeloWifiConnection.Ssid);

                        // When the navigation preference for the configuring step names the
                        // ConfiguringTelo page, the flow goes to the waiting page instead; any
                        // other preference leads to ConfiguringTelo.
                        var navPref = this.GetNavigationPref<ConfiguringTeloViewModel> (DefaultOverrideName);
                        if (navPref == AppPages.ConfiguringTelo) {
                            await NavigateToNewRootUri ("NavigationPage/WaitWhileConfiguringTelo");
                        } else {
                            await NavigateToNewRootUri ("NavigationPage/ConfiguringTelo");
                        }

                    } else {  //Dismiss progress diag and goto fail screen
                        AnalyticRepository.SendErrorCategory ("ZenvariaWiFiSetup_RetryScreen", null);
                        // The leading "../" replaces this page with the failure page instead of
                        // stacking the failure page on top.
                        await NavigateToUri ("../ConnectingToTeloWifiFailed");
                    }
                }
            });
        }
    }
}
