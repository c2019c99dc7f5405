/*
 * Supplies fixed iOS device and app values through ICslConfigService; only DevModel, DevName,
 * OsVersion and AppName differ from the Android class, which shares these keys, DevId, locale and
 * AppVersion.
 */
using GalriTo.DataStructures.Interfaces;

namespace GalriTo.RestApi
{
    public class MockCslConfigService_iOS: ICslConfigService
    {
        public string UserKey => "YOUR_USER_KEY";
        public string ApiKey => "YOUR_API_KEY";
        public string DevId => "8E3F28CF-1BC5-4CCE-BDD4-AFF6663C0E3F";
        public string DevModel => "iPhone12,1";
        public string DevName => "TestiOS";
        public string OsVersion => "13.5";
        public string OsLocale => "en-US";
        public string AppName => "iOS Telosetup";
        public string AppVersion => "2.2 (212665)";
    }
}
