/*
 * Fakes the activated-device lookup. GetActivatedDeviceInfoAsync splices the requested myxId into
 * a fixed JSON body and returns the awaited result of the inherited GetResult for
 * ActivatedDeviceInfo. The reported device therefore always carries the id that was asked for.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.RestRepositories.RepositoryMockups.DeviceInfo
{
    public class MockActivatedAccountDeviceRepository : MockRestRepository, IActivatedAccountDeviceRepository
    {
        public MockActivatedAccountDeviceRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<ActivatedDeviceInfo> GetActivatedDeviceInfoAsync(string myxId)
        {
            // myxId is concatenated verbatim as the DeviceID value; a null id concatenates as
            // empty text, which gives an empty DeviceID. Everything else is fixed: status 200, the
            // PurchCustPK and RegCustPK strings, Status "live_float", a single hwRev attribute,
            // and null ServiceBundleName and Model. The tabs are only whitespace between tokens.
            var responseText = "{" +
                               "\t\t\"status\": 200," +
                               "\t\t\"body\": {" +
                               "\t\t\t\"device_info\": {" +
                               "\t\t\t\t\"device_details\": {" +
                               "\t\t\t\t\t\"DeviceID\": \"" + myxId + "\"," +
                               "\t\t\t\t\t\"PurchCustPK\": \"wedgixennvbagtjefhutpsfphaxerpr4\"," +
                               "\t\t\t\t\t\"RegCustPK\": \"behfbintdrkn3e2ax2erdapzrcdsysda\"," +
                               "\t\t\t\t\t\"auxDeviceRegister\": false," +
                               "\t\t\t\t\t\"ServiceBundleName\": null," +
                               "\t\t\t\t\t\"Model\": null," +
                               "\t\t\t\t\t\"Status\": \"live_float\"," +
                               "\t\t\t\t\t\"PartnerID\": \"ZENVARIA_MKG_CA\"," +
                               "\t\t\t\t\t\"attributes\": {" +
                               "\t\t\t\t\t\t\"hwRev\": \"TeloAir\"" +
                               "\t\t\t\t\t}" +
                               "\t\t\t\t}" +
                               "\t\t\t}" +
                               "\t\t}" +
                               "\t}";
            
            return await GetResult<ActivatedDeviceInfo>(responseText);
        }
    }
}
