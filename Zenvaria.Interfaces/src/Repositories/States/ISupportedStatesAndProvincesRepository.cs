/*
 * Declares lookups of supported states or provinces: the full list for a country, and a single
 * entry by abbreviation within that country.
 */
using Zenvaria.DataStructures.Models.States;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.States
{
    public interface ISupportedStatesAndProvincesRepository
    {
        Task<List<SupportedStateOrProvince>> GetSupportedStatesOrProvincesAsync(SupportedCountry country);
        
        Task<SupportedStateOrProvince> GetSupportedStateOrProvinceFromAbbreviationAsync(SupportedCountry country, string abbreviation);
    }
}
