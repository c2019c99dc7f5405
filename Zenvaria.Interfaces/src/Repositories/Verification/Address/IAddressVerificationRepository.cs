/*
 * Declares verifying a postal address asynchronously; the parameter type is fully qualified to
 * tell it from the enclosing namespace.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Verification.Address;

namespace Zenvaria.Interfaces.Repositories.Verification.Address
{
    public interface IAddressVerificationRepository
    {
        Task<AddressVerificationResponse> VerifyAddressAsync(DataStructures.Models.Verification.Address.Address address);
    }
}
