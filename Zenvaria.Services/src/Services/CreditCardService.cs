/*
 * Forwards the request for the payment vault URL to the card repository and returns its task
 * unchanged, without awaiting it or handling errors.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.CreditCard;
using Zenvaria.Interfaces.Repositories.CreditCard;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    public class CreditCardService : ICreditCardService
    {
        public CreditCardService(ICreditCardRepository creditCardRepository)
        {
            CreditCardRepository = creditCardRepository;
        }

        public Task<CreditCardOssVaultUrlResponse> GetOssVaultUrlAsync() => CreditCardRepository.GetOssVaultUrlAsync();

        private ICreditCardRepository CreditCardRepository { get; }
    }
}
