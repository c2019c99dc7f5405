/*
 * Declares verifying a single zip code string asynchronously, returning a verification response.
 */
using Zenvaria.DataStructures.Models.Verification.ZipCode;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.Verification.ZipCode
{
    public interface IZipCodeVerificationRepository
    {
        Task<ZipCodeVerificationResponse> VerifyZipCodeAsync(string zipCode);
    }
}
