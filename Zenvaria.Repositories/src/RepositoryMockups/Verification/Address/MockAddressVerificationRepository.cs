/*
 * Fakes address verification with a fixed rejection. Any address produces status 400, verified
 * false and a postal-code message, so callers using this mock always take the not-verified path.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Verification.Address;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Verification.Address;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.Verification.Address
{
    public class MockAddressVerificationRepository : MockRestRepository, IAddressVerificationRepository
    {
        public MockAddressVerificationRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<AddressVerificationResponse> VerifyAddressAsync(DataStructures.Models.Verification.Address.Address address)
        {
            // The 400 appears only inside the JSON body; this method sets no HTTP status on the
            // result.
            var responseText = "{\"status\":400,\"verified\":false,\"msg\":\"Please enter a valid Postal Code\"}";

            return await GetResult<AddressVerificationResponse>(responseText);
        }
    }
}
