/*
 * Body sending an ID and a token under "myx_id" and "lms_token".
 */
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.LteService
{
    public class LteRegisterDongleRequest
    {
        [JsonProperty("myx_id")]
        public string MyxId { get; set; }

        [JsonProperty("lms_token")]
        public string LmsToken { get; set; }
    }
}
