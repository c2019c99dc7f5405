/*
 * Runs a configuration session with one BLE peripheral over a single GATT characteristic that
 * carries JSON request and reply frames. Start connects, and the connection status callbacks then
 * look up the service and the characteristic and turn on notifications. The first command reads
 * the device id, which is checked against an activation code before status polling, Wi-Fi list
 * scanning and polling for the connected network begin. WriteCommand queues commands and
 * SendNextCommand sends them one at a time; each notification frees the link, runs the branch for
 * the answered command, then sends the next queued frame, and a 30-second timer stops the session
 * if no reply comes. Results go out through BehaviorSubjects, and SetWifi and
 * AvailableWifiConnections poll shared volatile fields, with the disposal of
 * _statusMonitoringSubscription marking a session as ended.
 */
using Zenvaria.Interfaces.BleServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zenvaria.DataStructures.Delegates;
using Zenvaria.DataStructures.Models.BLE;
using GalriTo.DataStructures.Enum;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Shiny.BluetoothLE;

namespace Zenvaria.Ble.Classes
{
    /// <summary>
    /// Members take lock(this) around state shared by BLE callbacks, Rx timer callbacks and awaited
    /// polling loops; the volatile fields are read without the lock by SetWifi and
    /// AvailableWifiConnections.
    /// </summary>
    public class BleDevice : IBleDevice
    {
        #region BLE Messages

        /// <summary>
        /// Holds the data fields that any reply may carry. Each reply fills only the fields for its
        /// command, named in the comments above each property, and fields missing from the JSON
        /// keep their defaults of null or 0.
        /// </summary>
        public class BleResultData
        {
            // get_interface_version
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Also read from get_build_number replies, where it is published as the build number
            /// text.
            /// </summary>
            [JsonProperty("version")]
            public int Version { get; set; }

            // get_ssid
            [JsonProperty("ssid")]
            public string Ssid { get; set; }

            // get_ap_item
            [JsonProperty("security")]
            public string Security { get; set; }

            // get_ap_item
            [JsonProperty("rssi")]
            public int Rssi { get; set; }

            // get_ap_list_count
            // get_ssid_count
            [JsonProperty("count")]
            public int Count { get; set; }

            // get_myxid
            [JsonProperty("myxid")]
            public string Myxid { get; set; }

            // get_wifi_test_result
            [JsonProperty("result")]
            public int Result { get; set; }

            // get_status
            [JsonProperty("service_type")]
            public string ServiceType { get; set; }

            // get_status
            [JsonProperty("inservice")]
            public string InService { get; set; }
        }

        /// <summary>
        /// The resp part of a reply. The handlers treat Code 200 as success, and for
        /// start_wifi_test they treat 500 as a reason to retry later.
        /// </summary>
        private class BleResult
        {
            [JsonProperty("code")]
            public int Code { get; set; }

            [JsonProperty("data")]
            public BleResultData Data { get; set; }
        }

        /// <summary>
        /// A whole reply frame as parsed from one notification. Req names the command being
        /// answered and picks the handler branch.
        /// </summary>
        private class BleResponse
        {
            /// <summary>
            /// WriteCommand sends each enum member's numeric value, and the number in a reply is
            /// mapped back through this enum, so each member's value is what goes over the link.
            /// </summary>
            [JsonProperty("req")]
            public BleCommand Req { get; set; }

            /// <summary>
            /// Transaction id carried in the frame; WriteCommand numbers outgoing frames from _tid.
            /// </summary>
            [JsonProperty("tid")]
            public int Tid { get; set; }

            [JsonProperty("resp")]
            public BleResult Resp { get; set; }
        }

        /// <summary>
        /// Numeric command codes sent as the req field. Log lines print the member names through
        /// ToString and the {command:G} format.
        /// </summary>
        private enum BleCommand
        {
            get_interface_version = 1,
            get_myxid = 2,
            get_board_name = 3,
            get_build_number = 4,
            get_status = 5,
            get_ssid_count = 6,
            insert_ssid = 7,
            delete_ssid = 8,
            get_ssid = 9,
            get_ap_list_count = 10,
            start_scan = 11,
            get_ap_item = 12,
            start_wifi_test = 13,
            get_wifi_test_result = 14,
            get_rssi = 15,
        };

        #endregion BLE Messages

        #region Subjects

        /// <summary>
        /// Bit mask of the status parts received since the last reset. It starts at
        /// IN_LOADING_BIT_MASK (0), Stop resets it to that, and InLoadingStatus maps it to true
        /// until all three bits are present.
        /// </summary>
        private BehaviorSubject<int> _inLoadingStatusBehaviorSubject { get; } = new BehaviorSubject<int>(IN_LOADING_BIT_MASK);
        /// <summary>
        /// The constructor, Start and Stop set this and the next subject to the not-connected and
        /// offline constants; get_status replies overwrite them with the device's strings, which
        /// are null if the reply leaves them out.
        /// </summary>
        private BehaviorSubject<string> _serviceTypeBehaviorSubject = new BehaviorSubject<string>(null);
        private BehaviorSubject<string> _inServiceBehaviorSubject = new BehaviorSubject<string>(null);
        /// <summary>
        /// Network name from get_ssid. ConnectedWifiName passes it on only while the service type
        /// equals the dial-out Wi-Fi constant.
        /// </summary>
        private BehaviorSubject<string> _connectedWifiNameBehaviorSubject = new BehaviorSubject<string>(string.Empty);
        /// <summary>
        /// Filled from the version number in the get_build_number reply.
        /// </summary>
        private BehaviorSubject<string> _buildNumberBehaviorSubject = new BehaviorSubject<string>(string.Empty);
        /// <summary>
        /// A plain Subject, so subscribers get only values raised after they subscribe: true when
        /// the id matches, false when it doesn't, and null when a connection attempt ends in a
        /// disconnect.
        /// </summary>
        private Subject<bool?> _validDeviceNotificationSubject = new Subject<bool?>();

        #endregion Subjects

