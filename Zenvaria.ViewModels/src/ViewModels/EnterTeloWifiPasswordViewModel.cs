/*
 * Collects the password for a Wi-Fi network chosen on an earlier step and hands it to the BLE
 * configuration service. Each change to the password raises notifications for both the field and
 * IsFormValid, so bound validation state refreshes as the user types. When PersistSettings is
 * called, the password is stored on ZenvariaBleConfigService before the base implementation
 * continues.
 */
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Zenvaria.ViewModels.ViewModels.Tutorials.Telo;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class EnterTeloWifiPasswordViewModel : SelectTeloWifiViewModelBase
    {
        /// <summary>
        /// Starts empty rather than null, so IsFormValid is false when the page opens.
        /// </summary>
        private string _selectedWifiPassword = string.Empty;

        #region Constructors

        public EnterTeloWifiPasswordViewModel(IDeviceService deviceService, IZenvariaBleConfigService zenvariaBleConfigService, INavigationService navigationService, IPageDialogService pageDialogService, IAppModel appModel, IUserDialogRepository userDialogRepository, IZenvariaBleStatusService zenvariaBleStatusService, IAnalyticRepository analyticRepository, ILoggerService loggerService, ISharedLibraryService sharedLibraryService) : base(deviceService, zenvariaBleConfigService, navigationService, pageDialogService, appModel, userDialogRepository, zenvariaBleStatusService, analyticRepository, loggerService, sharedLibraryService)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads the selected connection's Ssid on each access, so a connection must already be
        /// selected when the page binds.
        /// </summary>
        public string PageInstructions => $"Enter the password for the \"{ZenvariaBleConfigService.SelectedTeloWifiConnection.Ssid}\" network.";

        public string SelectedWifiPassword
        {
            get => _selectedWifiPassword;
            set
            {
                if (_selectedWifiPassword == value) return;

                _selectedWifiPassword = value;
                RaisePropertyChanged(nameof(SelectedWifiPassword));
                // IsFormValid depends on the password, so it is re-announced with each change.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        #endregion

        #region Overrides of Navigation View Model

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = DataStructures.Enums.AppPages.EnterTeloWifiPassword;

            base.OnNavigatedTo(parameters);
        }

        #endregion

        #region Overrides of Persisted Settings View Model

        protected override void PersistSettings()
        {
            // Stored before calling the base so that the base step can use the password.
            ZenvariaBleConfigService.SelectedWifiPassword = SelectedWifiPassword;

            base.PersistSettings();
        }

        /// <summary>
        /// A null password makes the comparison false; a one-character password makes it true.
        /// </summary>
        protected override bool IsFormValid => _selectedWifiPassword?.Length > 0;

        #endregion
    }
}
