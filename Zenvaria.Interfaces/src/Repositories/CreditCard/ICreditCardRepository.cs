/*
 * Declares one asynchronous request returning a credit card OSS vault URL response.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.CreditCard;

namespace Zenvaria.Interfaces.Repositories.CreditCard
{
    public interface ICreditCardRepository
    {
        Task<CreditCardOssVaultUrlResponse> GetOssVaultUrlAsync();
    }
}
