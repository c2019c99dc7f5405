/*
 * Supplies a fixed residential-account services snapshot, so code that reads subscription, system
 * and feature details runs against known data. GetServicesAsync builds one JSON literal and
 * returns the awaited result of the inherited GetResult for ResAccountResponse. It takes no input
 * and keeps no state.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups
{
    public class MockResAccountRepository : MockRestRepository, IResAccountRepository
    {
        public MockResAccountRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<ResAccountResponse> GetServicesAsync()
        {
            // Everything sits under one services object: service_level and base_service_tier
            // strings, a taxes_and_fees block, subscriptions with a nested tier, a system block
            // with hardware and warranty fields, a feature_subscriptions array and a
            // feature_options map. The taxes text carries raw HTML anchor markup that is passed
            // through unchanged. Dates are ISO 8601 UTC strings ending in Z, left for the model to
            // interpret. intl_bundle is an explicit null. The flags are JSON booleans except
            // hms_trial's opt_out, which is the string "false", so whatever reads it receives text
            // rather than a boolean. The trial title in feature_subscriptions matches hms_trial's
            // title.
            var responseText = "{" +
                               "    \"services\": {" +
                               "        \"service_level\": \"Premier, Free Trial\"," +
                               "        \"base_service_tier\": \"Zenvaria Basic (U.S.)\"," +
                               "        \"taxes_and_fees\": {" +
                               "            \"value\": true," +
                               "            \"title\": \"TBM Taxes and Fees\"," +
                               "            \"text\": \"You are required to pay applicable taxes and fees each month. <a href='http://shop.example/tax_calculator?zip=94085&country=us' target='_blank'>Click here</a> to look up the payment amount.</a>\"" +
                               "        }," +
                               "        \"warranty_expiration_date\": \"2019-02-02T19:31:42.000Z\"," +
                               "        \"subscriptions\": {" +
                               "            \"tier\": {" +
                               "                \"title\": \"Premier\"," +
                               "                \"begin_date\": \"2018-12-04T19:31:42.000Z\"," +
                               "                \"expiration_date\": \"2019-02-02T19:31:42.000Z\"" +
                               "            }," +
                               "            \"show_trial_info\": true," +
                               "            \"business_title\": \"TBM\"," +
                               "            \"premier_opt_out\": false," +
                               "            \"show_groupon_info\": false," +
                               "            \"show_change_subscription_info\": true," +
                               "            \"show_upgrade_to_premier\": false," +
                               "            \"subscription_level\": \"Monthly Subscription\"" +
                               "        }," +
                               "        \"system\": {" +
                               "            \"name\": \"Zenvaria Telo (U.S.)\"," +
                               "            \"mac_address\": \"0018-6139-E388\"," +
                               "            \"handset_pin\": \"1032\"," +
                               "            \"warranty_end\": \"2019-12-04T19:31:42.000Z\"," +
                               "            \"start_date\": \"2018-12-04T19:31:42.000Z\"," +
                               "            \"telo_system\": true," +
                               "            \"hub_upgraded_to_telo\": false," +
                               "            \"show_warranty_extension\": true" +
                               "        }," +
                               "        \"feature_subscriptions\": [\"Secure Plan Trial\"]," +
                               "        \"intl_bundle\": null," +
                               "        \"service_911_fee\": false," +
                               "        \"feature_options\": {" +
                               "            \"hms_trial\": {" +
                               "                \"title\": \"Secure Plan Trial\"," +
                               "                \"begin_date\": \"2019-01-04T01:24:00.000Z\"," +
                               "                \"expiration_date\": \"2019-03-05T01:24:00.000Z\"," +
                               "                \"opt_out\": \"false\"" +
                               "            }" +
                               "        }" +
                               "    }" +
                               "}";

            // Unlike the push mocks, no HTTP status is stamped on the result afterward, and this
            // body has no status field; the response holds only what GetResult derives from the
            // text.
            return await GetResult<ResAccountResponse>(responseText);
        }
    }
}
