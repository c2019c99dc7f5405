/*
 * Holds a push token and its deployment environment as two persisted settings, read and written
 * through the base model's value getters and setters. The JsonProperty names set the field names
 * Json.NET uses when it serializes the object.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedPushToken : PersistedModel
    {
        public PersistedPushToken(ISettingRepository settingRepository) : base(settingRepository)
        {
        }

        /// <summary>
        /// Stored as an int and reads as Environments.Production when unset, while
        /// AppModel.Environment reads as Environments.Cp.
        /// </summary>
        [JsonProperty(PropertyName = "deployment_environment")]
        public Environments DeploymentEnvironment { get { return (Environments)GetValueOrDefault((int)Environments.Production); } set { AddOrUpdateValue((int)value); } }

        /// <summary>
        /// An unset token reads as an empty string, not null, so callers can test for empty instead
        /// of null.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string Token { get { return GetValueOrDefault(string.Empty); } set { AddOrUpdateValue(value); } }
    }
}
