/*
 * Fakes the lookup of available phone numbers for a city. The area code and city are not
 * consulted, and GetResult always receives a status-200 body that lists the same five ten-digit
 * numbers in a fixed order, so any selection logic sees an identical list each time.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PhoneNumbers;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.PhoneNumbers
{
    public class MockZenvariaPhoneNumbersForCityRepository : MockRestRepository, IZenvariaPhoneNumbersForCityRepository
    {
        public MockZenvariaPhoneNumbersForCityRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<ZenvariaPhoneNumbersForCityResponse> GetZenvariaPhoneNumbersForCity(string areaCode, string city)
        {
            return await GetResult<ZenvariaPhoneNumbersForCityResponse>("{\"status\":200,\"numbers\":[\"9255550101\",\"9255550102\",\"9255550103\",\"9255550104\",\"9255550105\"]}");
        }
    }
}
