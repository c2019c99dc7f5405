/*
 * Adds no fields; success and message come from the web API base.
 */
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.LteBillingPlans
{
    public class ActivateLteBillingPlanResponse : ZenvariaWebApiRestResponse { }
}
