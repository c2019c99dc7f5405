/*
 * Declares one lookup of the cities that belong to a numeric area code.
 */
using Zenvaria.DataStructures.Models.Cities;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.Cities
{
    public interface ICitiesForAreaCodeRepository
    {
        Task<CitiesForAreaCodeResponse> GetCitiesForAreaCode(int areaCode);
    }
}
