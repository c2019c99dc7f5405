using Newtonsoft.Json;
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.Activation
{
    /// <summary>
    /// Determines the response that is received when a customer had phone number activation. 
    /// </summary>
    public class CustomerActivationResponse : ZenvariaWebApiRestResponse
    {
        /// <summary>
        /// Only these two fields are added; the status fields come from the base response class.
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("customer_pk")]
        public string CustomerPrimaryKey { get; set; }
    }
}
