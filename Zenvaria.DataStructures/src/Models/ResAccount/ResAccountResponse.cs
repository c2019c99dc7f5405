/*
 * Reads the "services" object of an account response into nested classes for the system MAC
 * address, subscription tier, taxes and fees, feature options, and a list of feature subscription
 * strings.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.ResAccount
{
    public class ResAccountResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("services")]
        public ResAccountServices Services { get; set; }
    }

    public class ResAccountServices
    {
        [JsonProperty("system")]
        public ResAccountSystem System { get; set; }

        [JsonProperty("subscriptions")]
        public ResAccountSubscriptions Subscriptions { get; set; }

        [JsonProperty("taxes_and_fees")]
        public ResAccountTaxesAndFees TaxesAndFees { get; set; }

        [JsonProperty("feature_subscriptions")]
        public List<string> FeatureSubscriptions { get; set; }

        [JsonProperty("feature_options")]
        public ResAccountFeatureOptions FeatureOptions { get; set; }
    }

    /// <summary>
    /// Has no members, so the fields inside "feature_options" are not kept; the same holds for the
    /// taxes-and-fees and tier classes below.
    /// </summary>
    public class ResAccountFeatureOptions
    {
    }

    public class ResAccountSystem
    {
        [JsonProperty("mac_address")]
        public string MacAddress { get; set; }
    }

    public class ResAccountSubscriptions
    {
        [JsonProperty("tier")]
        public ResAccountTier Tier { get; set; }
    }

    public class ResAccountTaxesAndFees
    {
    }

    public class ResAccountTier
    {
    }
}
