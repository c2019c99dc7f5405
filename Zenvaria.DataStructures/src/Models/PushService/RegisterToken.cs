/*
 * Body registering a push token with app name, OS and three flags, plus a response judged by the
 * string status of the service base.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PushService
{
    public class RegisterToken
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonIgnore]
        public OsTypeEnum Os { get; set; }

        /// <summary>
        /// Get-only, so the "os" key is written from the enum name of Os and ignored when JSON is
        /// read.
        /// </summary>
        [JsonProperty("os")]
        public string OsName 
        {
            get { return Os.ToString("G"); }
        }

        [JsonProperty("app_name")]
        public string AppName { get; set; }

        /// <summary>
        /// These three bools default to false and are sent as false when not set.
        /// </summary>
        [JsonProperty("production")]
        public bool Production { get; set; }

        [JsonProperty("dedicated_firebase")]
        public bool UseNewFirebaseProject { get; set; }

        [JsonProperty("overwrite")]
        public bool Overwrite { get; set; }
    }

    public class RegisterTokenResponse : ZenvariaServiceRestResponse { }
}
