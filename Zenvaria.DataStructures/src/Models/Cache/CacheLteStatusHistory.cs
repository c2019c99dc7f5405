using Newtonsoft.Json;
using System;

namespace Zenvaria.DataStructures.Models.Cache
{
    /// <summary>
    /// Cached signal reading. Rsrp is an int here but a string in LteStatusHistory.
    /// </summary>
    public class CacheLteStatusHistory
    {
        /// <summary>
        /// LTE (Indication of received signal level. 0,-9 = -omitted, -8 to -30 = +1, -31 to -40 = +2, -41 to -50 = +3, -51 to -60 = +4, -61 or less = +5, unknown power level = 0, no service = -)
        /// </summary>
        [JsonProperty("rsrp")]
        public int Rsrp { get; set; }

        /// <summary>
        /// Timestamp is the time of the reading. Created is kept as a separate cache field.
        /// </summary>
        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }
    }
}
