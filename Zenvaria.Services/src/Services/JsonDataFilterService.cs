/*
 * Masks sensitive values with case-insensitive regular expressions. A field or parameter matches
 * when its name contains one of the listed words anywhere.
 */
using System.Text.RegularExpressions;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Masks secrets (passwords, tokens, secrets, keys, signatures) before JSON or URLs are logged.
    /// </summary>
    public class JsonDataFilterService : IJsonDataFilterService
    {
        private const string Mask = "*****";
        private const string SecretNames = "password|token|secret|key|signature";

        public string FilterSecuredJsonData(string json) => FilterJson(json, SecretNames);

        public string FilterPasswordJsonData(string json) => FilterJson(json, "password");

        public string FilterSecuredUrlData(string url)
        {
            // For example, "?a=1&apiKey=xyz" becomes "?a=1&apiKey=*****"; a value ends at the next
            // "&" or ",".
            return url == null ? null : Regex.Replace(url, "([?&,][^=&,?]*(?:" + SecretNames + ")[^=&,?]*=)[^&,]*", "$1" + Mask, RegexOptions.IgnoreCase);
        }

        private static string FilterJson(string json, string names)
        {
            // Only quoted string values are masked, with escaped quotes kept inside the value, so
            // a numeric value under "token" stays visible.
            return json == null ? null : Regex.Replace(json, "(\"[^\"]*(?:" + names + ")[^\"]*\"\\s*:\\s*)\"(?:[^\"\\\\]|\\\\.)*\"", "$1\"" + Mask + "\"", RegexOptions.IgnoreCase);
        }
    }
}
