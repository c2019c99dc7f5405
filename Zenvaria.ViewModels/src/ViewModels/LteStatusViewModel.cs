/*
 * Shows the LTE adapter and connection status held in a single LteStatusModel and refreshes it on
 * request. The model starts as the service's default status and is replaced only by
 * ProcessLteStatus. That happens during initialization when ActivationInfo has the LTE adapter
 * feature, or when the user checks the signal; a null result keeps the current model. Each
 * property derived from _status reads it directly or converts it through ILteStatusService, so
 * ProcessLteStatus raises a notification for each of them and then caches the new status in the
 * service. The other commands navigate to help, history and options pages, or toggle the extra
 * details and the full adapter software version.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Services;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    public class LteStatusViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor; all RSRP conversions, texts and colors go through it.
        /// </summary>
        private ILteStatusService LteStatusService { get; }

        /// <summary>
        /// Seeded with the default status and later replaced only by a non-null result, so the
        /// getters below read it without null checks.
        /// </summary>
        private LteStatusModel _status;
        private DelegateCommand _checkSignalNowCommand;
        private DelegateCommand _seeHistoricalDataCommand;
        private DelegateCommand _howToGetStrongerSignalCommand;
        private DelegateCommand _optionsCommand;
        private DelegateCommand _showAdditionalDetailsCommand;

        public LteStatusViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            ILteStatusService lteStatusService)
            : base(
                  deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  sharedLibraryService,
                  loggerService)
        {
            LteStatusService = lteStatusService;
            // The default status gives bindings values before any fetch completes.
            _status = LteStatusService.GetDefaultStatus();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs first. Without the adapter feature no fetch happens and
            // the default status stays in place.
            await base.InitializeAsync(parameters);
            if (AppModel.ActivationInfo.HasLteAdapterFeature())
            {
                await PopulateLteAdapterStatus();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = DataStructures.Enums.AppPages.LteStatus;
            // ShowAdditionalDetails is an auto-property whose setter raises nothing, so its value
            // is announced again each time the page is shown.
            RaisePropertyChanged(nameof(ShowAdditionalDetails));
        }

        /// <summary>
        /// ZenvariaServiceLive is a nullable bool. These three properties split it into true, false
        /// and null (unknown), and exactly one of them is true.
        /// </summary>
        public bool ZenvariaServiceLive => _status.ZenvariaServiceLive == true;
        /// <summary>
        /// The three service properties compare the same nullable bool, so exactly one of them is
        /// true.
        /// </summary>
        public bool ZenvariaServiceOffline => _status.ZenvariaServiceLive == false;
        public bool ZenvariaServiceUnknown => _status.ZenvariaServiceLive == null;
        /// <summary>
        /// These four compare ConnectionType with different enum members, so at most one of them is
        /// true at a time.
        /// </summary>
        public bool NotConnectedToInternet => _status.ConnectionType == TeloConnectionTypeEnum.none;
        public bool WifiConnectedToInternet => _status.ConnectionType == TeloConnectionTypeEnum.wifi;
        public bool WiredConnectedToInternet => _status.ConnectionType == TeloConnectionTypeEnum.ethernet;
        public bool LteAdapterPluggedIn => _status.LteAdapterPluggedIn;
        public bool FoundLteNetwork => _status.FoundLteNetwork;
        public bool LteConnectedToInternet => _status.ConnectionType == TeloConnectionTypeEnum.lte;
        /// <summary>
        /// The service first pulls the raw RSRP from the status, then scales it to the integer the
        /// progress bar uses.
        /// </summary>
        public int RsrpProgress => LteStatusService.ConvertRsrpToProgressBar(LteStatusService.GetRsrpValue(_status));
        public string RsrpSummarizeTitle => LteStatusService.GetDescriptionByRsrp(_status);
        /// <summary>
        /// The service supplies a hex color string, which Color.FromHex parses into a Xamarin
        /// color.
        /// </summary>
        public Color RsrpProgressColor => Color.FromHex(LteStatusService.GetColorByRsrp(_status));
        public string ImeiText => _status.Imei;
        public string IccidText => _status.Iccid;
        public string SinrText => _status.Sinr;
        public string RssiText => _status.Rssi;
        public string RsrqText => _status.Rsrq;
        public string RsrpTextRaw => _status.Rsrp;
        /// <summary>
        /// This is the service's formatted RSRP text, unlike RsrpTextRaw, which is the model's own
        /// string.
        /// </summary>
        public string RsrpText => LteStatusService.GetRsrpText(_status);
        public Color RsrpTextColor => Color.FromHex(LteStatusService.GetRsrpTextColor(_status));
        public string BandText => _status.Band;
        public string BandwidthText => _status.Bandwidth;
        public string CarrierText => _status.CarrierName;
        public string TeloFirmwareVersionText => _status.TeloFirmwareVersion;
        public string LteManagerVersionText => _status.LteManagerVersion;
        /// <summary>
        /// The result depends on ShowAdditionalDetails, so it must be raised again whenever that
        /// flag changes.
        /// </summary>
        public string AdapterSoftwareVersionText => GetFormattedAdapterSoftwareVersionText();
        public string AdapterFirmwareVersionText => _status.AdapterFirmwareVersion;
        
        /// <summary>
        /// Changes are announced by ShowMore and OnNavigatedTo, not by this setter.
        /// </summary>
        public bool ShowAdditionalDetails { get; set; }
        public string ShowAdditionalDetailsText => ShowAdditionalDetails ? "Hide additional details" : "Show additional details";

        public string YesText => "Yes";
        public string NoText => "No";

        /// <summary>
        /// Each command is created on first access and reused after that.
        /// </summary>
        public DelegateCommand CheckSignalNowCommand => _checkSignalNowCommand ?? (_checkSignalNowCommand = new DelegateCommand(CheckSignalNow));
        
        public DelegateCommand SeeHistoricalDataCommand => _seeHistoricalDataCommand ?? (_seeHistoricalDataCommand = new DelegateCommand(SeeHistoricalData));

        public DelegateCommand HowToGetStrongerSignalCommand => _howToGetStrongerSignalCommand ?? (_howToGetStrongerSignalCommand = new DelegateCommand(HowToGetStrongerSignal));

        public DelegateCommand OptionsCommand => _optionsCommand ?? (_optionsCommand = new DelegateCommand(Options));

        public DelegateCommand ShowAdditionalDetailsCommand => _showAdditionalDetailsCommand ?? (_showAdditionalDetailsCommand = new DelegateCommand(ShowMore));

        private string GetFormattedAdapterSoftwareVersionText()
        {
            // A missing version is treated as an empty string, so the search below always has a
            // string to work on.
            var result = _status.AdapterSoftwareVersion ?? string.Empty;
            if (!ShowAdditionalDetails)
            {
                // Ordinal search: with details hidden, "1.4.2 Build on: abc" becomes "1.4.2".
                var index = result.IndexOf(" Build on:", System.StringComparison.Ordinal);
                // The test is index > 0, so a marker at position 0 leaves the text whole rather
                // than empty; -1, meaning no marker, also keeps it whole.
                if (index > 0)
                {
                    result = result.Substring(0, index);
                }
            }

            return result;
        }

        private void CheckSignalNow()
        {
            // The refresh runs inside the logger's exception handler, which is given the method
            // itself.
            LoggerService.HandleExceptions(CheckLteAdapterStatus);
        }

        private void SeeHistoricalData()
        {
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("LteHistoricalData");
            });
        }

        private void HowToGetStrongerSignal()
        {
            LoggerService.HandleExceptions(async () =>
                {
                    await NavigateToUri("LteStatusHelp");
                });
        }

        private void Options()
        {
            // The tap is logged before the navigation is attempted.
            LogControlTapping("Options icon");
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("DashboardOptions");
            });
        }

        private void ShowMore()
        {
            // AdapterSoftwareVersionText is raised with the toggle, so the shortened or full
            // version text follows it at once.
            ShowAdditionalDetails = !ShowAdditionalDetails;
            RaisePropertyChanged(nameof(ShowAdditionalDetails));
            RaisePropertyChanged(nameof(ShowAdditionalDetailsText));
            RaisePropertyChanged(nameof(AdapterSoftwareVersionText));
        }

        /// <summary>
        /// This path calls CheckLteAdapterStatusAsync, whereas initialization calls GetStatusAsync;
        /// both results go through ProcessLteStatus.
        /// </summary>
        private async Task CheckLteAdapterStatus()
        {
            ProcessLteStatus(await LteStatusService.CheckLteAdapterStatusAsync());
        }

        private async Task PopulateLteAdapterStatus()
        {
            ProcessLteStatus(await LteStatusService.GetStatusAsync());
        }

        private void ProcessLteStatus(LteStatusModel status)
        {
            // A null result keeps the previous status on screen and skips the cache update.
            if (status == null)
            {
                return;
            }

            _status = status;
            RaisePropertyChanged(nameof(ZenvariaServiceLive));
            RaisePropertyChanged(nameof(ZenvariaServiceOffline));
            RaisePropertyChanged(nameof(ZenvariaServiceUnknown));
            RaisePropertyChanged(nameof(LteConnectedToInternet));
            RaisePropertyChanged(nameof(WifiConnectedToInternet));
            RaisePropertyChanged(nameof(WiredConnectedToInternet));
            RaisePropertyChanged(nameof(NotConnectedToInternet));
            RaisePropertyChanged(nameof(LteAdapterPluggedIn));
            RaisePropertyChanged(nameof(FoundLteNetwork));
            RaisePropertyChanged(nameof(ImeiText));
            RaisePropertyChanged(nameof(IccidText));
            RaisePropertyChanged(nameof(SinrText));
            RaisePropertyChanged(nameof(RssiText));
            RaisePropertyChanged(nameof(RsrqText));
            RaisePropertyChanged(nameof(RsrpTextRaw));
            RaisePropertyChanged(nameof(RsrpText));
            RaisePropertyChanged(nameof(RsrpTextColor));
            RaisePropertyChanged(nameof(BandText));
            RaisePropertyChanged(nameof(BandwidthText));
            RaisePropertyChanged(nameof(RsrpProgress));
            RaisePropertyChanged(nameof(RsrpProgressColor));
            RaisePropertyChanged(nameof(RsrpSummarizeTitle));
            RaisePropertyChanged(nameof(CarrierText));
            RaisePropertyChanged(nameof(TeloFirmwareVersionText));
            RaisePropertyChanged(nameof(LteManagerVersionText));
            RaisePropertyChanged(nameof(AdapterSoftwareVersionText));
            RaisePropertyChanged(nameof(AdapterFirmwareVersionText));
            // The service caches the same model instance that the properties now read from.
            LteStatusService.CacheLteStatus(_status);
        }
    }
}
