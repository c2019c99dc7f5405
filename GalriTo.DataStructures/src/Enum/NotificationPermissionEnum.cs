/*
 * Notification permission states, valued from NotSupported as 0 through AuthorizedWhileInUse as 5.
 */
namespace GalriTo.DataStructures.Enum
{
    public enum NotificationPermissionEnum 
    {
        NotSupported,
        NotDetermined,
        Restricted,
        Denied,
        AuthorizedAlways,
        AuthorizedWhileInUse
    }
}
