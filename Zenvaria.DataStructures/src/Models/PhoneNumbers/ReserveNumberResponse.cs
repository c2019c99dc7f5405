/*
 * Web API response adding the "reservation_id" string returned for a reserved number.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.PhoneNumbers
{
    public class ReserveNumberResponse : ZenvariaWebApiRestResponse
    {
        [JsonProperty("reservation_id")]
        public string ReservationId { get; set; }
    }
}
