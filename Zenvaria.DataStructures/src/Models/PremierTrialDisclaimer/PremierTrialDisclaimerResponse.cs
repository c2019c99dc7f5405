/*
 * Reads body.legal_content.para1 and para2 into Title and Description through two nested classes;
 * a missing level leaves that property and everything under it null.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PremierTrialDisclaimer
{
    public class PremierTrialDisclaimerResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("body")]
        public LegalBody Body { get; set; }

        public class LegalBody
        {
            [JsonProperty("legal_content")]
            public LegalContent Content { get; set; }
        }

        public class LegalContent
        {
            [JsonProperty("para1")]
            public string Title { get; set; }

            [JsonProperty("para2")]
            public string Description { get; set; }
        }
    }
}
