/*
 * Web API response whose "tac_html" value is kept as one HTML string in HtmlFormattedContent.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.TermsAndConditions
{
    public class TermsAndConditionsResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("tac_html")]
        public string HtmlFormattedContent { get; set; }
    }
}
