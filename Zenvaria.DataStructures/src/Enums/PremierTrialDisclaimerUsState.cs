/*
 * Six US states, each member named by its two-letter abbreviation.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum PremierTrialDisclaimerUsState
    {
        NY,
        IL,
        ID,
        CA,
        CO,
        TX
    }
}
