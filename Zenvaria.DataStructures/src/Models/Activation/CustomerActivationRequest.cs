/*
 * Request body sending locale, tenant and an ActivationCustomer object under the JSON keys
 * "locale", "tenant" and "customer".
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Activation
{
    public class CustomerActivationRequest
    {
        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("tenant")]
        public string Tenant { get; set; }

        [JsonProperty("customer")]
        public ActivationCustomer Customer { get; set; }
    }
}
