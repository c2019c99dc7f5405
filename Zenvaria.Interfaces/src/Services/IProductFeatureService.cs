/*
 * Declares product feature operations: an awaitable status update and a synchronous dashboard
 * check.
 */
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Services
{
    public interface IProductFeatureService
    {
        Task UpdateTeloAir2ProductFeatureStatus();
        bool ShowDefaultDashboard();
    }
}
