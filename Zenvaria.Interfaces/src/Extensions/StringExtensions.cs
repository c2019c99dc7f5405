using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Zenvaria.Interfaces.Extensions
{
    /// <summary>
    /// Text checks and conversions used by repositories, services and view models.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// An activation (device) code is 7 letters or digits; the BLE service accepts only 7-character codes.
        /// </summary>
        public static bool IsValidDeviceCode(this string code)
        {
            return code != null && code.Length == 7 && code.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// The device's myxid: the vendor prefix and the first 6 characters of the activation code
        /// (a base device's myxid ends with those 6 characters). Empty for an invalid code.
        /// </summary>
        public static string GetMyxId(this string activationCode)
        {
            return activationCode.IsValidDeviceCode() ? "001861" + activationCode.Substring(0, 6).ToUpperInvariant() : string.Empty;
        }

        public static bool IsDigitsOnly(this string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(char.IsDigit);
        }

        public static string ToDigitsOnly(this string value)
        {
            return value == null ? null : new string(value.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// IMEI (15 digits) or IMEISV (16 digits).
        /// </summary>
        public static bool IsValidImei(this string value)
        {
            return value.IsDigitsOnly() && (value.Length == 15 || value.Length == 16);
        }

        /// <summary>
        /// SIM card number: 19 or 20 digits.
        /// </summary>
        public static bool IsValidIccid(this string value)
        {
            return value.IsDigitsOnly() && (value.Length == 19 || value.Length == 20);
        }

        public static bool IsValidEmailAddress(this string value, bool allowNullOrEmpty, bool checkForExtraEmails)
        {
            if (string.IsNullOrWhiteSpace(value))
                return allowNullOrEmpty;

            var addresses = checkForExtraEmails ? value.Split(',', ';') : new[] { value };
            return addresses.All(a => Regex.IsMatch(a.Trim(), @"^[^@\s,;]+@[^@\s,;]+\.[^@\s,;]+$"));
        }

        /// <summary>
        /// US zip (12345 or 12345-6789) or Canadian postal code (A1A 1A1, space optional).
        /// </summary>
        public static bool IsValidUSorCanadianZipCode(this string value)
        {
            return value != null && Regex.IsMatch(value.Trim(), @"^(\d{5}(-\d{4})?|[A-Za-z]\d[A-Za-z] ?\d[A-Za-z]\d)$");
        }

        public static string StripHtmlTags(this string value)
        {
            return value == null ? null : Regex.Replace(value, "<.*?>", string.Empty);
        }

        /// <summary>
        /// Puts the separator before each given position, e.g. "9255550101" with {3, 6} and "-"
        /// gives "925-555-0101".
        /// </summary>
        public static string FormatSeparatedNumber(this string value, int[] positions, string separator)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var builder = new StringBuilder(value);
            foreach (var position in positions.Where(p => p > 0 && p < value.Length).OrderByDescending(p => p))
            {
                builder.Insert(position, separator);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds "key=value" pairs, URL-encoded, joined with the separator (the repositories pass ",").
        /// </summary>
        public static string ToQueryString(this Dictionary<string, object> parameters, string separator = "&")
        {
            return string.Join(separator, parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value) ?? string.Empty)));
        }
    }
}
