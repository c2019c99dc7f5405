/*
 * Returns a fixed list of three cities for any area code. The canned JSON is parsed into the raw
 * ApiResult shape and then wrapped in a CitiesForAreaCodeResponse.
 */
using Zenvaria.DataStructures.Models.Cities;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.Cities;
using Zenvaria.Repositories.BaseRepositories;
using System.Threading.Tasks;

namespace Zenvaria.Repositories.RepositoryMockups.Cities
{
    public class MockCitiesForAreaCodeRepository : MockRestRepository, ICitiesForAreaCodeRepository
    {
        public MockCitiesForAreaCodeRepository(IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        #region ICitiesForAreaCodeRepository Implementation

        public async Task<CitiesForAreaCodeResponse> GetCitiesForAreaCode(int areaCode)
        {
            // Each entry in "cities" is a two-item array: an array holding one name, then the same
            // name as a string.
            var apiResult = await GetResult<CitiesForAreaCodeResponse.ApiResult>(
                "{\"status\":200,\"cities\":[[[\"Danville\"],\"Danville\"],[[\"Pleasanton\"],\"Pleasanton\"],[[\"San Ramon\"],\"San Ramon\"]]}");
            // A null parse result gives null rather than an empty response, so callers must check
            // for null.
            return apiResult == null ? null : new CitiesForAreaCodeResponse(apiResult);
        }

        #endregion
    }
}
