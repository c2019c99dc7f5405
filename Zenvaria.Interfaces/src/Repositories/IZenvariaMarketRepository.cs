/*
 * Declares one asynchronous fetch that returns the Zenvaria market as a string.
 */
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories
{
    public interface IZenvariaMarketRepository
    {
        Task<string> GetZenvariaMarketAsync();
    }
}
