namespace Zenvaria.DataStructures.Enums
{
    /// <summary>
    /// Lowercase member names, probably so their text form matches lowercase values; renaming them
    /// would change that text.
    /// </summary>
    public enum TeloConnectionTypeEnum
    {
        none,
        ethernet, 
        lte,
        wifi
    }
}
