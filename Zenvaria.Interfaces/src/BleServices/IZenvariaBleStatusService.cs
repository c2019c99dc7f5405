/*
 * Declares a bindable, disposable view of the BLE device: the same loading, service, Wi-Fi and
 * build values appear as plain properties with change notification. Wi-Fi listing, Wi-Fi setup and
 * the availability check take a cancellation token, and availability and Wi-Fi setup return bool?,
 * allowing a third outcome besides true and false.
 */
using Zenvaria.DataStructures.Models.BLE;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.BleServices
{
    public interface IZenvariaBleStatusService : INotifyPropertyChanged, IDisposable
    {
        bool ConnectedToTelo { get; }

        string InService { get; }

        string ServiceType { get; }

        string ConnectedWifiName { get; }

        string BuildNumber { get; }

        bool InLoadingStatus { get; }

        bool UnresolvableErrorHappened { get;}

        void SetActivationCode(string activationCode);

        void FindBleDevice();

        void RestoreBleConnection();

        Task<bool?> IsTeloAvailable(CancellationToken cancellationToken);

        Task StartListening();

        Task<ObservableCollection<AvailableWifiConnection>> GetAvailableWifiConnections(CancellationToken cancellationToken);

        Task<bool?> SetWifi(AvailableWifiConnection awc, string password, CancellationToken cancellationToken);

        Task<bool> IsBluetoothEnabled();

        bool ActivationCodeIsValid();
    }
}
