using Newtonsoft.Json;
using System.Collections.Generic;
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.Cities
{
    /// <summary>
    /// Cities is not mapped to JSON. ApiResult receives the raw nested arrays, which are flattened
    /// into it elsewhere.
    /// </summary>
    public class CitiesForAreaCodeResponse : ZenvariaWebApiRestResponse
    {
        public List<string> Cities { get; set; }

        public class ApiResult : ZenvariaWebApiRestResponse
        {
            /// <summary>
            /// Each city arrives as an inner array of mixed values, hence
            /// List&lt;List&lt;object&gt;&gt;.
            /// </summary>
            [JsonProperty("cities")]
            public List<List<object>> NestedCities { get; set; }
        }
    }
}
