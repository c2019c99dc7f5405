/*
 * Web API response carrying partner, customer type, purchaser key and service strings, also
 * exposed through IDeviceInfo; success checks come from the web API base.
 */
using Newtonsoft.Json;
using Zenvaria.DataStructures.Models.Base;

namespace Zenvaria.DataStructures.Models.DeviceInfo
{
    public class DeviceInfoResponse : ZenvariaWebApiRestResponse, IDeviceInfo
    {
        [JsonProperty("partner_id")]
        public string PartnerId { get; set; }

        [JsonProperty("cust_type")]
        public string CustomerType { get; set; }

        [JsonProperty("purchaser_pk")]
        public string PurchaserPrimaryKey { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }
    }
}
