/*
 * Describes a supported country by name, abbreviation, postal code format, OSS country code and
 * locale. Setters are private, so values are fixed at construction. Two preset static instances
 * cover Canada and the United States; their names come from the string constants, so comparing
 * Name against those constants identifies them.
 */
namespace Zenvaria.DataStructures.Models.States
{
    public class SupportedCountry
    {
        public const string Canada = "Canada";
        public const string UnitedStates = "United States";

        public enum PostalCodeTypes
        {
            /// <summary>
            /// First member, so it is the default value of the enum.
            /// </summary>
            Undefined,
            NumericOnly,
            Alphanumeric
        }

        public string Name { get; private set; }
        public string Abbreviation { get; private set; }
        public PostalCodeTypes PostalCodeType { get; private set; }
        public string OssCountryCode { get; private set; }
        public string ZenvariaLocale { get; private set; }

        /// <summary>
        /// Stores the arguments as given with no checks, so null or empty values are kept.
        /// </summary>
        public SupportedCountry(string name, string abbreviation, PostalCodeTypes postalCodeType, string ossCountryCode, string zenvariaLocale)
        {
            Name = name;
            Abbreviation = abbreviation;
            PostalCodeType = postalCodeType;
            OssCountryCode = ossCountryCode;
            ZenvariaLocale = zenvariaLocale;
        }
        /// <summary>
        /// Canada uses alphanumeric postal codes, abbreviation "CA" and locale "en-CA-zenvaria".
        /// </summary>
        public static readonly SupportedCountry SupportedCountry_Canada = new SupportedCountry(
            Canada, "CA", PostalCodeTypes.Alphanumeric, "2", "en-CA-zenvaria");

        /// <summary>
        /// The United States uses numeric postal codes, abbreviation "US" and locale
        /// "en-US-zenvaria".
        /// </summary>
        public static readonly SupportedCountry SupportedCountry_UnitedStates = new SupportedCountry(
            UnitedStates, "US", PostalCodeTypes.NumericOnly, "1", "en-US-zenvaria");
    }
}
