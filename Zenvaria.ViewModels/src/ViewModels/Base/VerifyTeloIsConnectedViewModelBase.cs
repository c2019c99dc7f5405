/*
 * Base view model that checks whether the Telo can be reached before it navigates to a requested
 * page, and redirects when it can't. The checks run in a fixed order. An unresolvable BLE error on
 * a BLE-capable device goes to ConnectionToTeloCrashed. An invalid or unknown device goes to
 * ChooseTeloType, and a TeloStatus or LteStatus preference is saved so that
 * VerifyTeloDeviceIdViewModelBase can route on once a code is verified. A BLE-capable device that
 * isn't reachable goes to ConnectToTeloWifi. In every other case the app goes to the requested
 * page.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    public class VerifyTeloIsConnectedViewModelBase : AppModelViewModelBase
    {
        #region constructor

        public VerifyTeloIsConnectedViewModelBase(IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService) :
            base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            UserDialogRepository = userDialogRepository;
            ZenvariaBleStatusService = zenvariaBleStatusService;
        }

        #endregion

        #region private/protected members

        protected async Task VerifyTeloIsConnectedBeforeNavigating(string destinationUri)
        {
            var canCommunicateOverBle = AppModel.ActivationInfo.CanCommunicateOverBle();
            using var cancelSource = new CancellationTokenSource();
            // The cached validity is the starting value. The live IsTeloAvailable check runs only
            // when it is true. For example, with a BLE-capable device, a false value and
            // destination "TeloStatus", the app goes to ConnectToTeloWifi and the preference is
            // saved.
            bool? isTeloConnected = ZenvariaBleStatusService.ActivationCodeIsValid();

            if (ZenvariaBleStatusService.UnresolvableErrorHappened && canCommunicateOverBle)
            {
                await NavigateToUri("ConnectionToTeloCrashed");
                return;
            }

            var targetUri = destinationUri;
            if (!AppModel.ActivationInfo.DeviceCode.IsValidDeviceCode() ||
                AppModel.ActivationInfo.HasUnknownTeloDevice())
            {
                targetUri = "ChooseTeloType";

                // Destinations other than these two save no preference and just end on
                // ChooseTeloType.
                switch (destinationUri)
                {
                    case "LteStatus":
                        SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.LteStatus, DefaultOverrideName);
                        break;

                    case "TeloStatus":
                        SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.TeloStatus, DefaultOverrideName);
                        break;
                }

                await NavigateToUri(targetUri);
                return;
            }

            // A device that can't use BLE skips the reachability check and goes to the destination
            // unchanged.
            if (canCommunicateOverBle)
            {
                if (isTeloConnected == true)
                {
                    using (UserDialogRepository.Progress(cancelSource, "Connecting to Telo Air 2"))
                    {
                        isTeloConnected = await ZenvariaBleStatusService.IsTeloAvailable(cancelSource.Token);
                    }
                }

                if (!await ZenvariaBleStatusService.IsBluetoothEnabled() || isTeloConnected != true)
                {
                    targetUri = "ConnectToTeloWifi";
                    if (destinationUri == "TeloStatus")
                    {
                        // BLE adapter couldn't connect to Telo. Navigate to the "Connect to Telo Wifi Network"
                        // screen and then route from there to the Telo Status page.
                        SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.TeloStatus, DefaultOverrideName);
                    }
                }
            }

            await NavigateToUri(targetUri);
        }

        protected IUserDialogRepository UserDialogRepository { get; }
        protected IZenvariaBleStatusService ZenvariaBleStatusService { get; }

        #endregion
    }
}
