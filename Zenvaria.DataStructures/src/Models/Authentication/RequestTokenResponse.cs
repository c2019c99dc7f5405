/*
 * Web API response carrying a request token and its secret under "request_token" and
 * "request_secret".
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Authentication
{
    public class RequestTokenResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("request_secret")]
        public string RequestSecret { get; set; }

        [JsonProperty("request_token")]
        public string RequestToken { get; set; }
    }
}
