/*
 * Declares fetching the Zenvaria phone numbers available for a given area code and city.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PhoneNumbers;

namespace Zenvaria.Interfaces.Repositories.PhoneNumbers
{
    public interface IZenvariaPhoneNumbersForCityRepository
    {
        Task<ZenvariaPhoneNumbersForCityResponse> GetZenvariaPhoneNumbersForCity(string areaCode, string city);
    }
}
