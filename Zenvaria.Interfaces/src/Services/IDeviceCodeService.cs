using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Interface of service for getting device code info
    /// </summary>
    public interface IDeviceCodeService
    {
        /// <summary>
        /// Parses the scanned QR value; IMEI and ICCID come from the same scan.
        /// </summary>
        string GetImeiFromQrCode(string qrCodeValue);
        string GetIccidFromQrCode(string qrCodeValue);
        /// <summary>
        /// Checks a typed or scanned activation code.
        /// </summary>
        string VerifyTeloDeviceId(string activationCode);
        Task<string> GetActivationCodeAsync();
        Task<bool?> HasTeloAir2ProductFeatureAsync(string deviceCode);
    }
}
