using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Reads activation codes and the 4G adapter's QR code (its IMEI and ICCID digit groups).
    /// </summary>
    public class DeviceCodeService : IDeviceCodeService
    {
        public DeviceCodeService(IAppModel appModel, IResAccountRepository resAccountRepository, IActivatedAccountDeviceRepository activatedAccountDeviceRepository)
        {
            AppModel = appModel;
            ResAccountRepository = resAccountRepository;
            ActivatedAccountDeviceRepository = activatedAccountDeviceRepository;
        }

        public string GetImeiFromQrCode(string qrCodeValue) => DigitGroup(qrCodeValue, 15, 16);

        public string GetIccidFromQrCode(string qrCodeValue) => DigitGroup(qrCodeValue, 19, 20);

        /// <summary>
        /// The trimmed, upper-case code, or null when it is not a device code.
        /// </summary>
        public string VerifyTeloDeviceId(string activationCode)
        {
            var code = activationCode?.Trim();
            return code.IsValidDeviceCode() ? code.ToUpperInvariant() : null;
        }

        /// <summary>
        /// The code kept on this phone, else the one of the account's base device: the last 6 hex
        /// digits of its MAC address (which end its myxid) and a check digit, their sum modulo 10.
        /// </summary>
        public async Task<string> GetActivationCodeAsync()
        {
            if (AppModel.ActivationInfo.DeviceCode.IsValidDeviceCode())
                return AppModel.ActivationInfo.DeviceCode;

            var response = await ResAccountRepository.GetServicesAsync();
            var mac = new string((response?.Services?.System?.MacAddress ?? string.Empty).Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
            if (response?.IsSuccessful != true || mac.Length < 6)
                return null;

            var serial = mac.Substring(mac.Length - 6);
            return serial + (serial.Sum(c => Convert.ToInt32(c.ToString(), 16)) % 10);
        }

        /// <summary>
        /// Null when the activated device's hardware could not be read.
        /// </summary>
        public async Task<bool?> HasTeloAir2ProductFeatureAsync(string deviceCode)
        {
            var response = await ActivatedAccountDeviceRepository.GetActivatedDeviceInfoAsync(deviceCode.GetMyxId());
            var hardware = response?.Body?.DeviceInfo?.DeviceDetails?.Attributes?.HwRev;
            if (response?.IsSuccessful != true || hardware == null)
                return null;

            return string.Equals(hardware, "TeloAir2", StringComparison.OrdinalIgnoreCase);
        }

        private static string DigitGroup(string text, int minLength, int maxLength)
        {
            return Regex.Matches(text ?? string.Empty, @"\d+").Cast<Match>().Select(m => m.Value)
                .FirstOrDefault(d => d.Length >= minLength && d.Length <= maxLength) ?? string.Empty;
        }

        private IAppModel AppModel { get; }
        private IResAccountRepository ResAccountRepository { get; }
        private IActivatedAccountDeviceRepository ActivatedAccountDeviceRepository { get; }
    }
}
