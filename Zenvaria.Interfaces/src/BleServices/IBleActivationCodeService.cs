/*
 * Declares a single read-only activation code string for BLE services.
 */
namespace Zenvaria.Interfaces.BleServices
{
    public interface IBleActivationCodeService
    {
        string ActivationCode { get; }
    }
}