        /***** BIT MASK CONSTANTS *****/
        private const int IN_SERVICE_UPDATED_BIT_MASK = 1 << 0;
        private const int SERVICE_TYPE_UPDATED_BIT_MASK = 1 << 1;
        private const int WIFI_NAME_UPDATED_BIT_MASK = 1 << 2;
        /// <summary>
        /// Equals 7 (1 | 2 | 4); InLoadingStatus reports loading until the mask is exactly this
        /// value.
        /// </summary>
        private const int ALL_UPDATED_BIT_MASK = IN_SERVICE_UPDATED_BIT_MASK | SERVICE_TYPE_UPDATED_BIT_MASK | WIFI_NAME_UPDATED_BIT_MASK;
        /// <summary>
        /// Zero means no status part has been received yet.
        /// </summary>
        private const int IN_LOADING_BIT_MASK = 0;

        /***** private variables *****/
        private IPeripheral _bleDevice = null;
        /// <summary>
        /// The peripheral given at construction: Stop clears _bleDevice, and Start sets it again.
        /// </summary>
        private readonly IPeripheral _peripheral;
        /// <summary>
        /// Device id from the get_myxid reply; TestMyxId compares its last six characters with the
        /// activation code.
        /// </summary>
        private string _myMyxid = null;
        /// <summary>
        /// Written into each frame and incremented once per command; Start and Stop reset it to 1.
        /// </summary>
        private volatile int _tid = 1;
        private IGattService _gattService = null;
        private IGattCharacteristic _gattCharacteristic = null;
        /// <summary>
        /// Index of the next access point to request with get_ap_item; each entry built from a
        /// reply also stores it as its Index.
        /// </summary>
        private volatile int _wifiScanIndex = 0;
        /// <summary>
        /// Upper bound of the get_ap_item loop, which requests items while _wifiScanIndex is below
        /// this value.
        /// </summary>
        private volatile int _wifiCount = 0;
        /// <summary>
        /// Set when a start_scan reply arrives, and cleared 10 seconds after a round finishes.
        /// SetWifi waits on it, and StartWifiScan will not start a scan while it is set.
        /// </summary>
        private volatile bool _isWifiUpdating = false;
        /// <summary>
        /// Outcome of a SetWifi attempt: 0 while pending, 200 on success, otherwise the failing
        /// reply code or 400 for a failed Wi-Fi test. SetWifi polls it.
        /// </summary>
        private volatile int _configPasswordResult = 0;
        /// <summary>
        /// Stops the 5-second poll from queuing another get_status before the previous one is
        /// answered.
        /// </summary>
        private volatile bool _pendingStatusCommand = false;
        /// <summary>
        /// The list given to callers. Entries are updated in place by index, and Start creates a
        /// new list for each session.
        /// </summary>
        private ObservableCollection<AvailableWifiConnection> _availableWifiNetworks = null;
        /// <summary>
        /// Holds the get_status poll. Once Stop disposes it, WriteCommand, the delayed write,
        /// notification handling and the async waits treat the session as over; the waits capture
        /// this instance, so a new one created by a later Start does not restart them.
        /// </summary>
        private CompositeDisposable _statusMonitoringSubscription = null;
        /// <summary>
        /// Holds the get_ssid_count poll. The poll disposes it when scanning is stopped, and
        /// AllowWifiScan replaces it.
        /// </summary>
        private CompositeDisposable _wifiStateMonitoringSubscription = null;
        /// <summary>
        /// Token from the latest SetWifi call; the Wi-Fi test handlers and the open-network wait
        /// stop once it is cancelled.
        /// </summary>
        private CancellationToken _userCancellationToken;

        /***** IDisposables *****/
        private IDisposable _deviceStatusSubscription = null;
        private IDisposable _connectionFailedSubscription = null;

        /// <summary>
        /// Pending known-service lookup. While it is non-null, a repeated Connected status does not
        /// start a second lookup.
        /// </summary>
        private IDisposable _serviceSubscription = null;
        private IDisposable _characterSubscription = null;
        private IDisposable _characterNotificationSubscription = null;
        private IDisposable _characterWriteSubscription = null;
        private IDisposable _enableNotificationsSubscription = null;
        /// <summary>
        /// 30-second reply timer for the frame on the wire. Non-null means a reply is expected; a
        /// notification that arrives while it is null is ignored.
        /// </summary>
        private IDisposable _commandQueueTimerSubscription = null;
        /// <summary>
        /// Serialized JSON frames waiting to be written; only one frame is on the wire at a time.
        /// </summary>
        private Queue<string> _commandQueue = new Queue<string>();
        /// <summary>
        /// The frame written and awaiting its reply; while it is set, SendNextCommand leaves the
        /// queue alone.
        /// </summary>
        private string _outstandingPacket = null;
        /// <summary>
        /// Makes Start and Stop each run their setup or teardown only once per session; IsStuck
        /// reads it too.
        /// </summary>
        private volatile bool _running = false;
        /// <summary>
        /// Set on Connecting and cleared on Connected. A disconnect while it is set is reported as
        /// a failed attempt (null), not as a lost connection.
        /// </summary>
        private volatile bool _tryingToConnect = false;
        /// <summary>
        /// Counts finished Wi-Fi list rounds; AvailableWifiConnections waits until it is non-zero.
        /// </summary>
        private volatile int _wifiQueryRounds = 0;
        /// <summary>
        /// SetWifi sets this to halt list scanning and the SSID-count poll while a network is being
        /// configured.
        /// </summary>
        private volatile bool _stopWifiScan = false;
        /// <summary>
        /// Result of the id check: true on a match, false on a non-blank mismatch, and null before
        /// any check or after a timeout. IsStuck reads null on a stopped session as stuck.
        /// </summary>
        private bool? _isDeviceToActivate = null;
        /// <summary>
        /// True when the chosen network has no security. The insert_ssid reply then waits for the
        /// service to go live instead of running the Wi-Fi test.
        /// </summary>
        private bool _isOpenedWifiNetwork = false;
        /// <summary>
        /// Number of stored networks from the last get_ssid_count reply.
        /// DeleteAllActivatedWifiNetworks sends that many deletes, and get_ssid publishes a name
        /// only when it is positive.
        /// </summary>
        private int _ssidCount;
        #region Properties

        /// <summary>
        /// True while any of the three status parts is missing. For example, a mask of 3 (service
        /// type and in-service received, no Wi-Fi name) still reads as loading.
        /// </summary>
        public IObservable<bool> InLoadingStatus
        {
            get
            {
                return _inLoadingStatusBehaviorSubject
                    .Select(x => x != ALL_UPDATED_BIT_MASK);
            }
        }

