/*
 * Declares LTE calls keyed by myxId: status lookup and dongle registration. The second status
 * overload takes a CancellationTokenSource rather than a token.
 */
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteService;

namespace Zenvaria.Interfaces.Repositories.LMS
{
    public interface ILteManagerRepository
    {
        Task<LteServiceResponse> GetStatusAsync(string myxId);
        Task<LteServiceResponse> GetStatusAsync(string myxId, CancellationTokenSource cancelSource);
        Task<LteRegisterDongleResponse> RegisterDongleAsync(string myxId);
    }
}
