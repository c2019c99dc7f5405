/*
 * Web API response carrying a "redirect_url" string, plus the base success and message fields.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models
{
    public class ZenvariaMarketResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("redirect_url")]
        public string RedirectUrl { get; set; }
    }
}
