/*
 * Declares app version text for display and for analytics separately.
 */
namespace Zenvaria.Interfaces.Services
{
    public interface IAppVersionService
    {
        string GetAppVersionText();
        string GetAppVersionTextForAnalytics();
    }
}
