/*
 * Serves fixed, in-memory lists of provinces and states for Canada and the United States, with no
 * network access. Both public methods go through GetListForCountry, which picks a list by the
 * country's Name, so a country with any other name gives a null list and a null lookup result. The
 * lists are static, built once and shared by every instance, and the list method hands callers the
 * static list itself rather than a copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.States;
using Zenvaria.Interfaces.Repositories.States;

namespace Zenvaria.Repositories.Repositories.States
{
    /// <summary>
    /// Holds no instance state; the Canadian list has thirteen entries and the US list fifty, with
    /// no district or overseas territories, each pairing a display name with a two-letter code.
    /// </summary>
    public class SupportedStatesAndProvincesRepository : ISupportedStatesAndProvincesRepository
    {
        // From https://en.wikipedia.org/wiki/Provinces_and_territories_of_Canada
        private static readonly List<SupportedStateOrProvince> SupportedStatesOrProvincesCanada = new List<SupportedStateOrProvince>
        {
            new SupportedStateOrProvince("Alberta", "AB"),
            new SupportedStateOrProvince("British Columbia", "BC"),
            new SupportedStateOrProvince("Manitoba", "MB"),
            new SupportedStateOrProvince("New Brunswick", "NB"),
            new SupportedStateOrProvince("Newfoundland and Labrador", "NL"),
            new SupportedStateOrProvince("Northwest Territories", "NT"),
            new SupportedStateOrProvince("Nova Scotia", "NS"),
            new SupportedStateOrProvince("Nunavut", "NU"),
            new SupportedStateOrProvince("Ontario", "ON"),
            new SupportedStateOrProvince("Prince Edward Island", "PE"),
            new SupportedStateOrProvince("Quebec", "QC"),
            new SupportedStateOrProvince("Saskatchewan", "SK"),
            new SupportedStateOrProvince("Yukon", "YT"),
        };

        // From https://en.wikipedia.org/wiki/List_of_states_and_territories_of_the_United_States
        private static readonly List<SupportedStateOrProvince> SupportedStatesOrProvincesUnitedStates = new List<SupportedStateOrProvince>
        {
            new SupportedStateOrProvince("Alabama", "AL"),
            new SupportedStateOrProvince("Alaska", "AK"),
            new SupportedStateOrProvince("Arizona", "AZ"),
            new SupportedStateOrProvince("Arkansas", "AR"),
            new SupportedStateOrProvince("California", "CA"),
            new SupportedStateOrProvince("Colorado", "CO"),
            new SupportedStateOrProvince("Connecticut", "CT"),
            new SupportedStateOrProvince("Delaware", "DE"),
            new SupportedStateOrProvince("Florida", "FL"),
            new SupportedStateOrProvince("Georgia", "GA"),
            new SupportedStateOrProvince("Hawaii", "HI"),
            new SupportedStateOrProvince("Idaho", "ID"),
            new SupportedStateOrProvince("Illinois", "IL"),
            new SupportedStateOrProvince("Indiana", "IN"),
            new SupportedStateOrProvince("Iowa", "IA"),
            new SupportedStateOrProvince("Kansas", "KS"),
            new SupportedStateOrProvince("Kentucky", "KY"),
            new SupportedStateOrProvince("Louisiana", "LA"),
            new SupportedStateOrProvince("Maine", "ME"),
            new SupportedStateOrProvince("Maryland", "MD"),
            new SupportedStateOrProvince("Massachusetts", "MA"),
            new SupportedStateOrProvince("Michigan", "MI"),
            new SupportedStateOrProvince("Minnesota", "MN"),
            new SupportedStateOrProvince("Mississippi", "MS"),
            new SupportedStateOrProvince("Missouri", "MO"),
            new SupportedStateOrProvince("Montana", "MT"),
            new SupportedStateOrProvince("Nebraska", "NE"),
            new SupportedStateOrProvince("Nevada", "NV"),
            new SupportedStateOrProvince("New Hampshire", "NH"),
            new SupportedStateOrProvince("New Jersey", "NJ"),
            new SupportedStateOrProvince("New Mexico", "NM"),
            new SupportedStateOrProvince("New York", "NY"),
            new SupportedStateOrProvince("North Carolina", "NC"),
            new SupportedStateOrProvince("North Dakota", "ND"),
            new SupportedStateOrProvince("Ohio", "OH"),
            new SupportedStateOrProvince("Oklahoma", "OK"),
            new SupportedStateOrProvince("Oregon", "OR"),
            new SupportedStateOrProvince("Pennsylvania", "PA"),
            new SupportedStateOrProvince("Rhode Island", "RI"),
            new SupportedStateOrProvince("South Carolina", "SC"),
            new SupportedStateOrProvince("South Dakota", "SD"),
            new SupportedStateOrProvince("Tennessee", "TN"),
            new SupportedStateOrProvince("Texas", "TX"),
            new SupportedStateOrProvince("Utah", "UT"),
            new SupportedStateOrProvince("Vermont", "VT"),
            new SupportedStateOrProvince("Virginia", "VA"),
            new SupportedStateOrProvince("Washington", "WA"),
            new SupportedStateOrProvince("West Virginia", "WV"),
            new SupportedStateOrProvince("Wisconsin", "WI"),
            new SupportedStateOrProvince("Wyoming", "WY"),
        };

        /// <summary>
        /// Matches the name exactly and case-sensitively: "Canada" selects the Canadian list, but
        /// "canada" or "CA" falls through the switch and leaves the list null. A null country
        /// throws when Name is read.
        /// </summary>
        private static List<SupportedStateOrProvince> GetListForCountry(SupportedCountry country)
        {
            List<SupportedStateOrProvince> list = null;
            switch (country.Name)
            {
                case "Canada":
                    // The thirteen Canadian codes also appear as a separate list in
                    // AddressVerificationRepository.VerifyAddressAsync, so a change to one list is
                    // not seen by the other.
                    list = SupportedStatesOrProvincesCanada;
                    break;
                case "United States":
                    list = SupportedStatesOrProvincesUnitedStates;
                    break;
            }
            // Null here means the country is unsupported; each caller must allow for it.
            return list;
        }

        public async Task<List<SupportedStateOrProvince>> GetSupportedStatesOrProvincesAsync(SupportedCountry country)
        {
            // Task.FromResult wraps the synchronous lookup in a finished task, so the await
            // completes at once without yielding; an unsupported country returns null rather than
            // an empty list.
            return await Task.FromResult(GetListForCountry(country));
        }

        /// <summary>
        /// Finds one entry by its code within the chosen country's list; for example Canada with
        /// "QC" gives the Quebec entry, while United States with "QC" gives null.
        /// </summary>
        public async Task<SupportedStateOrProvince> GetSupportedStateOrProvinceFromAbbreviationAsync(SupportedCountry country, string abbreviation)
        {
            var supportedStatesOrProvinces = GetListForCountry(country);
            // The ?. turns an unsupported country into a null result, and == compares ordinally
            // and case-sensitively, so "qc" finds nothing; the first match wins, though each code
            // appears once per list.
            return await Task.FromResult(supportedStatesOrProvinces?.FirstOrDefault(state => state.Abbreviation == abbreviation));
        }
    }
}
