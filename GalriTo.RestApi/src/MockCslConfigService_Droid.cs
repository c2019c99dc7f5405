/*
 * Supplies fixed Android device and app values through ICslConfigService; each property returns a
 * constant, so every read gives the same value.
 */
using GalriTo.DataStructures.Interfaces;

namespace GalriTo.RestApi
{
    public class MockCslConfigService_Droid: ICslConfigService
    {
        /// <summary>
        /// CslRestRepository sends UserKey and ApiKey with every request as the x-user-key and
        /// x-api-key headers.
        /// </summary>
        public string UserKey => "YOUR_USER_KEY";
        public string ApiKey => "YOUR_API_KEY";
        public string DevId => "8E3F28CF-1BC5-4CCE-BDD4-AFF6663C0E3F";
        public string DevModel => "samsung SM-G930F";
        public string DevName => "TestAndroid";
        public string OsVersion => "7.0 (API 24)";
        public string OsLocale => "en-US";
        public string AppName => "Android Telosetup";
        public string AppVersion => "2.2 (212665)";
    }
}
