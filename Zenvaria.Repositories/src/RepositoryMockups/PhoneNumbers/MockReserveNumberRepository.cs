/*
 * Fakes number reservation. Whatever phone number is passed, GetResult receives the same body
 * (status 200, success true), so every reservation attempt through this mock appears to succeed.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PhoneNumbers;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.PhoneNumbers
{
    public class MockReserveNumberRepository : MockRestRepository, IReserveNumberRepository
    {
        public MockReserveNumberRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<ReserveNumberResponse> ReserveNumberAsync(string phoneNumber)
        {
            return await GetResult<ReserveNumberResponse>("{\"status\":200,\"success\":true}");
        }
    }
}