        public IObservable<string> ServiceType
        {
            get
            {
                return _serviceTypeBehaviorSubject;
            }
        }

        public IObservable<string> InService
        {
            get
            {
                return _inServiceBehaviorSubject;
            }
        }

        /// <summary>
        /// The service type is read each time a name arrives, not when the type changes, so a name
        /// that arrives while the type is not dial-out comes through as empty.
        /// </summary>
        public IObservable<string> ConnectedWifiName
        {
            get
            {
                return _connectedWifiNameBehaviorSubject
                    .Select(v => _serviceTypeBehaviorSubject.Value == ZenvariaBleConfigService.WiFiStatusDialoutConstant ? v : string.Empty);
            }
        }

        public IObservable<string> BuildNumber
        {
            get
            {
                return _buildNumberBehaviorSubject;
            }
        }

        /// <summary>
        /// Called for BLE errors and reply parse failures. It is invoked with no null check, so it
        /// needs to be assigned before Start.
        /// </summary>
        public ExceptionHandleDelegate OnUserErrorDelegate { get; set; }

        #endregion Properties

        #region Private Properties

        private IZenvariaBleConfigService ZenvariaBleConfigService { get; }

        private IBleActivationCodeService BleActivationCodeService { get; }

        private ILoggerService LoggerService { get; }

        private ICslRepository CslRepository { get; }

