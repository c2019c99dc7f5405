using Newtonsoft.Json;
using System.Collections.Generic;
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.Cities
{
    /// <summary>
    /// Cities is not mapped to JSON. ApiResult receives the raw nested arrays, which the
    /// constructor below flattens into it.
    /// </summary>
    public class CitiesForAreaCodeResponse : ZenvariaWebApiRestResponse
    {
        public List<string> Cities { get; set; }

        /// <summary>
        /// Copies the answer's status and keeps each entry's display name (its last element).
        /// </summary>
        public CitiesForAreaCodeResponse(ApiResult result)
        {
            Cities = new List<string>();
            if (result == null)
                return;

            Status = result.Status; Verified = result.Verified; Success = result.Success; Error = result.Error;
            JsonMsg = result.JsonMsg; JsonMessage = result.JsonMessage;
            HttpStatusCode = result.HttpStatusCode; HttpReasonPhrase = result.HttpReasonPhrase;
            foreach (var entry in result.NestedCities ?? new List<List<object>>())
            {
                if (entry?.Count > 0 && entry[entry.Count - 1] is string city)
                    Cities.Add(city);
            }
        }

        public CitiesForAreaCodeResponse()
        {
        }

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
