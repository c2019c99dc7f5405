/*
 * Three app lifecycle states; Foreground is zero, so it is the default.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum AppLifecycleStateEnum
    {
        Foreground,
        Background,
        Launched
    }
}
