/*
 * Holds terms and privacy policy URI strings for a country.
 */
namespace Zenvaria.DataStructures.Models.Config
{
    public class ZenvariaCountryConfiguration
    {
        public string TermsAndConditionsUri { get; set; }
        public string PrivacyPolicyUri { get; set; }
    }
}
