/*
 * Postal address read from and written to JSON; the keys differ from the property names, with
 * "state" mapped to StateOrProvince, "zip" to PostalCode, and address_line1 and address_line2 to
 * the street properties.
 */
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.Verification.Address
{
    public class Address : IAddress
    {
        [JsonProperty("city")]
        public string City { get; set; }
        
        [JsonProperty("state")]
        public string StateOrProvince { get; set; }
        
        [JsonProperty("zip")]
        public string PostalCode { get; set; }
        
        [JsonProperty("zip4")]
        public string Zip4 { get; set; }

        [JsonProperty("address_line1")]
        public string StreetAddress { get; set; }
        
        [JsonProperty("address_line2")]
        public string StreetAddress2 { get; set; }
    }
}
