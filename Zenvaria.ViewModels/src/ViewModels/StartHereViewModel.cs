/*
 * Backs the start screen with four commands, each of which navigates by relative URI name inside
 * LoggerService.HandleExceptions. The commands are built lazily and cached in private fields, so
 * every binding gets the same instance. Nothing is loaded up front: VersionTitle asks the version
 * service on each read, and the debug path checks the config service only when tapped. The
 * existing-account path changes the shared AppModel.ActivationInfo before it navigates, so later
 * screens see that state.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.UserGuide;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
  /// <summary>
  /// Start screen: choose new customer, existing account, the user guide, or the debug menu.
  /// </summary>
  public class StartHereViewModel : VerifyTeloIsConnectedViewModelBase
  {
    /// <summary>
    /// Each field stays null until its command property is first read, and the property then
    /// creates the command once and keeps it.
    /// </summary>
    private DelegateCommand _zenvariaDebugMenuCommand;
    private DelegateCommand _openUserGuideCommand;
    private DelegateCommand _newToZenvariaCommand;
    private DelegateCommand _alreadyHaveAnZenvariaAccountCommand;

    public StartHereViewModel(IDeviceService deviceService,
                              INavigationService navigationService,
                              IPageDialogService pageDialogService,
                              IAppModel appModel,
                              IUserDialogRepository userDialogRepository,
                              IZenvariaBleStatusService zenvariaBleStatusService,
                              IAppVersionService appVersionService,
                              IConfigService configService,
                              IUserSupportService userSupportService,
                              ISharedLibraryService sharedLibraryService,
                              ILoggerService loggerService) : base(deviceService,
                                                                   navigationService,
                                                                   pageDialogService,
                                                                   appModel,
                                                                   userDialogRepository,
                                                                   zenvariaBleStatusService,
                                                                   sharedLibraryService,
                                                                   loggerService)

    {
      ConfigService = configService;
      AppVersionService = appVersionService;
      UserSupportService = userSupportService;
    }


    private IAppVersionService AppVersionService { get; }
    private IConfigService ConfigService { get; }
    private IUserSupportService UserSupportService { get; }

    /// <summary>
    /// None of the commands is given a can-execute delegate, so Prism treats all four as always
    /// enabled.
    /// </summary>
    public DelegateCommand OpenUserGuideCommand => _openUserGuideCommand ?? (_openUserGuideCommand = new DelegateCommand(OpenUserGuide));
    public DelegateCommand ZenvariaDebugMenuCommand => _zenvariaDebugMenuCommand ?? (_zenvariaDebugMenuCommand = new DelegateCommand(ZenvariaDebugMenu));
    public DelegateCommand NewToZenvariaCommand => _newToZenvariaCommand ?? (_newToZenvariaCommand = new DelegateCommand(NewToZenvaria));
    public DelegateCommand AlreadyHaveAnZenvariaAccountCommand => _alreadyHaveAnZenvariaAccountCommand ?? (_alreadyHaveAnZenvariaAccountCommand = new DelegateCommand(AlreadyHaveAnZenvariaAccount));
    /// <summary>
    /// Computed on every read with no backing field; this class raises no change notification for
    /// it, so the view reads it only when binding.
    /// </summary>
    public string VersionTitle => AppVersionService.GetAppVersionText();


    public override void OnNavigatedTo(INavigationParameters parameters)
    {
      // Set before calling the base so that CurrentPage already names this screen while the base
      // handler runs.
      AppModel.CurrentPage = AppPages.StartHere;
      base.OnNavigatedTo(parameters);
    }


    private void OpenUserGuide()
    {
      // The lambda only awaits the navigation, so the wrapper sees any failure of the navigation
      // call.
      LoggerService.HandleExceptions(async () => { await NavigateToUri("UserGuide"); });
    }

    /// <summary>
    /// App info goes to the console on every tap; navigation happens only when the config says
    /// debug mode.
    /// </summary>
    private void ZenvariaDebugMenu()
    {
      UserSupportService.OutputAppInfoToConsole();

      LoggerService.HandleExceptions(async () =>
      {
        // Read on each tap rather than cached, so a change to the config takes effect on the next
        // tap.
        if (ConfigService.IsDebugMode)
          await NavigateToUri("DebugMenu");
      });
    }


    private void NewToZenvaria()
    {
      // Goes to the new-customer choices; unlike the account path, no activation info is reset
      // first.
      LoggerService.HandleExceptions(async () => { await NavigateToUri("NewCustomerOptions"); });
    }

    /// <summary>
    /// Clears the device code and product features so nothing from an earlier run carries into the
    /// login flow.
    /// </summary>
    private void AlreadyHaveAnZenvariaAccount()
    {
      // Both resets run synchronously before the navigation task starts, so the Login flow never
      // reads the old device code or features.
      AppModel.ActivationInfo.DeviceCode = string.Empty;
      AppModel.ActivationInfo.ClearProductFeatures();

      LoggerService.HandleExceptions(async () => { await NavigateToUri("Login"); });
    }
  }
}
