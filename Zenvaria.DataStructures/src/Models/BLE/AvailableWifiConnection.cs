/*
 * Describes one Wi-Fi network found in a scan and derives display values from its raw signal and
 * security strings.
 */
using System;

namespace Zenvaria.DataStructures.Models.BLE
{
    public class AvailableWifiConnection
    {
        public string Ssid { get; set; }
        public string Rssi { get; set; }
        public int RssiUI
        {
            get
            {
                // Throws if Rssi is null or not an integer.
                var value = int.Parse(Rssi);
                value = Math.Min(99, value); //Minimum found is 99, for weakest network
                value = Math.Max(0, value); //Max found is 0 for strongest network
                // Clamped to 0..99, divided by 25, then floored at 1: "60" gives 2, "99" gives 3,
                // and "10" or "-70" gives 1.
                return Math.Max(1, value / 25); //UI expects 1-3
            }
        }

        public string RssiImage
        {
            get
            {
                return string.Format("wifi{0}", RssiUI);
            }
        }

        public string Security { get; set; }
        public bool SecurityUI
        {
            get
            {
                // Case-sensitive compare, so a null Security or "None" counts as secured.
                return Security != "none";
            }
        }

        public string SecurityImage
        {
            get
            {
                return "lock_" + (SecurityUI ? "closed" : "opened");
            }
        }

        public int Index { get; set; }
    }
}
