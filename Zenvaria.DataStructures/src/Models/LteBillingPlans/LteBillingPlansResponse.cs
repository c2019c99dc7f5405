/*
 * Web API response whose "options" array becomes PlanList; the list stays null when the key is
 * absent.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.LteBillingPlans
{
    public class LteBillingPlansResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("options")]
        public List<LteBillingPlan> PlanList { get; set; }
    }
}
