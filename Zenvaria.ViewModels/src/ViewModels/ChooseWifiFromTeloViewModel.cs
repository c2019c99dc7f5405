/*
 * Asks the connected device, through ZenvariaBleStatusService, for the Wi-Fi networks it can see,
 * lets the user pick one, and hands the choice to the shared ZenvariaBleConfigService. The list is
 * fetched on every navigation to the page, behind a progress dialog that shares its cancellation
 * token with the request. WifiSelectedCommand sets SelectedWifiConnection, which refreshes the
 * derived display properties and IsFormValid. PersistSettings then branches on whether the network
 * is secured: secured networks go to a password page, and open ones store an empty password and
 * continue through the base class.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.BLE;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Zenvaria.ViewModels.ViewModels.Tutorials.Telo;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Linq;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ChooseWifiFromTeloViewModel : SelectTeloWifiViewModelBase
    {
        private DelegateCommand<AvailableWifiConnection> _wifiSelectedCommand;
        private ObservableCollection<AvailableWifiConnection> _availableWifiConnections;
        private AvailableWifiConnection _selectedWifiConnection;

        public ChooseWifiFromTeloViewModel(
       IDeviceService deviceService,
       IZenvariaBleConfigService zenvariaBleConfigService,
       INavigationService navigationService,
       IPageDialogService pageDialogService,
       IAppModel appModel,
       IUserDialogRepository userDialogRepository,
       IZenvariaBleStatusService zenvariaBleStatusService,
       IAnalyticRepository analyticRepository,
       ILoggerService loggerService,
       ISharedLibraryService sharedLibraryService)
       : base(
            deviceService,
           zenvariaBleConfigService,
            navigationService,
            pageDialogService,
            appModel,
            userDialogRepository,
            zenvariaBleStatusService,
            analyticRepository,
            loggerService,
            sharedLibraryService)
        {
        }

        #region Public Properties

        public AvailableWifiConnection SelectedWifiConnection
        {
            get
            {
                return _selectedWifiConnection;
            }
            set
            {
                // Setting the same value again returns early and raises no notifications.
                if (_selectedWifiConnection == value) return;
                _selectedWifiConnection = value;
                RaisePropertyChanged();
                // The three display properties and IsFormValid are computed from the selection, so
                // each needs its own notification or bound views keep showing old values.
                RaisePropertyChanged(nameof(SelectedWifiConnectionSsid));
                RaisePropertyChanged(nameof(SelectedWifiConnectionSecurityImage));
                RaisePropertyChanged(nameof(SelectedWifiConnectionRssiImage));

                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// A single space, not an empty string, is shown when nothing is selected, while the two
        /// image properties fall back to null.
        /// </summary>
        public string SelectedWifiConnectionSsid => SelectedWifiConnection?.Ssid ?? " ";
        public string SelectedWifiConnectionSecurityImage => SelectedWifiConnection?.SecurityImage;
        public string SelectedWifiConnectionRssiImage => SelectedWifiConnection?.RssiImage;

        public ObservableCollection<AvailableWifiConnection> AvailableWifiConnections
        {
            get
            {
                return _availableWifiConnections;
            }
            set
            {
                if (_availableWifiConnections == value) return;
                _availableWifiConnections = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand<AvailableWifiConnection> WifiSelectedCommand => _wifiSelectedCommand ?? (_wifiSelectedCommand = new DelegateCommand<AvailableWifiConnection>(WifiSelected));        

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods

        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.ChooseWifiFromTelo;

            LoggerService.HandleExceptions(async () =>
            {
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                // The same token source is given to the progress dialog and to the request, so the
                // request sees any cancellation raised through it; the progress handle is disposed
                // as soon as the await finishes or throws.
                using (UserDialogRepository.Progress(cancellationTokenSource, "Retrieving available Wi-Fi networks from your Telo"))
                {
                    AvailableWifiConnections = await ZenvariaBleStatusService.GetAvailableWifiConnections(cancellationTokenSource.Token);
                }
            });
        }
        #endregion ViewModelLifecycleMethods
        #endregion Public Methods

        #region Private Properties

        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides

        private void WifiSelected(AvailableWifiConnection selectedWifiConnection)
        {
            SelectedWifiConnection = selectedWifiConnection;
        }
        /// <summary>
        /// A selection alone is not enough: the form also stays invalid while IsBusy is set.
        /// </summary>
        protected override bool IsFormValid => SelectedWifiConnection != null && !IsBusy;

        protected override void PersistSettings()
        {            
            // Stored before branching so that the password page, or the base flow, can read the
            // chosen network from the config service.
            ZenvariaBleConfigService.SelectedTeloWifiConnection = SelectedWifiConnection;
            LoggerService.HandleExceptions(async () =>
            {
                //Go to the next screen based on whether or not the network is using a password or is an open network
                if(SelectedWifiConnection.SecurityUI)
                {
                    await NavigateToUri("EnterTeloWifiPassword");
                }
                else
                {
                    // Open networks get an empty password explicitly, which replaces any password
                    // kept from an earlier secured choice, before the base class continues.
                    ZenvariaBleConfigService.SelectedWifiPassword = string.Empty;
                    base.PersistSettings();
                }
            });
        }
        #endregion Overrides

        #region Private Methods
        #endregion Private Methods
    }
}
