/*
 * Reads body.device_info.device_details from a web API response through a chain of nested classes;
 * a missing level leaves everything below it null.
 */
using Zenvaria.DataStructures.Models.Base;
using Newtonsoft.Json;

namespace Zenvaria.DataStructures.Models.ResAccount
{
    public class ActivatedDeviceInfo : ZenvariaWebApiRestResponse
    {
        [JsonProperty("body")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [JsonProperty("device_info")]
        public DeviceInfo DeviceInfo { get; set; }
    }

    public class DeviceInfo
    {
        [JsonProperty("device_details")]
        public DeviceDetails DeviceDetails { get; set; }
    }

    public class DeviceDetails
    {
        /// <summary>
        /// These keys are PascalCase, unlike the snake_case keys elsewhere.
        /// </summary>
        [JsonProperty("DeviceID")]
        public string DeviceId { get; set; }

        [JsonProperty("PurchCustPK")]
        public string PurchCustPk { get; set; }

        [JsonProperty("RegCustPK")]
        public string RegCustPk { get; set; }

        /// <summary>
        /// This Status is a string inside device_details, separate from the integer Status the
        /// response inherits.
        /// </summary>
        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("PartnerID")]
        public string PartnerId { get; set; }

        [JsonProperty("attributes")]
        public DeviceDetailsAttributes Attributes { get; set; }
    }

    public class DeviceDetailsAttributes
    {
        [JsonProperty("hwRev")]
        public string HwRev { get; set; }
    }
}
