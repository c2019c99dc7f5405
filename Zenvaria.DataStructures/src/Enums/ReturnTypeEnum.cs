/*
 * Five kinds of return action; Done is zero, so it is the default value.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum ReturnTypeEnum
    {
        Done,
        Go,
        Next,
        Send,
        Search
    }
}
