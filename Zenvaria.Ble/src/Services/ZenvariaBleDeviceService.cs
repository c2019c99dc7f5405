/*
 * Scans for BLE peripherals that advertise the encrypted service UUID while an activation code is
 * held and the adapter is Available. Each new peripheral is wrapped in a BleDevice, and a device
 * whose check passes is published through ActivationTelo. StartListening requests access and feeds
 * each state to HandleAdapterStatus, which starts a one-second polling timer that launches the
 * scan once the manager is not scanning. Any other state, or clearing the code, tears down the
 * scan, the access subscription and all tracked devices. SetActivationCode drives this: a new
 * 7-character code re-runs the status handler and restarts one device, while errors clear the
 * code. Most shared state is changed under lock(this).
 */
using Zenvaria.Ble.Classes;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using GalriTo.DataStructures.Enum;
using GalriTo.DataStructures.Interfaces;
using Shiny;
using Shiny.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using AccessState = Shiny.AccessState;

namespace Zenvaria.Ble.Services
{
    public class ZenvariaBleDeviceService : IZenvariaBleDeviceService, IBleActivationCodeService
    {
        #region Support variables

        /// <summary>
        /// Set only by OnBleError for two specific exception messages; cleared by SetActivationCode
        /// when a non-empty code arrives while none is held.
        /// </summary>
        public bool UnresolvableErrorHappened { get; private set; } = false;

        /// <summary>
        /// Starts as null and gets null again on teardown or a code change; otherwise it holds the
        /// device whose Start reported valid.
        /// </summary>
        public IObservable<IBleDevice> ActivationTelo => ActivationBehaviorSubject;

        /// <summary>
        /// Keyed by peripheral Uuid; while a key is present, FoundDevice ignores later results for
        /// it unless its device reports stuck.
        /// </summary>
        readonly Dictionary<string, IBleDevice> AllTelosDict = new Dictionary<string, IBleDevice>();
        /// <summary>
        /// Last published device; SubscribeOnStatusUpdate stops it before replacing it.
        /// </summary>
        IBleDevice ValidBleDevice;
        IDisposable BleScanSubscription;
        IDisposable BleAdapterStatusSubscription;
        /// <summary>
        /// Cancelled by HandleAdapterStatus so StartListening's one-second wait ends as soon as an
        /// adapter state arrives.
        /// </summary>
        CancellationTokenSource BleStatusUpdated;
        AccessState Status;
        /// <summary>
        /// Holds at most one polling timer; its Count is checked so a repeated Available state does
        /// not add a second.
        /// </summary>
        CompositeDisposable CheckBleScanningSubscription = new CompositeDisposable();
        /// <summary>
        /// Locked only by StartListening around the access request.
        /// </summary>
        readonly object padlock = new object();
        BehaviorSubject<IBleDevice> ActivationBehaviorSubject = new BehaviorSubject<IBleDevice>(null);
        #endregion

        /// <summary>
        /// Null when no code is held; set only through SetActivationCode with a 7-character value.
        /// </summary>
        public string ActivationCode { get; private set; } = null;

        #region Services 

        ILoggerService LoggerService { get; }
        IAnalyticRepository AnalyticRepository { get; }
        ICslRepository CslRepository { get; }
        IZenvariaBleConfigService ZenvariaBleConfigService { get; }
        IJsonDataFilterService JsonDataFilterService { get; }
		IBleManager BleManager { get; }

		#endregion

		#region Ctor

		public ZenvariaBleDeviceService(ILoggerService loggerService, IZenvariaBleConfigService zenvariaBleConfigService,
            IAnalyticRepository analyticRepository, ICslRepository cslRepository, 
            IJsonDataFilterService jsonDataFilterService, IBleManager bleManager)
        {
            LoggerService = loggerService;
            ZenvariaBleConfigService = zenvariaBleConfigService;
            AnalyticRepository = analyticRepository;
            CslRepository = cslRepository;
            JsonDataFilterService = jsonDataFilterService;
			BleManager = bleManager;

            SubscribeOnStatusUpdate();
        }

