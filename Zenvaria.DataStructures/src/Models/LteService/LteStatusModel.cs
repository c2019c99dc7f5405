/*
 * In-memory snapshot of cellular adapter state with no JSON attributes, so code fills it property
 * by property rather than through the deserializer.
 */
using Zenvaria.DataStructures.Enums;
using System;

namespace Zenvaria.DataStructures.Models.LteService
{
    /// <summary>
    /// Snapshot of the cellular backup state. Null for ZenvariaServiceLive means unknown, as
    /// opposed to false.
    /// </summary>
    public class LteStatusModel
    {
        public bool? ZenvariaServiceLive { get; set; }
        public TeloConnectionTypeEnum ConnectionType { get; set; }
        public bool LteAdapterPluggedIn { get; set; }
        public bool FoundLteNetwork { get; set; }
        public string Imei { get; set; }
        public string Iccid { get; set; }

        /// <summary>
        /// Radio readings are kept as the strings reported, unparsed, so empty or non-numeric
        /// values pass through.
        /// </summary>
        public string Sinr { get; set; }
        public string Rssi { get; set; }
        public string Rsrq { get; set; }
        public string Rsrp { get; set; }

        public string Band { get; set; }
        public string Bandwidth { get; set; }

        /// <summary>
        /// A separate integer, not computed in this class from the strings above.
        /// </summary>
        public int SignalQuality { get; set; }

        public string CarrierName { get; set; }

        public string TeloFirmwareVersion { get; set; }
        public string LteManagerVersion { get; set; }
        public string AdapterSoftwareVersion { get; set; }
        public string AdapterFirmwareVersion { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
