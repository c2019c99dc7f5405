/*
 * Web API response whose "url" string is exposed as Url, or null if the key is absent.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.CreditCard
{
    public class CreditCardOssVaultUrlResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
