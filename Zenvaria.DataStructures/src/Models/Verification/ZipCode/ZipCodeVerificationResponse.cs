/*
 * Web API response returning a city and state, with the "state" key mapped to StateOrProvince.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Verification.ZipCode
{
    public class ZipCodeVerificationResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string StateOrProvince { get; set; }
    }
}