        private void SubscribeOnStatusUpdate()
        {
            // DistinctUntilChanged keeps a repeated publish of the same device from stopping and
            // then reassigning it; any new value stops the previous device first.
            ActivationBehaviorSubject.DistinctUntilChanged()
                                   .Subscribe(value =>
                                   {
                                       // Same lock as scanning and code changes, so stopping the
                                       // old device and storing the new one happen as one step.
                                       lock (this)
                                       {
                                           ValidBleDevice?.Stop();
                                           ValidBleDevice = value;
                                       }
                                   }, OnSubscriptionError);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Called with each access state from RequestAccess and directly by SetActivationCode;
        /// scanning runs only while the state is Available and an activation code is held.
        /// </summary>
        private void HandleAdapterStatus(AccessState status)
        {
            LoggerService.ToCrashlytics($@"BLE adapter state {status}");
            BleStatusUpdated?.Cancel();

            lock (this)
            {
                Status = status;
                LoggerService.Debug($@"BLE adapter code = {ActivationCode}");

                if (Status == AccessState.Available && ActivationCode != null)
                {
                    // A non-null scan subscription means a scan is already running, so nothing new
                    // starts.
                    if (BleScanSubscription == null)
                    {
                        if (CheckBleScanningSubscription.Count == 0)
                        {
                            // Polls every second because the manager may still be scanning; the
                            // scan starts on the first tick where IsScanning is false.
                            CheckBleScanningSubscription.Add(Observable.Interval(TimeSpan.FromSeconds(1)).
                                Subscribe(_ =>
                                {
                                    lock (this)
                                    {
                                        if (!BleManager.IsScanning)
                                        {
											var scanConfig = new ScanConfig
											{
												ServiceUuids = new List<string>
											   {
												   ZenvariaBleConfigService.TeloAirEncryptedServiceGuid
											   },
												ScanType = BleScanType.Balanced
											};

                                            LoggerService.ToCrashlytics($@"BLE adapter starting a scan");

											BleScanSubscription = BleManager.Scan(scanConfig).
												Subscribe(FoundDevice, OnBleError);

                                            // Clearing disposes this timer, so polling stops once
                                            // the scan has started.
                                            CheckBleScanningSubscription.Clear();
                                        }
                                    }
                                }, OnSubscriptionError));
                        }
                    }
                }
                else
                {
                    // Reset path: publishes null, then stops polling, scanning, access updates and
                    // every tracked device.
                    ActivationBehaviorSubject.OnNext(null);
                    CheckBleScanningSubscription.Clear();

                    if (BleScanSubscription != null)
                    {
                        BleScanSubscription.Dispose();
                        BleScanSubscription = null;

						BleManager.StopScan();
                    }
                    // After this, adapter changes are not seen until StartListening runs again,
                    // which it does because BleScanSubscription is now null.
                    BleAdapterStatusSubscription?.Dispose();
                    BleAdapterStatusSubscription = null;

                    // ToList copies the values before each device is stopped.
                    AllTelosDict.Values.ToList().ForEach(d => d.Stop());
                    AllTelosDict.Clear();
                }
            }
        }

        /// <summary>
        /// Scan results repeat for a peripheral, so a known Uuid only checks whether its device is
        /// stuck; a stuck one is dropped so the next result rebuilds it.
        /// </summary>
        void FoundDevice(ScanResult scanResult)
        {
            string deviceUuid = scanResult.Peripheral.Uuid;
            lock (this)
            {
                if (AllTelosDict.ContainsKey(deviceUuid))
                {
                    var dev = AllTelosDict[deviceUuid];
                    if (dev.IsStuck())
                    {
                        dev.Stop();
                        AllTelosDict.Remove(deviceUuid);

                        LoggerService.Info("BLE device was removed as stuck");
						CslRepository.LogDebugMessage("BLE device was removed as stuck");
                    }
                }
                else
                {
                    LoggerService.Debug($@"Found device: {scanResult.Peripheral.Name}");

                    LoggerService.Info($@"BLE Device checking...");

					var bleDevice = new BleDevice(scanResult.Peripheral, this, ZenvariaBleConfigService, LoggerService, CslRepository, JsonDataFilterService)
					{
                        OnUserErrorDelegate = OnBleError
                    };

                    // Added before validation so repeated results for the same peripheral do not
                    // start a second check.
                    AllTelosDict.Add(deviceUuid, bleDevice);
                    CompositeDisposable isValidBleDeviceSubscription = new CompositeDisposable();

                    // The first value from Start decides the outcome: true publishes the device,
                    // false leaves it tracked but unpublished, and null removes it so a later scan
                    // result recreates it. The subscription is disposed after that value.
                    isValidBleDeviceSubscription.Add(bleDevice.Start().Subscribe(isValid =>
                    {
                        if (isValid.HasValue)
                        {
                            if (isValid.Value)
                            {
                                ActivationBehaviorSubject.OnNext(bleDevice);
                            }
                        }
                        else
                        {
                            lock (this)
                            {
                                RestartBleDevice(deviceUuid);
                            }
                        }
                        isValidBleDeviceSubscription.Dispose();
                    }, OnSubscriptionError));
                }
            }
        }

        /// <summary>
        /// Does nothing while a scan subscription exists; otherwise requests access and waits up to
        /// one second, returning early when HandleAdapterStatus cancels the wait.
        /// </summary>
        public async Task StartListening()
        {
            if (BleScanSubscription == null)
            {
                lock (padlock)
                {
					BleAdapterStatusSubscription = BleManager.RequestAccess().
                        Subscribe(HandleAdapterStatus, OnBleError);
                }

                BleStatusUpdated = new CancellationTokenSource();
                try
                {
                    // The cancelled wait is the expected early exit, so its TaskCanceledException
                    // is swallowed.
                    await Task.Delay(TimeSpan.FromSeconds(1), BleStatusUpdated.Token);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// An empty string is treated like null, which stops everything; other values must be
        /// exactly 7 characters. Example: "ABC1234" with no code held clears
        /// UnresolvableErrorHappened, stores the code and re-evaluates the current adapter state.
        /// </summary>
        public void SetActivationCode(string activationCode)
        {
            if (activationCode == string.Empty)
            {
                activationCode = null;
            }

            if (!string.IsNullOrEmpty(activationCode) && string.IsNullOrEmpty(ActivationCode))
            {
                UnresolvableErrorHappened = false;
            }

            LoggerService.Debug($@"******* ACTIVATION CODE = {activationCode}");

            // This check runs before the lock, so an invalid code is logged and leaves the current
            // code and scan untouched.
            if (activationCode != null && activationCode.Length != 7)
            {
                LoggerService.Debug($@"ActivationCode: ERROR - invalid code ""{activationCode}""");
                return;
            }

            lock (this)
            {
                if (activationCode == null)
                {
                    ActivationCode = null;
                    // Passing Disabled forces the teardown branch whatever the real adapter state
                    // is, and also records Disabled as Status.
                    HandleAdapterStatus(AccessState.Disabled);
                }
                else if (activationCode != ActivationCode)
                {
                    ActivationBehaviorSubject.OnNext(null);
                    ActivationCode = activationCode;
                    // Re-running with the stored status starts scanning if the adapter is already
                    // Available and no scan exists.
                    HandleAdapterStatus(Status); // This is for self renewal

                    // Picks the first tracked device whose TestMyxId returns true; with no match
                    // the key is null and RestartBleDevice does nothing.
                    string peripheralUuid = AllTelosDict.FirstOrDefault(d => d.Value.TestMyxId()).Key;

                    RestartBleDevice(peripheralUuid);
                }
            }
        }

        /// <summary>
        /// Stops and forgets the device, so FoundDevice treats its Uuid as new on the next result;
        /// a null, empty or unknown Uuid does nothing.
        /// </summary>
        void RestartBleDevice(string peripheralUuid)
        {
            if (!string.IsNullOrEmpty(peripheralUuid))
            {
                if (AllTelosDict.ContainsKey(peripheralUuid))
                {
                    AllTelosDict[peripheralUuid].Stop();
                    AllTelosDict.Remove(peripheralUuid);

                    LoggerService.Info("BLE device was restarted");
					CslRepository.LogDebugMessage("BLE device was restarted");
                }
            }
        }

        /// <summary>
        /// Handles scan, access and device errors; each one ends by clearing the activation code,
        /// which tears down scanning and tracked devices, and then reports the exception.
        /// </summary>
        void OnBleError(Exception exception)
        {
            LoggerService.Fatal($@"BLE FATAL EXCEPTION OCCURRED: {exception.Message}");
            // Matches the exact message text; only these two messages set
            // UnresolvableErrorHappened and send an error category.
            switch(exception.Message)
            {
                case "Unexpected end when deserializing object. Path 'tid', line 1, position 20.":
                    UnresolvableErrorHappened = true;
                    AnalyticRepository.SendErrorCategory("ZenvariaBluetoothPairing_UnresolvableFailure", "TELOAIR2-203");
                    break;
                case "Connection failed - 133":
                    UnresolvableErrorHappened = true;
                    AnalyticRepository.SendErrorCategory("ZenvariaBluetoothPairing_UnresolvableFailure", "TELOAIR2-223");
                    break;
            }
            SetActivationCode(null);
            AnalyticRepository.SendException(exception, true);
        }

        void OnSubscriptionError(Exception exception)
        {
            LoggerService.Exception(exception);
        }

        /// <summary>
        /// Awaits the first access state and returns true only for Available; scanning state is not
        /// touched.
        /// </summary>
        public async Task<bool> IsBluetoothEnabled()
        {
            var accessState = await BleManager.RequestAccess();
            return accessState == AccessState.Available;
        }
        #endregion
    }
}
