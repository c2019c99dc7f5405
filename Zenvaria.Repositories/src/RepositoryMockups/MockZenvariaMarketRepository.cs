/*
 * Returns a fixed marketplace address string directly, with no GetResult or parsing. The method
 * contains no await, so its task is already complete when returned, and every call yields the same
 * text.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups
{
    public class MockZenvariaMarketRepository : MockRestRepository, IZenvariaMarketRepository
    {
        public MockZenvariaMarketRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<string> GetZenvariaMarketAsync()
        {
            return "https://portal-qa.example/products?access_token=YOUR_ACCESS_TOKEN";
        }
    }
}
