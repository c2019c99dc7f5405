/*
 * Returns a fixed credit card vault URL response with status 200 and success set, without any
 * request being made.
 */
using Zenvaria.DataStructures.Models.CreditCard;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.CreditCard;
using Zenvaria.Repositories.BaseRepositories;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.RepositoryMockups.CreditCard
{
    public class MockCreditCardRepository : MockRestRepository, ICreditCardRepository
    {
        public MockCreditCardRepository(IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        #region ICreditCardRepository Implementation

        /// <summary>
        /// The returned url carries a fixed token query parameter and is the same on every call.
        /// </summary>
        public async Task<CreditCardOssVaultUrlResponse> GetOssVaultUrlAsync() =>
            await GetResult<CreditCardOssVaultUrlResponse>(
                "{\"status\":200,\"success\":true,\"url\":\"http://vault.corp.example:5060/vaultapi/v1/mobile/creditcard/?token=TrustMe\"}");

        #endregion
    }
}
