/*
 * Two mobile operating systems; IOS is zero, so it is the default.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum OsTypeEnum
    {
        IOS,
        Android
    }
}
