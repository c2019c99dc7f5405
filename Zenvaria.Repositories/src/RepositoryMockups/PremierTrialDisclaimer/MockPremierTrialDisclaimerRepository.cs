/*
 * Supplies the trial disclaimer text in place of the legal-content service. GetLegalContentData
 * returns the awaited GetResult of one fixed JSON body, the same for every state code passed in,
 * null included.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.PremierTrialDisclaimer;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.PremierTrialDisclaimer;
using Zenvaria.Repositories.BaseRepositories;

namespace Zenvaria.Repositories.RepositoryMockups.PremierTrialDisclaimer
{
    public class MockPremierTrialDisclaimerRepository : MockRestRepository, IPremierTrialDisclaimerRepository
    {
        public MockPremierTrialDisclaimerRepository(
            IUserDialogRepository userDialogRepository)
            : base(userDialogRepository)
        {
        }

        public async Task<PremierTrialDisclaimerResponse> GetLegalContentData(string stateCode)
        {
            // legal_content holds two paragraphs, para1 and para2. para2 embeds an HTML anchor
            // whose attributes use single quotes, so no escaping is needed inside the JSON string.
            // The blank lines between the literals add nothing to the concatenated text. The
            // closing "}}}" ends legal_content, body and the root object, in that order.
            var responseText = "{" +
                               "\"status\": 200," +
                               "\"body\": {" +
                               "\"legal_content\": {" +

                               "\"para1\": \"Your Zenvaria system comes with a free trial of Zenvaria Premier, a bundle of enhanced calling features.\"," +
                               "\"para2\": \"At the end of the trial period, you will automatically be enrolled into Zenvaria Premier and charged $9.99 per month until you cancel. If you do not wish to keep Zenvaria Premier, you can opt-out inside portal.example and not be billed and you can cancel by calling 1-800-555-0100 or online [<a href='https://portal-qa.example/account/services' target='_blank'>here</a>]. For more information, please read our full terms and conditions.\"" +

                               "}}}";

            return await GetResult<PremierTrialDisclaimerResponse>(responseText);
        }
    }
}
