/*
 * Persists activation details as string properties read with an empty-string default, child models
 * for device, customer and address data, and a feature list held as a JSON string. JsonProperty
 * attributes give each property a snake_case name for Newtonsoft.Json serialization.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedActivationInfo : PersistedModel
    {
        public PersistedActivationInfo(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        [JsonProperty(PropertyName = "activate_code")]
        public string DeviceCode
        {
            // Reads string.Empty, not null, until a code is written.
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "product_features")]
        public List<ProductFeaturesEnum> ProductFeatures
        {
            // An unset list deserializes from the JSON of an empty list, so it reads as empty.
            // Each read returns a fresh list, so a change is stored only when the list is
            // reassigned.
            get { return JsonConvert.DeserializeObject<List<ProductFeaturesEnum>>(GetValueOrDefault(JsonConvert.SerializeObject(new List<ProductFeaturesEnum>()))); }
            set
            {
                // The whole list is serialized on each assignment; null is stored as the JSON text
                // null and reads back as null.
                AddOrUpdateValue(JsonConvert.SerializeObject(value));
            }
        }

        [JsonProperty(PropertyName = "reservation_id")]
        public string ReservationId
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        /// <summary>
        /// AppModel.InitializeAppModel sets this to null when it resets the session.
        /// </summary>
        [JsonProperty(PropertyName = "pk")]
        public string CustomerPrimaryKey
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "device_info")]
        public PersistedDeviceInfo DeviceInfo { get { return GetChildModel<PersistedDeviceInfo>(); } }

        [JsonProperty(PropertyName = "phone_number")]
        public string ZenvariaPhoneNumber
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "iccid")]
        public string Iccid
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "imei")]
        public string Imei
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "info")]
        public PersistedCustomer Customer { get { return GetChildModel<PersistedCustomer>(); } }

        [JsonProperty(PropertyName = "address")]
        public PersistedAddress Address { get { return GetChildModel<PersistedAddress>(); } }
    }
}
