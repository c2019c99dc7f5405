/*
 * Backs a debug menu that lets a tester switch the deployment environment, toggle TLS mode, and
 * fire diagnostic actions: a shared-library test, a test crash, a test push and opening the debug
 * data page. The environment list is read from the config service at construction. InitializeAsync
 * then copies the current TLS flag and environment from config into the bindable properties.
 * Picking an environment writes it to both the config service and the AppModel before navigating
 * back. Each command is created on first access and cached in its field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Config;
using Zenvaria.DataStructures.Models.PushService;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class DebugMenuViewModel : AppModelViewModelBase
    {
        private DeploymentEnvironment _selectedDeploymentEnvironment;
        private DelegateCommand<DeploymentEnvironment> _uriSelectedCommand;
        private bool _useTlsMode;
        private DelegateCommand _testSharedLibraryCommand;
        private DelegateCommand _produceCrashCommand;
        private DelegateCommand _sendPushCommand;
        private DelegateCommand _viewUserDataCommand;

        public DebugMenuViewModel(IDeviceService deviceService, 
            INavigationService navigationService, 
            IPageDialogService pageDialogService, 
            IAppModel appModel, 
            IConfigService configService, 
            ISharedLibraryService sharedLibraryService, 
            ILoggerService loggerService, 
            ICrashlyticsRepository crashlyticsRepository, 
            IPushServerRepository pushServerRepository) : base(
            deviceService, 
            navigationService, 
            pageDialogService, 
            appModel, 
            sharedLibraryService, 
            loggerService
            )
        {
            ConfigService = configService;
            CrashlyticsRepository = crashlyticsRepository;
            PushServerRepository = pushServerRepository;

            // The list is read once here; the view binds to this property for the choices it
            // offers.
            DeploymentEnvironmentList = ConfigService.EnvironmentList;
        }

        public List<DeploymentEnvironment> DeploymentEnvironmentList { get; }

        public DeploymentEnvironment SelectedDeploymentEnvironment
        {
            get => _selectedDeploymentEnvironment;
            set
            {
                // Skips redundant notifications when the same environment is assigned again.
                if (_selectedDeploymentEnvironment == value) return;
                
                _selectedDeploymentEnvironment = value;
                RaisePropertyChanged(nameof(SelectedDeploymentEnvironment));
            }
        }

        public bool UseTlsMode
        {
            get => _useTlsMode;
            set
            {
                if (_useTlsMode == value) return;

                _useTlsMode = value;
                // The setter pushes the new flag into ConfigService as well, so toggling the
                // switch changes the config directly, not only this view model.
                ConfigService.UseTlsMode = UseTlsMode;
                RaisePropertyChanged(nameof(UseTlsMode));
            }
        }
        
        /// <summary>
        /// Read from AppModel on every access; no change notification is raised for it.
        /// </summary>
        public bool IsUserLoggedIn => AppModel.HasExistingCredentials;

        /// <summary>
        /// Each command is created on first access and reused afterwards through its backing field.
        /// </summary>
        public DelegateCommand<DeploymentEnvironment> UriSelectedCommand =>
            _uriSelectedCommand ?? (_uriSelectedCommand = new DelegateCommand<DeploymentEnvironment>(UriSelected));
        public DelegateCommand TestSharedLibraryCommand =>
            _testSharedLibraryCommand ?? (_testSharedLibraryCommand = new DelegateCommand(TestSharedLibrary));
        public DelegateCommand ProduceCrashCommand =>
            _produceCrashCommand ?? (_produceCrashCommand = new DelegateCommand(ProduceCrash));
        public DelegateCommand SendPushCommand =>
            _sendPushCommand ?? (_sendPushCommand = new DelegateCommand(SendPush));
        public DelegateCommand ViewUserDataCommand =>
            _viewUserDataCommand ?? (_viewUserDataCommand = new DelegateCommand(ViewUserData));

        /// <summary>
        /// Button label shown in the view; it is an auto-property, so TestSharedLibrary raises the
        /// notification for it by hand.
        /// </summary>
        public string SendCslLogsText { get; set; } = "Send CSL logs";

        private void TestSharedLibrary()
        {
            SharedLibraryService.TestSharedLibrary();
            // The label changes to "Done!" only after TestSharedLibrary returns.
            SendCslLogsText = "Done!";
            RaisePropertyChanged(nameof(SendCslLogsText));
        }

        private void ProduceCrash()
        {
            CrashlyticsRepository.ProduceTestCrash();
        }

        private void SendPush()
        {
            // The test push uses the app bundle id and test category from config, empty text, and
            // the name returned by GetMyxId on the saved activation info.
            PushServerRepository.SendPushAsync(new SendPushRequest(){AppName = ConfigService.AppBundleId, 
                Category = ConfigService.TestPushCategory, Text = string.Empty,
                Name = AppModel.ActivationInfo.GetMyxId()});
        }

        private void ViewUserData()
        {
            // Navigation goes through LoggerService.HandleExceptions, which receives the async
            // lambda.
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri(PageNames.DebugData);
            });
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = DataStructures.Enums.AppPages.DebugMenu;

            base.OnNavigatedTo(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Assigning through the property also writes the value back into
            // ConfigService.UseTlsMode, unless the field already holds that value.
            UseTlsMode = ConfigService.UseTlsMode;
            // Maps the config's current environment key to its matching DeploymentEnvironment
            // entry, so the list shows the active selection.
            SelectedDeploymentEnvironment = ConfigService.GetDeploymentEnvironment(ConfigService.Environment);

            await base.InitializeAsync(parameters);
        }

        private void UriSelected(DeploymentEnvironment selectedItem)
        {
            // Both ConfigService and AppModel are updated before going back, so the previous page
            // already sees the new environment.
            ConfigService.Environment = selectedItem.Environment;
            AppModel.Environment = selectedItem.Environment;
            
            LoggerService.HandleExceptions(async () =>
            {
                await GoBack();
            });
        }

        #region Services

        private IConfigService ConfigService { get; }
        
        private IPushServerRepository PushServerRepository { get; }
        private ICrashlyticsRepository CrashlyticsRepository { get; }

        #endregion
    }
}
