/*
 * Immutable name and abbreviation pair for a state or province; both are fixed by the constructor
 * with no checks.
 */
namespace Zenvaria.DataStructures.Models.States
{
    public class SupportedStateOrProvince
    {
        public string Name { get; private set; }
        public string Abbreviation { get; private set; }

        public SupportedStateOrProvince(string name, string abbreviation)
        {
            Name = name;
            Abbreviation = abbreviation;
        }
    }
}
