/*
 * Answers every password reset request with a canned success response, ignoring the number and
 * email given.
 */
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Repositories.BaseRepositories;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.RepositoryMockups.Authentication
{
    public class MockResetPasswordRepository : MockRestRepository, IResetPasswordRepository
    {
        public MockResetPasswordRepository(IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        /// <summary>
        /// Both arguments are unused, so no input can make this call fail.
        /// </summary>
        public async Task<ResetPasswordResponse> ResetPasswordAsync(string zenvariaNumber, string userEmail) =>
            await GetResult<ResetPasswordResponse>("{\"success\":true}");
    }
}
