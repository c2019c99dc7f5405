using System.Threading.Tasks;
using Zenvaria.DataStructures.Models.LteService;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Service for checking status of device LTE connection
    /// </summary>
    public interface ILteStatusService
    {
        Task<bool> CheckIfLteAdapterExistsAsync();
        void CacheLteStatus(LteStatusModel status);
        /// <summary>
        /// RSRP is read from the status model so callers need not parse it.
        /// </summary>
        int GetRsrpValue(LteStatusModel status);
        string GetRsrpText(LteStatusModel status);
        string GetRsrpTextColor(LteStatusModel status);
        /// <summary>
        /// Maps an RSRP reading to a progress bar value for the signal meter.
        /// </summary>
        int ConvertRsrpToProgressBar(int rsrp);
        /// <summary>
        /// Color and description overloads must agree for the same RSRP.
        /// </summary>
        string GetColorByRsrp(int rsrp);
        string GetColorByRsrp(LteStatusModel status);
        string GetDescriptionByRsrp(int rsrp);
        string GetDescriptionByRsrp(LteStatusModel status);
        /// <summary>
        /// Used as a fallback when no live status is available.
        /// </summary>
        LteStatusModel GetDefaultStatus();
        Task<LteStatusModel> GetStatusAsync();

        /// <summary>
        /// Check LTE adapter status and success of status retrieval
        /// </summary>
        Task<LteStatusModel> CheckLteAdapterStatusAsync();
    }
}
