/*
 * Declares support helpers: email body built from LTE status logs, subject, contact address and
 * phone number, and app info output.
 */
using Zenvaria.DataStructures.Models.LteService;

namespace Zenvaria.Interfaces.Repositories.UserGuide
{
    public interface IUserSupportService
    {
        string BuildSupportEmailBody(LteServiceResponse lteStatusLogs);

        string BuildSupportEmailSubject();

        string GetSupportEmail();

        string GetSupportPhoneNumber();

        void OutputAppInfoToConsole();
    }
}
