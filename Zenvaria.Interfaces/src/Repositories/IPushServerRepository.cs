/*
 * Declares push server calls to send a push, register or delete a token, and update a token alias.
 * One DeleteTokenAsync overload takes an explicit base URI.
 */
using Zenvaria.DataStructures.Models.PushService;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories
{
    public interface IPushServerRepository
    {
        Task<SendPushResponse> SendPushAsync(SendPushRequest pushRequest);

        Task<RegisterTokenResponse> RegisterTokenAsync(RegisterToken token);

        Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token);

        Task<DeleteTokenResponse> DeleteTokenAsync(DeleteToken token, string baseUri);

        Task<UpdateAliasResponse> UpdateTokenAliasAsync(UpdateAlias newAlias);
    }
}
