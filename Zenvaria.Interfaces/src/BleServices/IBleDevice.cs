/*
 * Declares one BLE device as observable status streams (loading, service type, service state,
 * Wi-Fi name, build number) plus commands to scan, join Wi-Fi, start and stop. Results typed bool?
 * leave a third outcome beside true and false. User-facing errors are reported through the
 * settable OnUserErrorDelegate.
 */
using Zenvaria.DataStructures.Delegates;
using Zenvaria.DataStructures.Models.BLE;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.BleServices
{
    public interface IBleDevice
    {
        IObservable<bool> InLoadingStatus { get; }

        IObservable<string> ServiceType { get; }

        IObservable<string> InService { get; }

        IObservable<string> ConnectedWifiName { get; }

        IObservable<string> BuildNumber { get; }

        ExceptionHandleDelegate OnUserErrorDelegate { get; set; }

        Task<ObservableCollection<AvailableWifiConnection>> AvailableWifiConnections();

		bool IsStuck();

        /// <summary>
        /// Start returns an observable rather than a single value, so callers subscribe to follow
        /// its progress.
        /// </summary>
        IObservable<bool?> Start();

        void Stop();

        bool TestMyxId();

        Task<bool?> SetWifi(AvailableWifiConnection awc, string password, CancellationToken cancellationToken);
    }
}
