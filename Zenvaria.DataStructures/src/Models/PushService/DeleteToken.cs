/*
 * Body removing a push token for a name and app, plus a response whose success depends on the
 * string "success" status of the service base.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PushService
{
    public class DeleteToken
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonIgnore]
        public OsTypeEnum Os { get; set; }

        /// <summary>
        /// Read-only, so it is only written out, sending the enum member name of Os.
        /// </summary>
        [JsonProperty("os")]
        public string OsName
        {
            get { return Os.ToString("G"); }
        }

        [JsonProperty("app_name")]
        public string AppName { get; set; }
    }

    public class DeleteTokenResponse : ZenvariaServiceRestResponse { }
}
