/*
 * Body for sending a push with target name, app, text, sound, badge and payload; the response uses
 * the string-status service base.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PushService
{
    public class SendPushRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The JSON key is "type" although the property is named Category.
        /// </summary>
        [JsonProperty("type")]
        public string Category { get; set; }

        [JsonProperty("app_name")]
        public string AppName { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("sound")]
        public string Sound { get; set; }

        [JsonProperty("badge")]
        public int BadgeNumber { get; set; }

        [JsonProperty("payload")]
        public SendPushPayload CustomPayload { get; set; }
    }

    public class SendPushResponse : ZenvariaServiceRestResponse { }
}
