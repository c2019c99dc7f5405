/*
 * Stands in for the device-info lookup with canned replies. One specific device code yields an
 * Unauthorized response built in place. Every other code yields a fixed JSON body, passed through
 * the base class's GetResult.
 */
using System.Net;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.DataStructures.Models.DeviceInfo;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.DeviceInfo
{
    public class MockDeviceInfoRepository : MockRestRepository, IDeviceInfoRepository
    {
        public MockDeviceInfoRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<DeviceInfoResponse> GetDeviceInfoAsync(string deviceCode)
        {
            // "deviceCode": "39E3882" for not authenticated response
            if (deviceCode == "39E3882")
            {
                // The response is constructed directly rather than parsed, so only Status and
                // HttpStatusCode carry values and all other fields keep their defaults.
                return new DeviceInfoResponse {
                    Status = StatusPartner.Unauthorized,
                    HttpStatusCode = HttpStatusCode.Unauthorized
                };
            }

            // Every other deviceCode reaches this body, including null, because == against a null
            // string just returns false instead of throwing.
            var responseText = "{" +
                               "\"partner_id\": \"ZENVARIA_VIP_ca\", " +
                               "\"cust_type\": \"ZenvariaRes\", " +
                               "\"purchaser_pk\": \"t9qjfam26c43jizmzgvvna2h2m66z795\", " +
                               "\"service\": \"VIP Buy-Out Premier\", " +
                               "\"status\": \"200\" " +
                               "}";

            return await GetResult<DeviceInfoResponse>(responseText);
        }
    }
}
