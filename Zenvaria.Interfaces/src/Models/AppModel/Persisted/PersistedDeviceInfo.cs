/*
 * Persists four device-info strings behind IDeviceInfo. Each reads as empty until written and has
 * a snake_case JSON name.
 */
using Zenvaria.DataStructures.Models.DeviceInfo;
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedDeviceInfo : PersistedModel, IDeviceInfo
    {
        public PersistedDeviceInfo(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        [JsonProperty(PropertyName = "partner_id")]
        public string PartnerId
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "cust_type")]
        public string CustomerType
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        /// <summary>
        /// Serialized as purchaser_pk, a separate key from the pk used for the activation's
        /// CustomerPrimaryKey.
        /// </summary>
        [JsonProperty(PropertyName = "purchaser_pk")]
        public string PurchaserPrimaryKey
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        /// <summary>
        /// Empty until written, so an unset service cannot be told apart from one set to "".
        /// </summary>
        [JsonProperty(PropertyName = "service")]
        public string Service
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
    }
}
