/*
 * Declares Firebase access: remote string values by key, user ID and properties, event logging,
 * current screen name, and option retrieval.
 */
using Zenvaria.DataStructures.Models;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IFirebaseRepository
    {
        string GetStringValue(string key);

        void SetUserId(string userId);

        void LogEvent(string name, string info);

        void SetUserProperty(string name, string value);

        void SetCurrentScreen(string screenName);

        FirebaseOption GetFirebaseOptions();
    }
}
