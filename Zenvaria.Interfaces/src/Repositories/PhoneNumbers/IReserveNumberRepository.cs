/*
 * Declares reserving one phone number, passed as a string, asynchronously.
 */
using Zenvaria.DataStructures.Models.PhoneNumbers;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.PhoneNumbers
{
    public interface IReserveNumberRepository
    {
        Task<ReserveNumberResponse> ReserveNumberAsync(string phoneNumber);
    }
}
