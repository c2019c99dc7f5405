/*
 * Web API response carrying a customer key, an access token and secret, locale and service flags;
 * whether it succeeded follows the web API base rules.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Authentication
{
    public class AccessTokenResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("customer_pk")]
        public string CustomerPk { get; set; }

        [JsonProperty("interval")]
        public string Interval { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("access_secret")]
        public string AccessSecret { get; set; }

        /// <summary>
        /// Kept as the raw string from the JSON, and nothing here turns it into a bool, unlike the
        /// two flags below.
        /// </summary>
        [JsonProperty("cc_expired")]
        public string CcExpired { get; set; }

        [JsonProperty("service_level")]
        public string ServiceLevel { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("spn")]
        public string Spn { get; set; }

        [JsonProperty("internet_security")]
        public bool InternetSecurity { get; set; }

        [JsonProperty("is_standalone_hms")]
        public bool IsStandaloneHms { get; set; }
    }
}
