/*
 * Names the keys for cached data; their order sets the underlying integer values.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum CacheServiceKeys
    {
        LteHistoricalData,
        HideDefaultDashboard,
        UserSummaryInfo,
        WiFiMyNeighborDevices
    }
}
