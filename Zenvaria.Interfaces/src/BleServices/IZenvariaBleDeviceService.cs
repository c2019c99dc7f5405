/*
 * Extends the activation-code contract with a setter, a Bluetooth check, listening, and an
 * observable of the activated device.
 */
using System;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.BleServices
{
    public interface IZenvariaBleDeviceService : IBleActivationCodeService
    {
        bool UnresolvableErrorHappened { get; }

        IObservable<IBleDevice> ActivationTelo { get; }

        Task<bool> IsBluetoothEnabled();

        Task StartListening();

        void SetActivationCode(string activationCode);
    }
}
