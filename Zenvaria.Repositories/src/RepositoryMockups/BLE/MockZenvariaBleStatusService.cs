/*
 * Stands in for the base-station status service: its status properties return fixed values and its
 * operations finish after fixed delays without touching any device. The only state is the
 * activation code, which SetActivationCode filters and ActivationCodeIsValid later checks. The
 * availability and Wi-Fi calls poll their cancellation token while they wait.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.DataStructures.Models.BLE;
using System.Collections.ObjectModel;

namespace Zenvaria.Repositories.RepositoryMockups.BLE
{
    /// <summary>
    /// Mock of the base-station status service. It always reports a connected wired device
    /// and fakes device and Wi-Fi delays.
    /// </summary>
    public class MockZenvariaBleStatusService : IZenvariaBleStatusService
    {
        /// <summary>
        /// Holds null, a seven-character string, or an empty string, as set by SetActivationCode.
        /// </summary>
        private string _activationCode;

        public event PropertyChangedEventHandler PropertyChanged;
        public bool ConnectedToTelo { get { return true; } }
        public string InService { get { return "1"; } }
        public string ServiceType { get { return "wired"; } }
        public string ConnectedWifiName { get; }
        public string BuildNumber { get { return "Mock-version"; } }
        public bool InLoadingStatus { get { return false; }  }
        public bool UnresolvableErrorHappened { get { return false; } }

        public void Dispose() { }

        public void SetActivationCode(String activationCode)
        {
            // Only null and seven-character values are kept as given: "ABC1234" is stored, while
            // "ABC" becomes empty and is later reported as invalid.
            _activationCode = ((activationCode == null || activationCode.Length == 7) ? activationCode : String.Empty);
        }

        public void FindBleDevice() { }
        public void RestoreBleConnection() { }

        /// <summary>
        /// Checks the token before each one-second wait, for roughly five seconds in all, and
        /// returns null as soon as cancellation is seen or true once the time is up.
        /// </summary>
        public async Task<bool?> IsTeloAvailable(CancellationToken cancellationToken)
        {
            var startTime = DateTime.Now;
            do
            {
                if (cancellationToken.IsCancellationRequested) return null;
                await Task.Delay(TimeSpan.FromSeconds(1));
            } while (DateTime.Now - startTime < TimeSpan.FromSeconds(5));
            return true;
        }

        public async Task StartListening() { }

        public async Task<ObservableCollection<AvailableWifiConnection>> GetAvailableWifiConnections(CancellationToken cancellationToken)
        {
            // Waits three seconds, then builds a new list of five fixed networks ordered from
            // strongest to weakest Rssi, with an empty Security for open networks and an Index of
            // 0 on each entry.
            await Task.Delay(TimeSpan.FromSeconds(3));
            var awcs = new ObservableCollection<AvailableWifiConnection>();
            awcs.Add(new AvailableWifiConnection { Ssid = "Strong and Secure", Rssi = "88", Security = "psk", Index = 0 });
            awcs.Add(new AvailableWifiConnection { Ssid = "Strong and Secure 2", Rssi = "78", Security = "psk", Index = 0 });
            awcs.Add(new AvailableWifiConnection { Ssid = "middle and open", Rssi = "52", Security = "", Index = 0 });
            awcs.Add(new AvailableWifiConnection { Ssid = "Low and Secure", Rssi = "26", Security = "psk", Index = 0 });
            awcs.Add(new AvailableWifiConnection { Ssid = "Weakling", Rssi = "10", Security = "", Index = 0 });
            return awcs;
        }

        /// <summary>
        /// Uses the same five-second polling as IsTeloAvailable; the chosen network and password
        /// are not read.
        /// </summary>
        public async Task<bool?> SetWifi(AvailableWifiConnection awc, String password, CancellationToken cancellationToken)
        {
            var startTime = DateTime.Now;
            do
            {
                if (cancellationToken.IsCancellationRequested) return null;
                await Task.Delay(TimeSpan.FromSeconds(1));
            } while (DateTime.Now - startTime < TimeSpan.FromSeconds(5));
            return true;
        }

        public async Task<bool> IsBluetoothEnabled()
        {
            return true;
        }

        public bool ActivationCodeIsValid()
        {
            // True only after a seven-character code that is not all whitespace has been set.
            return !string.IsNullOrWhiteSpace(_activationCode);
        }
    }
}
