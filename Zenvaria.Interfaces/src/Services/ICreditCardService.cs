using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.CreditCard;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Interface of service for working with credit cards
    /// </summary>
    public interface ICreditCardService
    {
        /// <summary>
        /// Get URL for credit cards processing via OSS JS Extension
        /// </summary>
        Task<CreditCardOssVaultUrlResponse> GetOssVaultUrlAsync();
    }
}
