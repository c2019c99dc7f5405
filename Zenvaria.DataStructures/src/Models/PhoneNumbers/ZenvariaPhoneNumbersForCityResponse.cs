/*
 * Web API response whose "numbers" array of strings becomes Numbers, or null if the key is
 * missing.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenvaria.DataStructures.Models.PhoneNumbers
{
    public class ZenvariaPhoneNumbersForCityResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("numbers")]
        public List<string> Numbers { get; set; }
    }
}
