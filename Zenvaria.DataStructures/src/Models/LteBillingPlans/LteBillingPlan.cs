/*
 * One LTE billing plan offered for display, with title, description, price kept as a string, a
 * feature list and an icon URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.LteBillingPlans
{
    public class LteBillingPlan
    {
        /// <summary>
        /// JRaw keeps the "plan" value as unparsed JSON text of any shape and writes it back
        /// unchanged when serialized.
        /// </summary>
        [JsonProperty("plan")]
        public JRaw IdObject { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("features")]
        public List<string> Features { get; set; }

        [JsonProperty("icon_url")]
        public string IconUrl { get; set; }
    }
}
