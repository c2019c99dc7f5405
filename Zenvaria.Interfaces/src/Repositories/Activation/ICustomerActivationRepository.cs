/*
 * Declares one asynchronous customer activation call returning a CustomerActivationResponse.
 */
using Zenvaria.DataStructures.Models.Activation;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.Activation
{
    public interface ICustomerActivationRepository
    {
        Task<CustomerActivationResponse> ActivateCustomerAsync();
    }
}
