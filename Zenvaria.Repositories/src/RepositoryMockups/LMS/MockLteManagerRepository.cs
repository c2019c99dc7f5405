/*
 * Imitates the LTE manager service with two fixed replies: a status snapshot of the LTE link and a
 * dongle-registration acknowledgment. Each method feeds a JSON literal to the inherited GetResult
 * and returns its awaited result. The overload that takes a CancellationTokenSource simply
 * forwards to the one-argument status call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.LMS
{
    public class MockLteManagerRepository : MockRestRepository, ILteManagerRepository
    {
        public MockLteManagerRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<LteServiceResponse> GetStatusAsync(string myxId)
        {
            // Every reading under parameters is a JSON string, even numeric ones such as rssi
            // "-70", rsrq "-12.0" and sinr "7". Only timestamp and status are bare numbers.
            // success and verified are true, and error and message are empty strings, so the
            // snapshot reads as a healthy link.
            var responseText = "{" +
                "  \"success\": true," +
                "  \"verified\": true," +
                "  \"error\": \"\"," +
                "  \"message\": \"\"," +
                "  \"parameters\": {" +
                "    \"rssi\": \"-70\"," +
                "    \"rsrq\": \"-12.0\"," +
                "    \"rsrp\": \"-100\"," +
                "    \"telo_build_number\": \"240685\"," +
                "    \"connection_type\": \"ethernet\"," +
                "    \"bandwidth\": \"20MHz\"," +
                "    \"lte_dongle\": \"active\"," +
                "    \"lte_state\": \"up\"," +
                "    \"device_registered\": \"true\"," +
                "    \"lte_manager_version\": \"1.1.16\"," +
                "    \"zenvaria_service_status\": \"live\"," +
                "    \"sinr\": \"7\"," +
                "    \"sw_version\": \"V1.0.0 PACK 0 (Ver.1551) Build on: Oct 11 2018\"," +
                "    \"iccid\": \"89011202000235358162\"," +
                "    \"carrier\": \"Sprint\"," +
                "    \"signal_quality\": \"1\"," +
                "    \"imei\": \"3517920900002900\"," +
                "    \"band\": \"B41\"," +
                "    \"fw_version\": \"0.3.2.17\"" +
                "  }," +
                "  \"timestamp\": 1548296160264," +
                "  \"status\": 200" +
                "}";
            return await GetResult<LteServiceResponse>(responseText);
        }

        /// <summary>
        /// Any myxId, null included, gets the same acknowledgment: an empty message with status
        /// 200.
        /// </summary>
        public async Task<LteRegisterDongleResponse> RegisterDongleAsync(string myxId)
        {
            var responseText = "{" +
                               "  \"message\": \"\"," +
                               "  \"status\": 200" +
                               "}";
            return await GetResult<LteRegisterDongleResponse>(responseText);
        }

        /// <summary>
        /// The cancellation source is not passed on, so cancelling it has no effect; the call
        /// completes with the same snapshot as GetStatusAsync(myxId).
        /// </summary>
        public async Task<LteServiceResponse> GetStatusAsync(string myxId, CancellationTokenSource cancelSource)
        {
            return await GetStatusAsync(myxId);
        }
    }
}
