/*
 * Lets the user pick how the device connects, over Wi-Fi or Ethernet, and opens the matching setup
 * page. InitializeAsync shows the Wi-Fi button only when the activation info reports that the
 * device can communicate over BLE. The Wi-Fi path first requires location permission. It then
 * either starts the BLE status service and searches for the device, or goes through the Bluetooth
 * permission page with ConnectToTeloWifi set as that page's navigation preference. The Ethernet
 * path clears the activation code on the BLE status service before opening the wired setup page.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
  public class TeloConnectionTypeViewModel : AppModelViewModelBase
  {
    public TeloConnectionTypeViewModel(IDeviceService deviceService,
                                       INavigationService navigationService,
                                       IPageDialogService pageDialogService,
                                       IAppModel appModel,
                                       ISharedLibraryService sharedLibraryService,
                                       ILoggerService loggerService,
                                       IUserPermissionService userPermissionService,
                                       IUserPermissionRepository userPermissionRepository,
                                       IZenvariaBleStatusService zenvariaBleStatusService) : base(deviceService,
                                                                                          navigationService,
                                                                                          pageDialogService,
                                                                                          appModel,
                                                                                          sharedLibraryService,
                                                                                          loggerService)
    {
      UserPermissionService = userPermissionService;
      UserPermissionRepository = userPermissionRepository;
      ZenvariaBleStatusService = zenvariaBleStatusService;
    }

    private IUserPermissionService UserPermissionService { get; }
    private IUserPermissionRepository UserPermissionRepository { get; }
    private IZenvariaBleStatusService ZenvariaBleStatusService { get; }


    private bool _isUseWiFiButtonVisible;
    public bool IsUseWiFiButtonVisible
    {
      get => _isUseWiFiButtonVisible;
      set
      {
        if (_isUseWiFiButtonVisible == value)
          return;

        _isUseWiFiButtonVisible = value;
        RaisePropertyChanged(nameof(IsUseWiFiButtonVisible));
      }
    }

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
      AppModel.CurrentPage = AppPages.TeloConnectionType;
      base.OnNavigatedTo(parameters);
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
      // Evaluated once per initialization, so the button does not follow later changes to the
      // activation info.
      IsUseWiFiButtonVisible = AppModel.ActivationInfo.CanCommunicateOverBle();

      await base.InitializeAsync(parameters);
    }

    public DelegateCommand UseWifiNetworkCommand => _useWifiNetworkCommand ?? (_useWifiNetworkCommand = new DelegateCommand(UseWifiNetwork));
    private DelegateCommand _useWifiNetworkCommand;

    public DelegateCommand UseEthernetConnectionCommand => _useEthernetConnectionCommand ?? (_useEthernetConnectionCommand = new DelegateCommand(UseEthernetConnection));
    private DelegateCommand _useEthernetConnectionCommand;

    private void UseWifiNetwork()
    {
      LoggerService.HandleExceptions(async () =>
      {
        // A denied location permission ends the command with no navigation.
        if (!await UserPermissionService.GetLocationPermissionAsync())
          return;

        if (UserPermissionRepository.BluetoothPermissionGranted())
        {
          // Listening is awaited before FindBleDevice is called, so the status service is running
          // when the search starts. FindBleDevice is not awaited, so navigation does not wait for
          // a device to be found.
          await ZenvariaBleStatusService.StartListening();
          ZenvariaBleStatusService.FindBleDevice();

          await NavigateToUri("ConnectToTeloWifi");
        }
        else
        {
          // The Bluetooth permission view model gets ConnectToTeloWifi as its navigation
          // preference under DefaultOverrideName, so that flow can lead on to the Wi-Fi page.
          NavigationPreferencesViewModelBase.SetNavigationPref<PermissionForBluetoothViewModel>(AppPages.ConnectToTeloWifi, DefaultOverrideName);
          await NavigateToUri("PermissionForBluetooth");
        }
      });
    }

    private void UseEthernetConnection()
    {
      LoggerService.HandleExceptions(async () =>
      {
        // No location or Bluetooth permission is checked on the wired path.
        ZenvariaBleStatusService.SetActivationCode(null);
        await NavigateToUri("ConnectToTeloWired");
      });
    }
  }
}
