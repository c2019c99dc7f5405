/*
 * Log severity levels, numbered from zero in declaration order: Error 0, Debug 1, Max 2.
 */
namespace GalriTo.DataStructures.Enum
{
    public enum CslLogLevelEnum
    {
        Error,
        Debug,
        Max,
    }
}
