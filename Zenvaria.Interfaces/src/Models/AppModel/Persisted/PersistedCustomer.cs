/*
 * Persists a customer's name, contact details, password and news preference, with a short
 * JsonProperty name for each. The string fields read as empty until written.
 */
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedCustomer : PersistedModel
    {
        public PersistedCustomer(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        /// <summary>
        /// fname and lname are the serialized names for FirstName and LastName.
        /// </summary>
        [JsonProperty(PropertyName = "fname")]
        public string FirstName
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "lname")]
        public string LastName
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "email")]
        public string Email
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "telephone")]
        public string PhoneNumber
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "password")]
        public string Password
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }

        [JsonProperty(PropertyName = "get_news")]
        public bool GetNews
        {
            // Unlike every other boolean in these models, this one defaults to true, so it reads
            // true until false is written.
            get { return GetValueOrDefault(true); }
            set { AddOrUpdateValue(value); }
        }
    }
}
