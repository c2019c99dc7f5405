// Stand-in for Shiny (not served): the adapter access states Zenvaria.Ble reads.
namespace Shiny
{
    public enum AccessState
    {
        Unknown,
        Disabled,
        Available,
        Denied
    }
}
