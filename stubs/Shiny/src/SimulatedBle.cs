// Stand-in for Shiny.BluetoothLE's phone-side client (not served): manager, peripheral, GATT service and characteristic over the simulated base device.
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Shiny.BluetoothLE
{
    /// <summary>The host's settings: the phone's adapter and the base device near it.</summary>
    public static class SimulatedBle
    {
        public static SimulatedBleManager Manager { get; } = new SimulatedBleManager(new SimulatedBaseDevice()) { AsksPermissions = true };

        /// <summary>Available; Disabled when Bluetooth is off; Denied when the permission is refused.</summary>
        public static AccessState AccessState { get => Manager.AccessState; set => Manager.AccessState = value; }

        public static SimulatedBaseDevice Device => Manager.Device;

        /// <summary>
        /// The host's `ble` input: off/on switch the phone's Bluetooth, away/near take the device out of range and back ("near MYXID": another unit),
        /// fail makes the next connection to it fail. Out of reach, a connected device reports Disconnected.
        /// </summary>
        public static bool Set(string state)
        {
            var words = state.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && (words.Length > 2 || words[0] != "near" || words[1].Length != 12))
                return false;
            if (words.Length == 2)
                Device.Myxid = words[1].ToUpperInvariant();
            switch (words.FirstOrDefault())
            {
                case "off": AccessState = AccessState.Disabled; break;
                case "on": AccessState = AccessState.Available; break;
                case "away": Device.InRange = false; break;
                case "near": Device.InRange = true; break;
                case "fail": Manager.FailNextConnection = true; break;
                default: return false;
            }
            if (!Manager.Reaches) Manager.LostReach();
            return true;
        }
    }

    public class SimulatedBleManager : IBleManager
    {
        readonly SimulatedPeripheral _peripheral;
        IDisposable _scan;
        IObserver<ScanResult> _scanObserver;

        public SimulatedBleManager(SimulatedBaseDevice device) => _peripheral = new SimulatedPeripheral(this, device);

        public SimulatedBaseDevice Device => _peripheral.Device;

        public AccessState AccessState { get; set; } = AccessState.Available;

        public bool IsScanning => _scan != null;

        /// <summary>The next connection fails as the phone's Bluetooth stack reports a failed GATT connection (status 133).</summary>
        public bool FailNextConnection { get; set; }

        /// <summary>The phone's manager first asks the host for the Bluetooth runtime permissions (Android 12+).</summary>
        public bool AsksPermissions { get; set; }

        static readonly string[] Permissions = { Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect };

        /// <summary>Asks for missing permissions (a host dialog), then emits the adapter's state (Denied if refused) and completes.</summary>
        public IObservable<AccessState> RequestAccess() => Observable.FromAsync(async () =>
        {
            if (!AsksPermissions)
                return AccessState;
            HostDialog asked = null;
            void Opened(HostDialog dialog) => asked = dialog;
            if (!Permissions.All(AndroidHostBridge.IsPermissionGranted))
            {
                AndroidHostBridge.DialogOpened += Opened;
                AndroidHostBridge.RequestPermissions(AndroidHostBridge.CurrentActivity, Permissions, 0x5B1E);
                AndroidHostBridge.DialogOpened -= Opened;
            }
            while (asked?.IsOpen == true)
                await Task.Delay(50).ConfigureAwait(false);
            return Permissions.All(AndroidHostBridge.IsPermissionGranted) ? AccessState : AccessState.Denied;
        });

        /// <summary>Finds the device every second while it is in range and advertises a wanted service.</summary>
        public IObservable<ScanResult> Scan(ScanConfig config) => Observable.Create<ScanResult>(observer =>
        {
            var scan = Observable.Interval(TimeSpan.FromSeconds(1))
                .Where(_ => AccessState == AccessState.Available && Device.InRange
                    && (config.ServiceUuids.Count == 0 || config.ServiceUuids.Exists(u => string.Equals(u, SimulatedBaseDevice.AdvertisedService, StringComparison.OrdinalIgnoreCase))))
                .Subscribe(_ => observer.OnNext(new ScanResult(_peripheral)));
            lock (this)
            {
                _scan = scan;
                _scanObserver = observer;
            }
            return Disposable.Create(() => EndScan(scan));
        });

        public void StopScan()
        {
            var observer = _scanObserver;
            EndScan(_scan);
            observer?.OnCompleted();
        }

        void EndScan(IDisposable scan)
        {
            scan?.Dispose();
            lock (this)
            {
                if (_scan == scan)
                {
                    _scan = null;
                    _scanObserver = null;
                }
            }
        }

        internal bool Reaches => AccessState == AccessState.Available && Device.InRange;

        internal void LostReach() => _peripheral.LostReach();
    }

    /// <summary>The base device as the phone sees it: one peripheral with its one service and characteristic.</summary>
    class SimulatedPeripheral : IPeripheral, IGattService, IGattCharacteristic
    {
        readonly SimulatedBleManager _manager;
        readonly Subject<ConnectionState> _status = new Subject<ConnectionState>();
        readonly Subject<GattCharacteristicResult> _notifications = new Subject<GattCharacteristicResult>();
        readonly Subject<BleException> _failed = new Subject<BleException>();
        volatile bool _notifying;
        int _connection;

        public SimulatedPeripheral(SimulatedBleManager manager, SimulatedBaseDevice device)
        {
            _manager = manager;
            Device = device;
        }

        public SimulatedBaseDevice Device { get; }

        public string Uuid => Device.Myxid;

        public string Name => Device.Name;

        public ConnectionState Status { get; private set; } = ConnectionState.Disconnected;

        string IGattService.Uuid => SimulatedBaseDevice.GattService;

        public IObservable<ConnectionState> WhenStatusChanged() => _status;

        public IObservable<BleException> WhenConnectionFailed() => _failed;

        /// <summary>Connected after a short while, or back to Disconnected when the device is out of reach or the connection fails.</summary>
        public void Connect(ConnectionConfig config)
        {
            var connection = SetStatus(ConnectionState.Connecting, true);
            Task.Delay(300).ContinueWith(_ =>
            {
                if (connection != _connection)
                    return;
                var failed = _manager.FailNextConnection;
                _manager.FailNextConnection = false;
                if (failed)
                    _failed.OnNext(new BleException("Connection failed - 133"));
                if (connection == _connection)
                    SetStatus(_manager.Reaches && !failed ? ConnectionState.Connected : ConnectionState.Disconnected, false);
            });
        }

        /// <summary>The device out of reach: a connection (or an attempt) ends Disconnected.</summary>
        internal void LostReach()
        {
            if (Status != ConnectionState.Disconnected)
                SetStatus(ConnectionState.Disconnected, true);
        }

        public void CancelConnection() => SetStatus(ConnectionState.Disconnected, true);

        int SetStatus(ConnectionState status, bool newConnection)
        {
            var connection = newConnection ? Interlocked.Increment(ref _connection) : _connection;
            if (status != ConnectionState.Connected)
                _notifying = false;
            Status = status;
            _status.OnNext(status);
            return connection;
        }

        public IObservable<IGattService> GetKnownService(string serviceUuid)
            => string.Equals(serviceUuid, SimulatedBaseDevice.GattService, StringComparison.OrdinalIgnoreCase)
                ? Observable.Return<IGattService>(this) : Observable.Empty<IGattService>();

        public IObservable<IGattCharacteristic> GetKnownCharacteristic(string characteristicUuid, bool throwIfNotFound = false)
            => string.Equals(characteristicUuid, SimulatedBaseDevice.Characteristic, StringComparison.OrdinalIgnoreCase)
                ? Observable.Return<IGattCharacteristic>(this)
                : throwIfNotFound ? Observable.Throw<IGattCharacteristic>(new BleException("Characteristic not found: " + characteristicUuid)) : Observable.Empty<IGattCharacteristic>();

        public IObservable<GattCharacteristicResult> WhenNotificationReceived() => _notifications;

        public IObservable<IGattCharacteristic> EnableNotifications(bool enable, bool useIndicationsIfAvailable = false)
            => Observable.Defer(() =>
            {
                _notifying = enable;
                return Observable.Return<IGattCharacteristic>(this);
            });

        /// <summary>The device answers each write with one notification, a little later and only while it is still reachable.</summary>
        public IObservable<GattCharacteristicResult> Write(byte[] data, bool withResponse = true)
            => Observable.Defer(() =>
            {
                var connection = _connection;
                if (!_manager.Reaches)
                    return Observable.Return(new GattCharacteristicResult(data));
                var reply = Encoding.UTF8.GetBytes(Device.Answer(Encoding.UTF8.GetString(data)));
                Task.Delay(SimulatedBaseDevice.ReplyDelay).ContinueWith(_ =>
                {
                    if (connection == _connection && Status == ConnectionState.Connected && _notifying && _manager.Reaches)
                        _notifications.OnNext(new GattCharacteristicResult(reply));
                });
                return Observable.Return(new GattCharacteristicResult(data));
            });
    }
}
