/*
 * Body for activating a plan: the plan value under "plan", plus device IMEI and ICCID under
 * "attributes".
 */
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.LteBillingPlans
{
    public class ActivateLteBillingPlanAttribute
    {
        [JsonProperty("imei")]
        public string Imei { get; set; }

        [JsonProperty("iccid")]
        public string Iccid { get; set; }
    }

    public class ActivateLteBillingPlanRequest
    {
        /// <summary>
        /// Typed as object, so the value is serialized by its runtime type, and a JRaw is written
        /// out verbatim.
        /// </summary>
        [JsonProperty("plan")]
        public object IdObject { get; set; }

        [JsonProperty("attributes")]
        public ActivateLteBillingPlanAttribute Attributes { get; set; }
    }
}
