// Stand-in for Shiny.BluetoothLE (not served): the BLE client types Zenvaria.Ble calls; a simulated device implements them.
using System;
using System.Collections.Generic;

namespace Shiny.BluetoothLE
{
    public interface IBleManager
    {
        bool IsScanning { get; }
        IObservable<ScanResult> Scan(ScanConfig config);
        void StopScan();
        /// <summary>
        /// Emits the adapter's state and completes.
        /// </summary>
        IObservable<AccessState> RequestAccess();
    }

    /// <summary>
    /// Only Balanced exists here; Shiny's enum also has low-power and low-latency scan types.
    /// </summary>
    public enum BleScanType
    {
        Balanced
    }

    public class ScanConfig
    {
        public List<string> ServiceUuids { get; set; } = new List<string>();
        public BleScanType ScanType { get; set; } = BleScanType.Balanced;
    }

    /// <summary>
    /// Carries only the peripheral; Shiny's ScanResult also reports signal strength and
    /// advertisement data.
    /// </summary>
    public class ScanResult
    {
        public ScanResult(IPeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        public IPeripheral Peripheral { get; }
    }

    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    public class ConnectionConfig
    {
        public bool AutoConnect { get; set; } = true;
    }

    public class BleException : Exception
    {
        public BleException(string message) : base(message)
        {
        }
    }

    public interface IPeripheral
    {
        string Uuid { get; }
        string Name { get; }
        ConnectionState Status { get; }
        IObservable<ConnectionState> WhenStatusChanged();
        IObservable<BleException> WhenConnectionFailed();
        void Connect(ConnectionConfig config);
        void CancelConnection();
        IObservable<IGattService> GetKnownService(string serviceUuid);
    }

    public static class PeripheralExtensions
    {
        /// <summary>
        /// Connects only a disconnected peripheral.
        /// </summary>
        public static void ConnectIf(this IPeripheral peripheral, ConnectionConfig config = null)
        {
            if (peripheral.Status == ConnectionState.Disconnected)
            {
                peripheral.Connect(config ?? new ConnectionConfig());
            }
        }
    }

    public interface IGattService
    {
        string Uuid { get; }
        IObservable<IGattCharacteristic> GetKnownCharacteristic(string characteristicUuid, bool throwIfNotFound = false);
    }

    public interface IGattCharacteristic
    {
        IObservable<GattCharacteristicResult> WhenNotificationReceived();
        /// <summary>
        /// Emits once when notifications are switched.
        /// </summary>
        IObservable<IGattCharacteristic> EnableNotifications(bool enable, bool useIndicationsIfAvailable = false);
        IObservable<GattCharacteristicResult> Write(byte[] data, bool withResponse = true);
    }

    public class GattCharacteristicResult
    {
        public GattCharacteristicResult(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
