/*
 * Plain pair of two strings; the parameterless constructor leaves both null, and the other sets
 * both at once.
 */
namespace Zenvaria.DataStructures.DtoObjects
{
    public class TwoStringsItem
    {
        public TwoStringsItem()
        {
        }

        public TwoStringsItem(string value1, string value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        public string Value1 { get; set; }
        public string Value2 { get; set; }
    }
}
