/*
 * Mirrors the status of whichever BLE device the device service currently reports as active into
 * bindable properties, and raises PropertyChanged for each change. The constructor subscribes to
 * ActivationTelo. Each device it emits replaces the set of per-device status subscriptions, and a
 * null emission resets the properties to offline defaults. FindBleDevice and RestoreBleConnection
 * hand the stored device code to the device service only when their checks pass and no activation
 * code is set yet. The async helpers poll the current device until it appears or changes state,
 * the wait is cancelled or a limit is reached.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.BLE;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Utilities;

namespace Zenvaria.Ble.Services
{
    public class ZenvariaBleStatusService : IZenvariaBleStatusService, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Latest device emitted by ActivationTelo, or null when none is active. The polling
        /// methods below read it on every pass, so it decides when they return.
        /// </summary>
        IBleDevice _bleDevice = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ConnectedToTelo { get; set; }
        public string InService { get; set; }
        public string ServiceType { get; set; }
        public string ConnectedWifiName { get; set; }
        public string BuildNumber { get; set; }
        public bool InLoadingStatus { get; set; }
        /// <summary>
        /// Read live from the device service on each access. IsTeloAvailable checks it once per
        /// second to stop waiting early.
        /// </summary>
        public bool UnresolvableErrorHappened { get { return ZenvariaBleDeviceService.UnresolvableErrorHappened;} }

        /// <summary>
        /// Holds the five status subscriptions of the current device. It is cleared whenever
        /// ActivationTelo emits, so values from an old device can't overwrite the new one's.
        /// </summary>
        private CompositeDisposable _bleStatusSubscription = new CompositeDisposable();
        /// <summary>
        /// Holds only the ActivationTelo subscription, which lives until Dispose.
        /// </summary>
        private CompositeDisposable _validBleDeviceSubscription = new CompositeDisposable();

        private IZenvariaBleDeviceService ZenvariaBleDeviceService { get; }
        private IZenvariaBleConfigService ZenvariaBleConfigService { get; }
        private ILoggerService LoggerService { get; }
        private IUserPermissionRepository UserPermissionRepository { get; }
        private IAppModel AppModel { get; }

        public ZenvariaBleStatusService(
            IZenvariaBleConfigService zenvariaBleConfigService
            , IZenvariaBleDeviceService zenvariaBleDeviceService
            , ILoggerService loggerService
            , IUserPermissionRepository userPermissionRepository
            , IAppModel appModel
            )
        {
            LoggerService = loggerService;
            UserPermissionRepository = userPermissionRepository;
            ZenvariaBleConfigService = zenvariaBleConfigService;
            ZenvariaBleDeviceService = zenvariaBleDeviceService;
            AppModel = appModel;
            // Subscribing in the constructor starts status tracking as soon as the service exists.
            // Stream errors are only logged, and by Rx rules a stream that has signalled an error
            // sends nothing more.
            _validBleDeviceSubscription.Add(ZenvariaBleDeviceService.ActivationTelo.Subscribe(OnValidBleDevice, OnSubscriptionError));
        }

        public void Dispose()
        {
            _validBleDeviceSubscription.Dispose();
            _bleStatusSubscription.Dispose();
        }

        /// <summary>
        /// Called for every ActivationTelo emission. A device wires each of its status streams to a
        /// matching property, and null writes fixed offline values instead.
        /// </summary>
        void OnValidBleDevice(IBleDevice device)
        {
            _bleDevice = device;

            if (_bleDevice != null)
            {
                // A device that replaces another without a null in between drops its streams too.
                _bleStatusSubscription.Clear();
                // Each handler stores the value and then raises PropertyChanged with that
                // property's name, so a binding reads the new value.
                _bleStatusSubscription.Add(_bleDevice.InLoadingStatus.Subscribe((v) =>
                {
                    InLoadingStatus = v;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InLoadingStatus)));
                }, OnSubscriptionError));

                _bleStatusSubscription.Add(_bleDevice.ServiceType.Subscribe((v) =>
                {
                    ServiceType = v;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServiceType)));
                }, OnSubscriptionError));

                _bleStatusSubscription.Add(_bleDevice.InService.Subscribe((v) =>
                {
                    InService = v;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InService)));
                }, OnSubscriptionError));

                _bleStatusSubscription.Add(_bleDevice.ConnectedWifiName.Subscribe((v) =>
                {
                    ConnectedWifiName = v;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectedWifiName)));
                }, OnSubscriptionError));

                _bleStatusSubscription.Add(_bleDevice.BuildNumber.Subscribe((v) =>
                {
                    BuildNumber = v;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildNumber)));
                }, OnSubscriptionError));

            }
            else
            {
                // Offline defaults: loading is true, the service type and service state take the
                // config service's "not connected" and "offline" constants, and the Wi-Fi name and
                // build number become empty.
                _bleStatusSubscription.Clear();
                InLoadingStatus = true;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InLoadingStatus)));
                ServiceType = ZenvariaBleConfigService.WiFiStatusNotConnectedConstant;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServiceType)));
                InService = ZenvariaBleConfigService.ZenvariaServiceOfflineConstant;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InService)));
                ConnectedWifiName = string.Empty;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectedWifiName)));
                BuildNumber = string.Empty;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuildNumber)));
            }

            // Set after either branch, so ConnectedToTelo is announced last, once the other
            // properties already match the new device or the offline state.
            ConnectedToTelo = _bleDevice != null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectedToTelo)));
        }

        public void FindBleDevice()
        { 
            // All four checks must pass. An activation code already held by the device service is
            // left untouched, so an ongoing search keeps its code.
            if (UserPermissionRepository.BluetoothPermissionGranted() // no need for prompt at this point
                && AppModel.ActivationInfo.CanCommunicateOverBle()
                && AppModel.ActivationInfo.DeviceCode.IsValidDeviceCode()
                && string.IsNullOrEmpty(ZenvariaBleDeviceService.ActivationCode))
            {
                SetActivationCode(AppModel.ActivationInfo.DeviceCode);
            }
        }

        public void RestoreBleConnection()
        {
            if (UserPermissionRepository.BluetoothPermissionGranted() 
                && AppModel.ActivationInfo.CanCommunicateOverBle()
                && AppModel.ActivationInfo.DeviceCode.IsValidDeviceCode()
                && string.IsNullOrEmpty(ZenvariaBleDeviceService.ActivationCode))
            {
                // HandleExceptions runs the async work. StartListening asks for permissions and
                // starts the device service first, and only then is the code set.
                LoggerService.HandleExceptions(async () =>
                {
                    await StartListening();
                    SetActivationCode(AppModel.ActivationInfo.DeviceCode);
                });
            }
        }

        /// <summary>
        /// Returns null on cancellation, true once a device is present, and false after an
        /// unresolvable error. Otherwise it returns whether a device exists when the timeout ends.
        /// With a 10-second timeout there are about ten checks one second apart, and the final
        /// check catches a device that arrived during the last delay. The delay does not take the
        /// token, so cancellation is noticed up to a second late.
        /// </summary>
        public async Task<bool?> IsTeloAvailable(CancellationToken cancellationToken)
        {
            var startTime = DateTime.Now;
 
            do
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                if (_bleDevice != null)
                {
                    return true;
                }
                if( UnresolvableErrorHappened ){
                    return false;
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            while ((DateTime.Now - startTime) < ZenvariaBleConfigService.ConfigurableTeloSearchTimeout);

            return _bleDevice != null;
        }

        public async Task StartListening()
        {
            await UserPermissionRepository.GrantBluetoothPermissions();
            await ZenvariaBleDeviceService.StartListening();
        }

        /// <summary>
        /// Polls every 250 ms. A missing device and a null list both count as "not yet". There is
        /// no time limit: only cancellation ends the loop, and it then returns null.
        /// </summary>
        public async Task<ObservableCollection<AvailableWifiConnection>> GetAvailableWifiConnections(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                ObservableCollection<AvailableWifiConnection> source = null;

                if(_bleDevice !=null){
                    source = await _bleDevice.AvailableWifiConnections();
                }

                if (source != null)
                {
                    return source;
                }

                await Task.Delay(250);
            }
            return null;
        }

        public async Task<bool?> SetWifi(AvailableWifiConnection awc, string password, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A null device ends the wait at once through the ?? false. A present device is
                // waited on while IsStuck reports true.
                if(!(_bleDevice?.IsStuck()?? false)){
                    break;
                }
                await Task.Delay(250);
            }
            // Reached after the wait ends or is cancelled. The Wi-Fi request is sent only when a
            // device is still present, and otherwise the result is false.
            if (_bleDevice == null)
            {
                return false;
            }

            return await _bleDevice.SetWifi(awc, password, cancellationToken);
        }

        /// <summary>
        /// Shared error handler for every subscription in this class.
        /// </summary>
        private void OnSubscriptionError(Exception exception)
        {
            LoggerService.Exception(exception);
        }

        public void SetActivationCode(string activationCode)
        {
            ZenvariaBleDeviceService.SetActivationCode(activationCode);
        }

        /// <summary>
        /// Delegates the check to the device service.
        /// </summary>
        public async Task<bool> IsBluetoothEnabled()
        {
            return await ZenvariaBleDeviceService.IsBluetoothEnabled();
            
        }
        public bool ActivationCodeIsValid()
        {
            return ZenvariaBleDeviceService.ActivationCode.IsValidDeviceCode();
        }
    }
}
