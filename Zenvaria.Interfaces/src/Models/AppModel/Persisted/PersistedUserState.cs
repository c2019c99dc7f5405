/*
 * Holds one persisted user-state flag, reached through AppModel.UserState.
 */
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedUserState : PersistedModel
    {
        public PersistedUserState(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        [JsonProperty(PropertyName = "installation_notification_scheduled")]
        public bool InstallationNotificationScheduled
        {
            // Reads false until true is written.
            get { return GetValueOrDefault(false); }
            set { AddOrUpdateValue(value); }
        }
    }
}
