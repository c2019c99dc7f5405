/*
 * Four product features; TeloGould is zero, so it is the default value.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum ProductFeaturesEnum
    {
        TeloGould,
        TeloAir2,
        PhoneGenie,
        GtcLteAdapter
    }
}
