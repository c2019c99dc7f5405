namespace Zenvaria.DataStructures.Enums
{
    /// <summary>
    /// Lowercase member names; renaming them would change their text form.
    /// </summary>
    public enum TeloConnectionTypeEnum
    {
        none,
        ethernet, 
        lte,
        wifi
    }
}
