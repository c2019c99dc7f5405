/*
 * Declares listing LTE billing plans and activating a chosen plan with a request object.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteBillingPlans;

namespace Zenvaria.Interfaces.Repositories.LMS
{
    public interface ILteBillingPlansRepository
    {
        Task<LteBillingPlansResponse> GetListBillingPlansAsync();

        Task<ActivateLteBillingPlanResponse> ActivateLteBillingPlanAsync(ActivateLteBillingPlanRequest activationRequest);
    }
}
