/*
 * Declares three string-to-string filters, two for JSON text and one for URLs.
 */
namespace Zenvaria.Interfaces.Services
{
    public interface IJsonDataFilterService
    {
        string FilterSecuredJsonData(string json);
        string FilterPasswordJsonData(string json);
        string FilterSecuredUrlData(string url);
    }
}
