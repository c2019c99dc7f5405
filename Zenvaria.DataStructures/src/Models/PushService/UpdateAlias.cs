/*
 * Body pairing a name with a token, plus a response judged by the string status of the service
 * base.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PushService
{
    public class UpdateAlias
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }

    public class UpdateAliasResponse : ZenvariaServiceRestResponse { }
}
