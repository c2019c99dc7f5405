/*
 * Web API response mapping parameter names to string values, plus a numeric "timestamp" kept as a
 * raw long with no unit conversion.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.LteService
{
    public class LteServiceResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("parameters")]
        public Dictionary<string, string> Parameters { get; set; }

        [JsonProperty("timestamp")]
        public long TimeStamp { get; set; }
    }
}
