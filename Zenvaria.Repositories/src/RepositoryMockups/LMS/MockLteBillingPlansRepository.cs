/*
 * Serves a fixed catalogue of LTE billing plans and a fixed activation reply in place of the
 * remote service. Both methods build a JSON string, hand it to GetResult from MockRestRepository,
 * and return whatever typed response it produces once awaited. Neither reply depends on the
 * arguments or on any field of the class, so repeated calls always get the same content.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteBillingPlans;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.LMS
{
    public class MockLteBillingPlansRepository : MockRestRepository, ILteBillingPlansRepository
    {
        public MockLteBillingPlansRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<LteBillingPlansResponse> GetListBillingPlansAsync()
        {
            // The options array holds two entries in a fixed order. Each entry has its own title,
            // description, price, features and icon_url, plus a nested plan object with mostly
            // null or empty values; the first nested plan has no icon_url key at all. The first
            // entry lists three features and the second lists five. Prices are text such as "$4.99
            // per month" rather than numbers, so any amount shown comes straight from these
            // strings. Status is the bare number 200 at the top level, beside options.
            var responseText = "{\"options\": [" +
                               "    {" +
                               "      \"plan\": {" +
                               "        \"title\": \"Test\"," +
                               "        \"description\": null," +
                               "        \"price\": null," +
                               "        \"features\": [], " +
                               "      }," +
                               "      \"title\": \"Telo Backup\"," +
                               "      \"description\": \"Get peace of mind that your Zenvaria system will continue to operate if your primary Internet connection fails. The Zenvaria high-speed LTE Internet connection will kick in automatically and provide backup for worry-free calling and reliable home security. Use up to 100 minutes of talk-time or a full month of standby time.\"," +
                               "      \"price\": \"$4.99 per month\"," +
                               "      \"features\": [" +
                               "        \"Feature 1. The most improtant feature that you need, that we all need.\"," +
                               "        \"Feature 2. Another improtant feature that you need.\"," +
                               "        \"Feature 3. Feature that you don't need.\"" +
                               "      ]," +
                               "      \"icon_url\": \"https://www.vendor.example/wp-content/themes/site/images/home-security/icons/smoke-alarm-on.png?0.02\"" +
                               "    }," +
                               "    {" +
                               "      \"plan\": {" +
                               "        \"title\": \"Wrong\"," +
                               "        \"description\": null," +
                               "        \"price\": null," +
                               "        \"features\": []," +
                               "        \"icon_url\": null" +
                               "      }," +
                               "      \"title\": \"Telo Unlimited\"," +
                               "      \"description\": \"Get the #1 rated Zenvaria home phone service, even without an Internet connection. The Zenvaria 4G LTE adapter provides a high speed always-on Internet connection, enabling low-cost crystal clear nationwide calling that’s easy to set up and easy to use.\"," +
                               "      \"price\": \"$14.99 per month\"," +
                               "      \"features\": [" +
                               "        \"Feature 1. The most improtant feature that you need, that we all need.\"," +
                               "        \"Feature 2. Another improtant feature that you need.\"," +
                               "        \"Feature 3. One more improtant feature that you need.\"," +
                               "        \"Feature 4. Last improtant feature that you need.\"," +
                               "        \"Feature 5. Just a feature you, probably, don't need.\"" +
                               "      ]," +
                               "      \"icon_url\": \"https://www.vendor.example/wp-content/themes/site/images/home-security/icons/app-on.png?0.02\"" +
                               "    }" +
                               "  ], " +
                               "\"status\": 200" +
                               "}";
            return await GetResult<LteBillingPlansResponse>(responseText);
        }

        /// <summary>
        /// Every call yields the same verified, successful reply with status 200, whatever
        /// activation request is passed.
        /// </summary>
        public async Task<ActivateLteBillingPlanResponse> ActivateLteBillingPlanAsync(ActivateLteBillingPlanRequest activationRequest)
        {
            // Both success and verified are true, so code that checks either flag sees a completed
            // activation.
            var responseText = "{" +
                               "\"status\": 200," +
                               "\"verified\": true," +
                               "\"success\": true" +
                               "}";

            return await GetResult<ActivateLteBillingPlanResponse>(responseText);
        }
    }
}
