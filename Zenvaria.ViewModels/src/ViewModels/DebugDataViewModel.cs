/*
 * Builds a plain-text diagnostic report for a debug page and exposes it through the bindable
 * DebugData property. Nothing is collected until InitializeAsync runs. It then reads the shared
 * AppModel, config, permission, device-info, Bluetooth, LTE and Firebase sources in a fixed order.
 * It appends one '#'-prefixed line per value, with a blank line closing each section. It assigns
 * the finished text once, so bindings get a single change notification. OnNavigatedTo only records
 * the current page before the base handling runs, and the injected services are read only by
 * InitializeAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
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
    /// Shows the report on a read-only page: apart from recording the page, all of its work happens
    /// in InitializeAsync.
    /// </summary>
    public class DebugDataViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Backing field for DebugData; it stays null until InitializeAsync finishes building the
        /// report.
        /// </summary>
        private string _debugData;


        public DebugDataViewModel(
            IDeviceService deviceService, 
            INavigationService navigationService, 
            IPageDialogService pageDialogService, 
            IAppModel appModel, 
            IConfigService configService, 
            ISharedLibraryService sharedLibraryService, 
            ILoggerService loggerService, 
            ICrossDeviceInfoRepository crossDeviceInfoRepository, 
            ISystemInfoRepository systemInfoRepository, 
            ILteStatusService lteStatusService, 
            IUserPermissionRepository userPermissionRepository, 
            IZenvariaBleStatusService zenvariaBleStatusService, 
            IFirebaseRepository firebaseRepository) : base(deviceService, navigationService, 
                pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            // These services are kept only for InitializeAsync; the rest of the injected
            // dependencies are handed to the base constructor.
            ConfigService = configService;
            CrossDeviceInfoRepository = crossDeviceInfoRepository;
            SystemInfoRepository = systemInfoRepository;
            LteStatusService = lteStatusService;
            UserPermissionRepository = userPermissionRepository;
            ZenvariaBleStatusService = zenvariaBleStatusService;
            FirebaseRepository = firebaseRepository;
        }


        public string DebugData
        {
            get => _debugData;
            set
            {
                // String equality compares contents, so assigning identical text raises no
                // PropertyChanged event.
                if (_debugData == value) return;

                _debugData = value;
                RaisePropertyChanged(nameof(DebugData));
            }
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The page is recorded before the base handler runs, so anything the base does already
            // sees this page as current.
            AppModel.CurrentPage = DataStructures.Enums.AppPages.DebugData;

            base.OnNavigatedTo(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Fallback heading, used when the feature list is empty; it is replaced, not appended
            // to, when features exist.
            var debugData = "# No product features are assigned." + Environment.NewLine;

            if (AppModel.ActivationInfo.ProductFeatures.Any())
            {
                // Overwrites the fallback so both headings never appear together: features "A" and
                // "B" produce "# Product features:", "- A", "- B".
                debugData = "# Product features:" + Environment.NewLine;

                foreach (var feature in AppModel.ActivationInfo.ProductFeatures)
                {
                    debugData += $"- {feature}{Environment.NewLine}";
                }
            }

            // Every section ends with one blank line, which is what separates the groups in the
            // final text.
            debugData += Environment.NewLine;
            
            debugData += "# Saved myxId: " + AppModel.ActivationInfo.DeviceCode + Environment.NewLine;
            debugData += "# Current user locale: " + AppModel.UserLocale + Environment.NewLine;
            debugData += $"# Push token has been registered: {AppModel.PushNotificationTokenHasBeenSent}{Environment.NewLine}";
            debugData += $"# Telo installation timestamp: {AppModel.TeloInstallationTimeStamp}{Environment.NewLine}";
            debugData += Environment.NewLine;
            debugData += $"# BLE permission's been retrieved once: {AppModel.BluetoothPermRetrievedOnce}{Environment.NewLine}";
            debugData += $"# Notif. permission's been retrieved once: {AppModel.NotifPermRetrievedOnce}{Environment.NewLine}";
            // The repository answers whether the camera permission is still needed, so its result
            // is negated: a true there prints "granted: False".
            debugData += $"# Camera perm. is granted: {!await UserPermissionRepository.NeedsCameraPermissionAsync()}{Environment.NewLine}";
            debugData += $"# BLE perm. is granted: {UserPermissionRepository.BluetoothPermissionGranted()}{Environment.NewLine}";
            // Negated for the same reason: the repository reports denial, and the line reports
            // whether it is granted.
            debugData += $"# Location perm. is granted: {!UserPermissionRepository.LocationPermissionDenied()}{Environment.NewLine}";
            debugData += $"# Notif. perm. is granted: {UserPermissionRepository.PushNotifPermissionsGranted()}{Environment.NewLine}";
            debugData += Environment.NewLine;
            debugData += $"# Active Environment: {ConfigService.Environment}{Environment.NewLine}";
            debugData += "# Minimum supported build (Android): " + ConfigService.SupportAndroidMinimumBuildNumber  + Environment.NewLine;
            debugData += "# Minimum supported build (iOS): " + ConfigService.SupportiOsMinimumBuildNumber  + Environment.NewLine;
            // Prints both the enum name and its underlying number, so a member whose value is 3
            // shows as its name followed by "(3)".
            debugData += $"# AppModel version migration: {AppModel.VersionMigration} ({(int) AppModel.VersionMigration}){Environment.NewLine}";
            debugData += "# Device manufacture name: " + CrossDeviceInfoRepository.GetManufacturerName() + Environment.NewLine;
            debugData += "# Device name: " + SystemInfoRepository.GetPhoneModel() + Environment.NewLine;
            debugData += "# Phone carrier name: " + SystemInfoRepository.GetCarrierName() + Environment.NewLine;
            debugData += "# Device CSL Id: " + CrossDeviceInfoRepository.GetUniqueDeviceId() + Environment.NewLine;
            debugData += Environment.NewLine;

            // Same fallback-then-replace pattern as the feature list, built separately and
            // appended as one block.
            var pushTokensString = "# No push tokens to delete" + Environment.NewLine;

            if (AppModel.ToDeleteQueuePushToken.Any())
            {
                pushTokensString = "# Push tokens to delete:" + Environment.NewLine;

                foreach (var pushToken in AppModel.ToDeleteQueuePushToken)
                {
                    // A token with a null TokenName is printed as the literal "NULL" instead of an
                    // empty gap.
                    pushTokensString += $"- For {pushToken.TokenName ?? "NULL"} on {pushToken.DeploymentEnvironment}{Environment.NewLine}";
                }
            }

            pushTokensString += Environment.NewLine;

            debugData += pushTokensString;

            var bluetoothInfo = "# Bluetooth data is unavailable" + Environment.NewLine;

            // The connection state, error flag and build number are read only when Bluetooth is
            // enabled; otherwise the "unavailable" line stands.
            if (await ZenvariaBleStatusService.IsBluetoothEnabled())
            {
                bluetoothInfo = $"# TeloAir2 BLE is connected: {ZenvariaBleStatusService.ConnectedToTelo}{Environment.NewLine}";
                bluetoothInfo += $"# Unrecoverable BLE error happened: {ZenvariaBleStatusService.UnresolvableErrorHappened}{Environment.NewLine}";
                bluetoothInfo += "# TeloAir2 build version (BLE): " + ZenvariaBleStatusService.BuildNumber + Environment.NewLine;
            }

            bluetoothInfo += Environment.NewLine;

            debugData += bluetoothInfo;

            var lteData = "# LTE data is unavailable" + Environment.NewLine;

            // A null status from the service means no LTE data, and the fallback line is kept.
            var lteStatus = await LteStatusService.GetStatusAsync();

            if (lteStatus != null)
            {
                lteData = $"# LTE timestamp (server): {lteStatus.Timestamp}{Environment.NewLine}";
                lteData += "# IMEI: " + lteStatus.Imei  + Environment.NewLine;
                lteData += "# ICCID: " + lteStatus.Iccid  + Environment.NewLine;
                lteData += $"# Connection type: {lteStatus.ConnectionType}{Environment.NewLine}";
                lteData += "# Telo firmware version: " + lteStatus.TeloFirmwareVersion  + Environment.NewLine;
                lteData += $"# Signal Quality: {lteStatus.SignalQuality}{Environment.NewLine}";
            }

            lteData += Environment.NewLine;

            debugData += lteData;

            var firebaseInfo = "# Firebase isn't initialized" + Environment.NewLine;

            // Null options are taken to mean Firebase is not initialized, which leaves the
            // fallback line in place.
            var firebaseOptions = FirebaseRepository.GetFirebaseOptions();
            if (firebaseOptions != null)
            {
               firebaseInfo = "# Firebase options: " + Environment.NewLine;
               firebaseInfo += "# ProjectId: " + firebaseOptions.ProjectId  + Environment.NewLine;
               firebaseInfo += "# DatabaseUrl: " + firebaseOptions.DatabaseUrl  + Environment.NewLine;
               firebaseInfo += "# StorageBucket: " + firebaseOptions.StorageBucket  + Environment.NewLine;
               firebaseInfo += "# GcmSenderId: " + firebaseOptions.GcmSenderId  + Environment.NewLine;
               firebaseInfo += "# GoogleAppId: " + firebaseOptions.GoogleAppId  + Environment.NewLine;
               firebaseInfo += "# ApiKey: " + firebaseOptions.ApiKey  + Environment.NewLine;
            }

            firebaseInfo += Environment.NewLine;

            debugData += firebaseInfo;

            // The whole report is assigned at once, so the view updates a single time rather than
            // once per line.
            DebugData = debugData;

            // The base initialization runs only after DebugData is set.
            await base.InitializeAsync(parameters);
        }

        #region Repositories

        /// <summary>
        /// Get-only properties assigned once in the constructor; InitializeAsync is their only
        /// reader.
        /// </summary>
        private ICrossDeviceInfoRepository CrossDeviceInfoRepository { get; }

        #endregion

        #region Services

        private IConfigService ConfigService { get; }
        
        private ILteStatusService LteStatusService { get; }
        
        private IUserPermissionRepository UserPermissionRepository { get; }
        
        private ISystemInfoRepository SystemInfoRepository { get; }
        
        private IZenvariaBleStatusService ZenvariaBleStatusService { get; }
        
        private IFirebaseRepository FirebaseRepository { get; }

        #endregion
    }
}
