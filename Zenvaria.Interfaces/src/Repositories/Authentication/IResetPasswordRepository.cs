/*
 * Declares password reset for a Zenvaria number and the user's email address.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Authentication;

namespace Zenvaria.Interfaces.Repositories.Authentication
{
    public interface IResetPasswordRepository
    {
        Task<ResetPasswordResponse> ResetPasswordAsync(string zenvariaNumber, string userEmail);
    }
}
