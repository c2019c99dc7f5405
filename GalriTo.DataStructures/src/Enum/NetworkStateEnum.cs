/*
 * Network reachability states, valued 0 to 3 in declaration order.
 */
namespace GalriTo.DataStructures.Enum
{
    public enum NetworkStateEnum
    {
        NotReachable,
        ReachableViaWiFi,
        ReachableViaWWAN,
        ReachableViaIPv6
    }
}
