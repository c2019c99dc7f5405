/*
 * Web API response whose corrections.address object becomes Corrections.Address; both stay null
 * when the JSON lacks them.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Verification.Address
{
    public class AddressVerificationResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("corrections")]
        public Correction Corrections { get; set; }
    }

    public class Correction
    {
        [JsonProperty("address")]
        public Address Address { get; set; }
    }
}
