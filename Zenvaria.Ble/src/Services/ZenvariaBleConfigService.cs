/*
 * Holds fixed BLE settings as read-only properties: the service and characteristic UUID strings,
 * the WiFi status and service liveness strings, and a 30-second search timeout. It also has two
 * settable properties that carry the chosen WiFi network and its password between callers.
 */
using Zenvaria.DataStructures.Models.BLE;
using Zenvaria.Interfaces.BleServices;
using System;

namespace Zenvaria.Ble.Services
{
    public class ZenvariaBleConfigService : IZenvariaBleConfigService
    {
        #region UUIDs and Constants

        #region Services
        public string TeloAirClearTextServiceGuid => "c2921afe-f369-49fa-91cf-2760fd66e03d";

        public string TeloAirEncryptedServiceGuid => "ad945229-f59f-4808-a382-10b99be092ed";

        #endregion

        #region Characteristics

        public string TeloAirCharacteristicGuid => "c2921afe-f369-49fa-91cf-2760fd66e033";

        #endregion

        public string WiFiStatusNotConnectedConstant => "none";

        public string WiFiStatusDialoutConstant => "wifi";

        public string WiFiStatusWiredConstant => "wired";

        public string ZenvariaServiceLiveConstant => "1";

        public string ZenvariaServiceOfflineConstant => "0";

        #endregion

        #region Support variables

        public TimeSpan ConfigurableTeloSearchTimeout => TimeSpan.FromSeconds(30);

        public AvailableWifiConnection SelectedTeloWifiConnection { get; set; }

        /// <summary>
        /// Starts empty rather than null, so readers can use it before any password is set.
        /// </summary>
        public string SelectedWifiPassword { get; set; } = string.Empty;

        #endregion
    }
}
