/*
 * Declares an asynchronous fetch of trial disclaimer legal content for a given state code.
 */
using Zenvaria.DataStructures.Models.PremierTrialDisclaimer;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.Repositories.PremierTrialDisclaimer
{
    public interface IPremierTrialDisclaimerRepository
    {
        Task<PremierTrialDisclaimerResponse> GetLegalContentData(string stateCode);
    }
}
