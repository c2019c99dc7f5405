/*
 * Body with an ID, a list of parameter strings and a token; the ID key here is "myxID", not
 * "myx_id".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.LteService
{
    public class LteServiceRequest
    {
        [JsonProperty("myxID")]
        public string MyxId { get; set; }

        [JsonProperty("parameters")]
        public List<string> Parameters { get; set; }

        [JsonProperty("lms_token")]
        public string LmsToken { get; set; }
    }
}
