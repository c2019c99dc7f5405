/*
 * Plain JSON record for one queued push-token deletion. AppModel stores a list of these as a
 * single serialized string.
 */
using Zenvaria.DataStructures.Enums;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedDeletePushToken
    {
        [JsonProperty(PropertyName = "deployment_environment")]
        public Environments DeploymentEnvironment { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "token_name")]
        public string TokenName { get; set; }
    }
}
