/*
 * Fakes ZIP code verification. Any zip code, empty or null included, gets success true with one
 * fixed city and state through the inherited GetResult. The body carries no status field.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Verification.ZipCode;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Verification.ZipCode;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.Verification.ZipCode
{
    public class MockZipCodeVerificationRepository : MockRestRepository, IZipCodeVerificationRepository
    {
        public MockZipCodeVerificationRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<ZipCodeVerificationResponse> VerifyZipCodeAsync(string zipCode)
        {
            var responseText = "{\"success\":true,\"city\":\"Birmingham\",\"state\":\"AL\"}";

            return await GetResult<ZipCodeVerificationResponse>(responseText);
        }
    }
}