        private IJsonDataFilterService JsonDataFilterService { get; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Sets both status subjects to their disconnected values and keeps the peripheral; nothing
        /// connects until Start.
        /// </summary>
        public BleDevice(
            IPeripheral device,
            IBleActivationCodeService bleActivationCodeService,
            IZenvariaBleConfigService zenvariaBleConfigService,
            ILoggerService loggerService,
            ICslRepository cslRepository,
            IJsonDataFilterService jsonDataFilterService
            )
        {
            LoggerService = loggerService;
            ZenvariaBleConfigService = zenvariaBleConfigService;
            BleActivationCodeService = bleActivationCodeService;
            CslRepository = cslRepository;
            JsonDataFilterService = jsonDataFilterService;
            _serviceTypeBehaviorSubject.OnNext(ZenvariaBleConfigService.WiFiStatusNotConnectedConstant);
            _inServiceBehaviorSubject.OnNext(ZenvariaBleConfigService.ZenvariaServiceOfflineConstant);
            _bleDevice = _peripheral = device;
        }

        ~BleDevice()
        {
        }

        /// <summary>
        /// Resets all per-session state, subscribes to connection status and connection failures,
        /// and asks the peripheral to connect with auto-connect off. A call while already running
        /// only returns the subject. The id check result comes later on that subject, and values
        /// raised before a caller subscribes are lost.
        /// </summary>
        public IObservable<bool?> Start()
        {
            LoggerService.ToCrashlytics("TeloAirBLE.Start()");
            lock (this)
            {
                if (!_running)
                {
                    _running = true;
                    _bleDevice = _peripheral;
                    _wifiQueryRounds = 0; // allow a scan when switch to this device
                    _stopWifiScan = false; // a session stopped during SetWifi left scanning prevented
                    // New disposables for each session: Stop disposed the old ones, and code that
                    // captured them still sees them as disposed.
                    _statusMonitoringSubscription = new CompositeDisposable();
                    _wifiStateMonitoringSubscription = new CompositeDisposable();
                    _tid = 1;
                    _wifiScanIndex = 0;
                    _wifiCount = 0;
                    _isWifiUpdating = false;
                    _serviceTypeBehaviorSubject.OnNext(ZenvariaBleConfigService.WiFiStatusNotConnectedConstant);
                    _inServiceBehaviorSubject.OnNext(ZenvariaBleConfigService.ZenvariaServiceOfflineConstant);
                    _pendingStatusCommand = false;
                    _availableWifiNetworks = new ObservableCollection<AvailableWifiConnection>();
                    _commandQueue = new Queue<string>();
                    _outstandingPacket = null;

                    var connectionConfig = new ConnectionConfig();
                    connectionConfig.AutoConnect = false;
                    // Status changes drive the rest of the setup chain through TeloAirStatus.
                    _deviceStatusSubscription = _bleDevice.WhenStatusChanged().Subscribe(
                        (status) => TeloAirStatus(status),
                        (exception) => { OnBleError(exception); });

                    _connectionFailedSubscription = _bleDevice.WhenConnectionFailed().Subscribe(
                        (exception) => { OnBleError(exception); });

                    // The outcome of the connection arrives through the two subscriptions above.
                    _bleDevice.ConnectIf(connectionConfig);
                }
            }

            return _validDeviceNotificationSubject;
        }

        /// <summary>
        /// Tears down a running session under the lock. It resets the loading mask, disposes both
        /// polls so that writes and waits see the session as over, turns notifications off,
        /// disposes every subscription, cancels the connection and restores the initial values.
        /// Does nothing when not running.
        /// </summary>
        public void Stop()
        {
            LoggerService.ToCrashlytics("TeloAirBLE.Stop()");
            lock (this)
            {
                if (_running)
                {
                    // Back to 0, so InLoadingStatus reads true again for the next session.
                    _inLoadingStatusBehaviorSubject.OnNext(IN_LOADING_BIT_MASK);
                    // This disposal is the session-ended signal checked by WriteCommand, pending
                    // writes and the async waits.
                    _statusMonitoringSubscription.Dispose();
                    _wifiStateMonitoringSubscription.Dispose();
                    _gattCharacteristic?.EnableNotifications(false, false);
                    _gattCharacteristic = null;

                    _enableNotificationsSubscription?.Dispose();
                    _enableNotificationsSubscription = null;
                    _deviceStatusSubscription?.Dispose();
                    _deviceStatusSubscription = null;
                    _connectionFailedSubscription?.Dispose();
                    _connectionFailedSubscription = null;
                    _serviceSubscription?.Dispose();
                    _serviceSubscription = null;
                    _characterSubscription?.Dispose();
                    _characterSubscription = null;
                    _characterNotificationSubscription?.Dispose();
                    _characterNotificationSubscription = null;
                    _characterWriteSubscription?.Dispose();
                    _characterWriteSubscription = null;
                    _bleDevice?.CancelConnection();
                    _bleDevice = null;
                    _gattService = null;
                    _tid = 1;
                    _wifiScanIndex = 0;
                    _wifiCount = 0;
                    _isWifiUpdating = false;
                    _serviceTypeBehaviorSubject.OnNext(ZenvariaBleConfigService.WiFiStatusNotConnectedConstant);
                    _inServiceBehaviorSubject.OnNext(ZenvariaBleConfigService.ZenvariaServiceOfflineConstant);
                    _pendingStatusCommand = false;
                    _commandQueue = new Queue<string>();
                    // Cancelling the reply timer keeps CommandQueueTimeout from firing after the
                    // stop; with the timer null, late notifications are dropped.
                    _commandQueueTimerSubscription?.Dispose();
                    _commandQueueTimerSubscription = null;
                    _outstandingPacket = null;
                    _running = false;
                }
            }
        }

        /// <summary>
        /// Polls every 500 ms until a first Wi-Fi list round has finished or the session captured
        /// on entry ends. Returns the live list, which later rescans keep changing, or null if the
        /// session stopped first.
        /// </summary>
        public async Task<ObservableCollection<AvailableWifiConnection>> AvailableWifiConnections()
        {
            // Captured so that a Stop followed by a new Start during the wait still ends this wait
            // instead of following the new session.
            CompositeDisposable statusSubscrpt = _statusMonitoringSubscription;
            while (_wifiQueryRounds == 0 && !statusSubscrpt.IsDisposed)
            {
                await Task.Delay(500);
            }
            return statusSubscrpt.IsDisposed ? null : _availableWifiNetworks;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps the connection status onto the setup chain. Connected looks up the known service
        /// once; Connecting drops any earlier lookup and marks an attempt; a disconnect either
        /// reports a failed attempt (null) or drops the lookup so that the next Connected repeats
        /// it.
        /// </summary>
        private void TeloAirStatus(ConnectionState status)
        {
            lock (this)
            {
                LoggerService.Debug("TeloAirBLE.ConnectionStatus: \"" + _bleDevice?.Name + "\" is " + status.ToString());
                switch (status)
                {
                    case ConnectionState.Connected:
                        _tryingToConnect = false;
                        // A second Connected while the lookup still exists is ignored.
                        if (_serviceSubscription == null)
                        {
                            CslRepository.LogDebugMessage("ConnectionStatus.Connected");
                            LoggerService.ToCrashlytics("TeloAirBLE.ConnectionStatus: attempting get service");
                            _serviceSubscription = _bleDevice?.GetKnownService(ZenvariaBleConfigService.TeloAirClearTextServiceGuid).Subscribe(
                                (service) => TeloAirService(service),
                                (exception) => { OnBleError(exception); });
                        }
                        else
                        {
                            LoggerService.ToCrashlytics("TeloAirBLE.ConnectionStatus: get service already set up");
                        }
                        break;

                    case ConnectionState.Disconnected:
                    case ConnectionState.Disconnecting:
                        if (_tryingToConnect)
                        {
                            _tryingToConnect = false;
                            _validDeviceNotificationSubject.OnNext(null);
                        }
                        else
                        {
                            _serviceSubscription?.Dispose();
                            _serviceSubscription = null;
                        }
                        CslRepository.LogDebugMessage("ConnectionStatus.Disconnected");
                        break;

                    case ConnectionState.Connecting:
                        _serviceSubscription?.Dispose();
                        _serviceSubscription = null;
                        _tryingToConnect = true;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the service and looks up the known characteristic; if the service is found again,
        /// the new lookup replaces the earlier one.
        /// </summary>
        private void TeloAirService(IGattService service)
        {
            lock (this)
            {
                LoggerService.ToCrashlytics("TeloAirBLE.ServiceFound: " + service.Uuid);
                CslRepository.LogDebugMessage("Bluetooth Service discovered");
                _characterSubscription?.Dispose();
                _gattService = service;
                _characterSubscription = service.GetKnownCharacteristic(
                    ZenvariaBleConfigService.TeloAirCharacteristicGuid, true)
                    .Subscribe(
                        (characteristic) => TeloAirCharacteristic(characteristic),
                        (exception) => { OnBleError(exception); });
            }
        }

        /// <summary>
        /// Subscribes to notifications before turning them on, so the handler exists before any
        /// reply arrives. Once notifications are on, the id request starts the command exchange.
        /// </summary>
        private void TeloAirCharacteristic(IGattCharacteristic charac)
        {
            lock (this)
            {
                LoggerService.ToCrashlytics("TeloAirBLE.CharacteristicFound - " + _gattService.Uuid);
                CslRepository.LogDebugMessage("Bluetooth Characteristic discovered");
                _gattCharacteristic = charac;
                _characterNotificationSubscription?.Dispose();
                _characterNotificationSubscription = _gattCharacteristic.WhenNotificationReceived().Subscribe(
                    (characNotification) => CharacteristicNotification(characNotification),
                    (exception) => { OnBleError(exception); });

                _enableNotificationsSubscription = _gattCharacteristic.EnableNotifications(true).Subscribe(
                    (gattChar) =>
                    {
                        WriteCommand(BleCommand.get_myxid);
                    },
                    (exception) => { OnBleError(exception); });
            }
        }

        /// <summary>
        /// Runs on the get_myxid reply. On a match it reports true, queues get_build_number, whose
        /// reply starts the Wi-Fi scan, and starts the 5-second status poll and the 6-second
        /// SSID-count poll. On a mismatch, Stop runs before false is emitted, so subscribers see a
        /// session that is already torn down.
        /// </summary>
        private void HandleReadMyxIdResult(BleResponse response, GattCharacteristicResult cmdResult)
        {
            _myMyxid = response.Resp?.Data?.Myxid;
            LoggerService.Debug("TeloAirBLE.Found: " + _myMyxid);

            if (TestMyxId())
            {
                CslRepository.LogDebugMessage("BLE Device found: " + _myMyxid);
                LoggerService.Info("TeloAirBLE.FOUND: OK");
                LoggerService.Debug("TeloAirBLE.FOUND: " + _myMyxid);
                _validDeviceNotificationSubject.OnNext(true);

                WriteCommand(BleCommand.get_build_number);

                // Adding both polls to the session's disposables means Stop ends them.
                _statusMonitoringSubscription.Add(StartConnectionStatusMonitoring());
                _wifiStateMonitoringSubscription.Add(StartWifiStateMonitoring());
            }
            else
            {
                Stop();
                _validDeviceNotificationSubject.OnNext(false);
            }
        }

        /// <summary>
        /// Every 5 seconds, queues get_status unless one is still unanswered; the get_status
        /// handler clears the flag.
        /// </summary>
        private IDisposable StartConnectionStatusMonitoring()
        {
            return Observable.Interval(TimeSpan.FromSeconds(5)).Subscribe(_ =>
            {
                lock (this)
                {
                    if (!_pendingStatusCommand)
                    {
                        _pendingStatusCommand = true;
                        WriteCommand(BleCommand.get_status);
                    }
                }
            },
            exception => OnSubscriptionError(exception));
        }

        /// <summary>
        /// Every 6 seconds, asks for the stored SSID count, whose reply leads to get_ssid for the
        /// connected network's name. While scanning is stopped, the next tick disposes the holder
        /// and ends the poll; AllowWifiScan starts a new one.
        /// </summary>
        private IDisposable StartWifiStateMonitoring()
        {
            return Observable.Interval(TimeSpan.FromSeconds(6)).Subscribe(_ =>
            {
                if (_stopWifiScan)
                {
                    _wifiStateMonitoringSubscription.Dispose();
                }
                else
                {
                    WriteCommand(BleCommand.get_ssid_count);
                }
            },
            exception => OnSubscriptionError(exception));
        }

        /// <summary>
        /// Matches when the id is longer than six characters and its last six equal the first six
        /// of the activation code. For example, id ABCDEF123456 and code 123456XYZ both give
        /// 123456. Sets _isDeviceToActivate to true on a match and false for any other non-blank
        /// id; a null or blank id leaves it unchanged.
        /// </summary>
        public bool TestMyxId()
        {
            if (_myMyxid?.Length > 6)
            {
                var myCode = BleActivationCodeService.ActivationCode?.Substring(0, 6);
                var deviceCode = _myMyxid?.Substring(_myMyxid.Length-6);
                if(myCode != null && myCode == deviceCode)
                {
                    LoggerService.Debug("testMyxId Using TELO: " + _myMyxid);
                    _isDeviceToActivate = true;
                    return true;
                }
            }

            if (!string.IsNullOrWhiteSpace(_myMyxid))
            {
                _isDeviceToActivate = false;
            }
            return false;
        }

        /// <summary>
        /// Handles one reply. It accepts the reply only while a reply timer is pending, clears the
        /// outstanding frame, parses the JSON, runs the branch for the answered command and then
        /// sends the next queued frame. Branches may queue more commands or schedule them on
        /// timers, and this is how scans, tests and retries move forward.
        /// </summary>
        private void CharacteristicNotification(GattCharacteristicResult cmdResult)
        {
            lock (this)
            {
                // With no pending reply timer, the frame has already timed out or the session has
                // stopped, so the notification is dropped and nothing is sent.
                if (_commandQueueTimerSubscription == null)
                {
                    return;
                }
                _commandQueueTimerSubscription.Dispose();
                _commandQueueTimerSubscription = null;
                _outstandingPacket = null;

                // After a stop, nothing more is processed or sent.
                if (_statusMonitoringSubscription.IsDisposed)
                {
                    return;
                }
            }

            // Parsing and the handlers run outside the lock; WriteCommand and SendNextCommand take
            // it again themselves.
            var data = cmdResult.Data;
            if (data == null)
            {
                return;
            }

            var str = Encoding.UTF8.GetString(data, 0, data.Length);
            LoggerService.Debug("TeloAirBLE.CharacteristicNotification: " + str);
            BleResponse response;
            try
            {
                // An empty notification deserializes to null and is reported like malformed JSON.
                response = JsonConvert.DeserializeObject<BleResponse>(str) ?? throw new JsonSerializationException("Empty BLE notification");
                LoggerService.Debug("                          : " + response.ToString());
            }
            catch (JsonException exception)
            {
                // A parse failure returns before SendNextCommand, so the queued frames wait until
                // the next WriteCommand call sends them.
                OnUserErrorDelegate.Invoke(exception);
                return;
            }

            string myLogStr;
            switch (response.Req)
            {
                case BleCommand.get_interface_version:
                    myLogStr = "BLE Interface Version: " + response.Resp?.Data?.Version;
                    LogCommandResult(response.Req, myLogStr);
                    LoggerService.ToCrashlytics(myLogStr);
                    break;

                case BleCommand.get_myxid:
                    myLogStr = "MYXID: " + response.Resp?.Data?.Myxid;
                    LogCommandResult(response.Req, myLogStr);
                    LoggerService.Debug(myLogStr);
                    HandleReadMyxIdResult(response, cmdResult);
                    break;

                case BleCommand.get_board_name:
                    myLogStr = "Board Name: " + response.Resp?.Data?.Name;
                    LogCommandResult(response.Req, myLogStr);
                    LoggerService.Info(myLogStr);
                    break;

                // The build number reply starts the first Wi-Fi scan.
                case BleCommand.get_build_number:
                    _buildNumberBehaviorSubject.OnNext(response.Resp?.Data?.Version.ToString());
                    myLogStr = "Board Version: " + _buildNumberBehaviorSubject.Value;
                    LogCommandResult(response.Req, myLogStr);
                    LoggerService.Info(myLogStr);
                    WriteCommand(BleCommand.start_scan);
                    break;

                // Only a 200 reply updates the subjects. When the service type is not dial-out,
                // there is no Wi-Fi name to wait for, so that bit is reported too and the name is
                // cleared. The pending flag is cleared for any code, so polling goes on.
                case BleCommand.get_status:
                    if (response.Resp.Code == 200)
                    {
                        _serviceTypeBehaviorSubject.OnNext(response.Resp?.Data?.ServiceType);
                        _inLoadingStatusBehaviorSubject.OnNextUpdateMask(SERVICE_TYPE_UPDATED_BIT_MASK);
                        if (_serviceTypeBehaviorSubject.Value != ZenvariaBleConfigService.WiFiStatusDialoutConstant)
                        {
                            _inLoadingStatusBehaviorSubject.OnNextUpdateMask(WIFI_NAME_UPDATED_BIT_MASK);
                            _connectedWifiNameBehaviorSubject.OnNext(string.Empty);
                        }
                        _inServiceBehaviorSubject.OnNext(response.Resp?.Data?.InService);
                        _inLoadingStatusBehaviorSubject.OnNextUpdateMask(IN_SERVICE_UPDATED_BIT_MASK);

                        myLogStr = "service_type: " + _serviceTypeBehaviorSubject.Value + ", inservice: " + _inServiceBehaviorSubject.Value;
                        LoggerService.ToCrashlytics(myLogStr);
                        LogCommandResult(response.Req, myLogStr);
                    }
                    _pendingStatusCommand = false;
                    break;

                // A start_scan reply marks the list as updating and asks how many access points
                // were found.
                case BleCommand.start_scan:
                    if (!_stopWifiScan)
                    {
                        LogCommandResult(response.Req);
                        _isWifiUpdating = true;
                        WriteCommand(BleCommand.get_ap_list_count);
                    }
                    break;

                // A negative count is asked for again after 1 second, zero ends the round, and a
                // positive count trims the list and starts item requests at index 0.
                case BleCommand.get_ap_list_count:
                    if (!_stopWifiScan)
                    {
                        if (response.Resp?.Code == 200)
                        {
                            _wifiScanIndex = 0;
                            long myCount = (long)response.Resp?.Data?.Count;
                            LoggerService.Info($"get_ap_list_count: {myCount}");
                            if (myCount <= -1)
                            {
                                Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                                {
                                    WriteCommand(BleCommand.get_ap_list_count);
                                },
                                exception => OnSubscriptionError(exception));
                            }
                            else if (myCount == 0)
                            {
                                // A round with no access points is finished too.
                                _wifiQueryRounds++;
                                RestartWiFiListScanning();
                            }
                            else
                            {
                                _wifiCount = (int)(myCount - 1);
                                _wifiScanIndex = 0;
                                // Removes entries from the front until the list holds no more than
                                // _wifiCount items, so extra entries from a larger earlier scan do
                                // not remain.
                                while (_availableWifiNetworks.Count > _wifiCount)
                                {
                                    _availableWifiNetworks.RemoveAt(0);
                                }
                                LogCommandResult(response.Req, $"Count: {_wifiCount}");
                                WriteCommand(BleCommand.get_ap_item, "\"index\":0");
                            }
                        }
                    }
                    break;

                // Each 200 reply becomes an entry with the next index and replaces or appends at
                // that position. A non-200 reply leaves the index unchanged, so the same index is
                // requested again. Once the index reaches _wifiCount, the round is counted and a
                // rescan is scheduled.
                case BleCommand.get_ap_item:
                    if (!_stopWifiScan)
                    {
                        if (response.Resp.Code == 200)
                        {
                            var awc = new AvailableWifiConnection()
                            {
                                Ssid = response.Resp?.Data?.Ssid,
                                Security = response.Resp?.Data?.Security,
                                Rssi = response.Resp?.Data?.Rssi.ToString(),
                                Index = _wifiScanIndex++
                            };
                            LogCommandResult(response.Req, $"Index: {awc.Index} Ssid: {awc.Ssid}, Security: {awc.Security}");
                            UpdateAvailableWifi(awc);
                        }

                        if (_wifiScanIndex < _wifiCount)
                        {
                            WriteCommand(BleCommand.get_ap_item, "\"index\":" + _wifiScanIndex);
                        }
                        else
                        {
                            _wifiQueryRounds++;
                            RestartWiFiListScanning();
                        }
                    }
                    break;

                // On success, an open network waits for the service to go live, checked every 70
                // seconds, before the result is set, while a secured network starts the Wi-Fi
                // test. Any other code becomes the SetWifi result at once.
                case BleCommand.insert_ssid:
                    if (response.Resp.Code == 200)
                    {
                        LogCommandResult(response.Req);
                        if (_isOpenedWifiNetwork)
                        {
                            CompositeDisposable waitForTeloOnlineSubscription = new CompositeDisposable();
                            waitForTeloOnlineSubscription.Add(
                                Observable.Interval(TimeSpan.FromSeconds(70)).Subscribe(_ =>
                                {
                                    // A stopped session ends this wait; SetWifi sees the stop
                                    // through its own captured disposable.
                                    if (_statusMonitoringSubscription.IsDisposed)
                                    {
                                        waitForTeloOnlineSubscription.Dispose();
                                    }

                                    // The result takes the insert reply's code, which is 200 in
                                    // this branch, once the service reports live or the token is
                                    // cancelled.
                                    if (_userCancellationToken.IsCancellationRequested || (_inServiceBehaviorSubject.Value == ZenvariaBleConfigService.ZenvariaServiceLiveConstant))
                                    {
                                        _configPasswordResult = response.Resp.Code;
                                        waitForTeloOnlineSubscription.Dispose();
                                    }
                                },
                                exception => OnSubscriptionError(exception)));
                        }
                        else
                        {
                            WriteCommand(BleCommand.start_wifi_test, "\"index\":0");
                        }
                    }
                    else
                    {
                        _configPasswordResult = response.Resp.Code;
                    }
                    break;

                case BleCommand.delete_ssid:
                    LogCommandResult(response.Req);
                    break;

                // Code 200 asks for the test result after 1 second, 500 repeats the test after 15
                // seconds, and any other code ends SetWifi with that code. Replies that arrive
                // after a stop or cancellation are ignored.
                case BleCommand.start_wifi_test:
                    if (!_statusMonitoringSubscription.IsDisposed && !_userCancellationToken.IsCancellationRequested)
                    {
                        LogCommandResult(response.Req, response.Resp.Code.ToString());
                        if (response.Resp.Code == 200)
                        {
                            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                            {
                                WriteCommand(BleCommand.get_wifi_test_result);
                            },
                            exception => OnSubscriptionError(exception));
                        }
                        else if (response.Resp.Code == 500)
                        {
                            Observable.Timer(TimeSpan.FromSeconds(15)).Subscribe(_ =>
                            {
                                WriteCommand(BleCommand.start_wifi_test);
                            },
                            exception => OnSubscriptionError(exception));
                        }
                        else
                        {
                            _configPasswordResult = response.Resp.Code;
                        }
                    }
                    break;

                // A Result of -1 is polled again after 500 ms; 1 becomes 200 and any other value
                // becomes 400, which SetWifi treats as failure.
                case BleCommand.get_wifi_test_result:
                    if (!_statusMonitoringSubscription.IsDisposed && !_userCancellationToken.IsCancellationRequested)
                    {
                        LogCommandResult(response.Req, response.Resp.Code.ToString());
                        if (response.Resp.Code == 200)
                        {
                            if (response.Resp.Data.Result == -1)
                            {
                                Observable.Timer(TimeSpan.FromMilliseconds(500)).Subscribe(_ =>
                                {
                                    WriteCommand(BleCommand.get_wifi_test_result);
                                },
                                exception => OnSubscriptionError(exception));
                            }
                            else if (response.Resp.Data.Result == 1)
                            {
                                _configPasswordResult = 200;
                            }
                            else
                            {
                                _configPasswordResult = 400;
                            }
                        }
                        else
                        {
                            _configPasswordResult = response.Resp.Code;
                        }
                    }
                    break;

                // Records the stored network count for get_ssid and the delete loop, and reads the
                // first stored name when there is one.
                case BleCommand.get_ssid_count:
                    LogCommandResult(response.Req, response.Resp.Code.ToString());
                    if (response.Resp.Code == 200)
                    {
                        long myCount = (long)response.Resp?.Data?.Count;
                        _ssidCount = (int)myCount;
                        if (myCount > 0)
                        {
                            WriteCommand(BleCommand.get_ssid, "\"index\":0");
                        }
                    }
                    break;

                // Publishes the name only while a stored network was counted, then reports the
                // Wi-Fi name bit.
                case BleCommand.get_ssid:
                    if (_ssidCount > 0)
                    {
                        _connectedWifiNameBehaviorSubject.OnNext(response.Resp?.Data?.Ssid);
                        _inLoadingStatusBehaviorSubject.OnNextUpdateMask(WIFI_NAME_UPDATED_BIT_MASK);
                    }
                    LogCommandResult(response.Req, $"SsidCount: {_ssidCount}, WiFi name: {_connectedWifiNameBehaviorSubject.Value}");
                    break;
            }
            // Every parsed reply, handled or not, frees the link for the next queued frame.
            SendNextCommand();
        }

        /// <summary>
        /// Replaces the entry at the item's index when the list is long enough, and appends
        /// otherwise. Example: with 3 entries, index 1 replaces the second entry and index 3 is
        /// appended as the fourth.
        /// </summary>
        private void UpdateAvailableWifi(AvailableWifiConnection newAwc)
        {
            if (_availableWifiNetworks.Count > newAwc.Index)
            {
                _availableWifiNetworks.RemoveAt(newAwc.Index);
                _availableWifiNetworks.Insert(newAwc.Index, newAwc);
            }
            else
            {
                _availableWifiNetworks.Add(newAwc);
            }
        }

        /// <summary>
        /// Waits in 250 ms steps for a list scan to settle, stops scanning, queues deletes for the
        /// stored networks, then inserts the chosen network at index 0 and polls every 200 ms until
        /// a handler sets _configPasswordResult. Returns null if cancelled or stopped during the
        /// first wait, false if the session stops later or is cancelled during the second wait, and
        /// otherwise whether the result is 200. On failure the stored networks are deleted again;
        /// scanning is allowed again in both cases.
        /// </summary>
        public async Task<bool?> SetWifi(AvailableWifiConnection awc, string password, CancellationToken cancellationToken)
        {
            _userCancellationToken = cancellationToken;
            CompositeDisposable statusSubscrpt = _statusMonitoringSubscription;
            while (_isWifiUpdating == true)
            {
                if (_userCancellationToken.IsCancellationRequested || statusSubscrpt.IsDisposed)
                {
                    return null;
                }
                await Task.Delay(250);
            }

            PreventWifiListScan();
            // The deletes are queued before the insert, so they are sent first; every delete
            // targets index 0.
            DeleteAllActivatedWifiNetworks();

            _configPasswordResult = 0;
            // SecurityUI false marks an open network, which changes how the insert reply is
            // handled.
            _isOpenedWifiNetwork = !awc.SecurityUI;
            // JsonConvert.ToString quotes and escapes the SSID and the password, so quotes or
            // backslashes in them stay inside the JSON strings; null becomes an empty string.
            WriteCommand(
                BleCommand.insert_ssid,
                $"\"ssid\":{JsonConvert.ToString(awc.Ssid ?? string.Empty)},\"index\":0,\"password\":{JsonConvert.ToString(password ?? string.Empty)}"
            );

            while ((_configPasswordResult == 0)
                && !statusSubscrpt.IsDisposed
                && !_userCancellationToken.IsCancellationRequested)
            {
                await Task.Delay(200);
            }

            if (statusSubscrpt.IsDisposed)
            {
                return false;
            }

            bool isConnected = _configPasswordResult == 200;
            if (!isConnected)
            {
                DeleteAllActivatedWifiNetworks();
            }

            AllowWifiScan();
            return isConnected;
        }

        private void PreventWifiListScan()
        {
            _stopWifiScan = true;
        }

        /// <summary>
        /// Clears the stop flag and replaces the SSID-count poll, which disposed itself while
        /// scanning was stopped.
        /// </summary>
        private void AllowWifiScan()
        {
            _stopWifiScan = false;
            _wifiStateMonitoringSubscription.Dispose();
            _wifiStateMonitoringSubscription = new CompositeDisposable();
            _wifiStateMonitoringSubscription.Add(StartWifiStateMonitoring());
        }

        /// <summary>
        /// After a round finishes, clears the updating flag after 10 seconds and tries a new scan
        /// after 30 seconds, so each full list is followed by a pause before the next rescan.
        /// </summary>
        private void RestartWiFiListScanning()
        {
            Observable.Timer(TimeSpan.FromSeconds(10)).Subscribe(_ =>
            {
                _isWifiUpdating = false;
            },
            exception => OnSubscriptionError(exception));

            Observable.Timer(TimeSpan.FromSeconds(30)).Subscribe(_ =>
            {
                StartWifiScan();
            },
            exception => OnSubscriptionError(exception));
        }

        /// <summary>
        /// Returns true and sends nothing while scanning is stopped. Otherwise it starts a scan
        /// unless one is still marked as updating, and returns false.
        /// </summary>
        private bool StartWifiScan()
        {
            if (_stopWifiScan)
            {
                return true;
            }

            if (_isWifiUpdating != true)
            {
                WriteCommand(BleCommand.start_scan);
            }

            return false;
        }

        /// <summary>
        /// Queues _ssidCount deletes, all for index 0; the count is copied when the loop starts.
        /// With _ssidCount 2, two deletes are queued.
        /// </summary>
        private void DeleteAllActivatedWifiNetworks()
        {
            if (_ssidCount > 0)
            {
                for (int ssidCount = _ssidCount, x = 0; x < ssidCount; x++)
                {
                    WriteCommand(BleCommand.delete_ssid, $"\"index\":0");
                }
            }
        }

        /// <summary>
        /// Passes BLE errors to the caller's delegate; the session is not stopped here.
        /// </summary>
        private void OnBleError(Exception exception)
        {
            OnUserErrorDelegate.Invoke(exception);
        }

        private void OnSubscriptionError(Exception exception)
        {
            LoggerService.Exception(exception);
        }

        /// <summary>
        /// Logs the written bytes, hiding the whole frame when it contains a password field.
        /// </summary>
        private void CharacteristicWritten(GattCharacteristicResult writeResult)
        {
            if (writeResult.Data == null)
            {
                LoggerService.Debug("Packet written: null");
                return;
            }
            string str = Encoding.UTF8.GetString(writeResult.Data, 0, writeResult.Data.Length);
            LoggerService.Debug("Packet written: " + (str.Contains("\"password\"") ? "<hidden>" : str));
        }


        /// <summary>
        /// Builds a frame of the form {"req":N,"tid":T} with an optional "data" object, pasting the
        /// caller's data in as raw JSON members. It then queues the frame, logs it with passwords
        /// filtered and tries to send. Does nothing once the session has stopped. Example:
        /// get_ap_item with data "index":2 and tid 5 gives {"req":12,"tid":5,"data":{"index":2}}.
        /// </summary>
        private void WriteCommand(BleCommand cmd, string data = null)
        {
            lock (this)
            {
                if (_statusMonitoringSubscription.IsDisposed)
                {
                    return;
                }

                StringBuilder frame = new StringBuilder();
                frame.Append("{\"req\":");
                frame.Append((int)cmd);
                frame.Append(",\"tid\":");
                frame.Append(_tid++);
                if (data != null)
                {
                    frame.Append(",\"data\":{");
                    frame.Append(data);
                    frame.Append("}");
                }
                frame.Append("}");

                _commandQueue.Enqueue(frame.ToString());
                LoggerService.Debug("Queue command: " + cmd.ToString() + "  " + (cmd == BleCommand.insert_ssid ? JsonDataFilterService.FilterPasswordJsonData(data) : frame.ToString()));
                string logDataStr = cmd == BleCommand.insert_ssid ? JsonDataFilterService.FilterPasswordJsonData(data) : data;
                logDataStr = string.IsNullOrWhiteSpace(logDataStr) ? string.Empty : (", data: " + logDataStr);
                CslRepository.LogDebugMessage($"BLE command has been sent: {cmd:G}{logDataStr}");
                SendNextCommand();
            }
        }

        /// <summary>
        /// Writes the next frame only when none is outstanding. The frame is marked outstanding at
        /// once, the write itself happens 25 ms later on a timer, and the 30-second reply timer
        /// starts with the write.
        /// </summary>
        private void SendNextCommand()
        {
            lock (this)
            {
                if (_outstandingPacket == null && _commandQueue.Count > 0)
                {
                    _outstandingPacket = _commandQueue.Dequeue();
                    LoggerService.Debug("Writing packet: " + (_outstandingPacket.Contains("\"password\"") ? "<hidden>" : _outstandingPacket));
                    var myOutstandingPacket = _outstandingPacket;

                    var statusSubscrpt = _statusMonitoringSubscription;
                    // Need to delay current operation a little bit to let the status subscription be completly disposed
                    // in the case of switching to another invalid TELO device.
                    Observable.Timer(TimeSpan.FromMilliseconds(25)).Subscribe(_ =>
                    {
                        // Checked against the session captured when the frame was dequeued, so a
                        // frame from a stopped session is not written.
                        if (!statusSubscrpt.IsDisposed)
                        {
                            _characterWriteSubscription = _gattCharacteristic.Write(Encoding.UTF8.GetBytes(myOutstandingPacket), true).Subscribe(
                                (x) => CharacteristicWritten(x),
                                (exception) => { OnBleError(exception); });

                            // CharacteristicNotification accepts a reply only while this timer is
                            // set.
                            _commandQueueTimerSubscription = Observable.Timer(TimeSpan.FromMilliseconds(30000)).Subscribe(
                                (x) => CommandQueueTimeout(),
                                exception => OnSubscriptionError(exception));
                        }
                    },
                    exception => OnSubscriptionError(exception));
                }
            }
        }

        /// <summary>
        /// With no reply within 30 seconds, the whole session is stopped and the device is marked
        /// as stuck.
        /// </summary>
        private void CommandQueueTimeout()
        {
            lock (this)
            {
                LoggerService.ToCrashlytics("BLE Timed out - Reset connection");
                MarkAsStuck();
                LoggerService.ToCrashlytics("BLE Timed out - STOPPED");
            }
        }

        /// <summary>
        /// Logs the command by its enum name through the G format, adding the data only when it is
        /// not blank.
        /// </summary>
        private void LogCommandResult(BleCommand command, string data = null)
        {
            string logDataStr = string.IsNullOrWhiteSpace(data) ? string.Empty : (", data: " + data);
            CslRepository.LogDebugMessage($"BLE result for a command: {command:G}{logDataStr}");
        }

        /// <summary>
        /// Stops first, then clears the id result so that IsStuck reports true.
        /// </summary>
        private void MarkAsStuck()
        {
            Stop();
            _isDeviceToActivate = null;
            LoggerService.Info("BLE device marked as stuck");
        }

        /// <summary>
        /// True after a timeout stop, and also for a device that is stopped and has never had a
        /// completed id check; false while running or after a stopped session whose id was checked.
        /// </summary>
        public bool IsStuck()
        {
            return !_running && _isDeviceToActivate == null;
        }

        #endregion Private Methods
    }
}
