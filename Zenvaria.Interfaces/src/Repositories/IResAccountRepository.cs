/*
 * Declares one asynchronous fetch of the account's services as a ResAccountResponse.
 */
using Zenvaria.DataStructures.Models.ResAccount;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories
{
    public interface IResAccountRepository
    {
        Task<ResAccountResponse> GetServicesAsync();
    }
}
