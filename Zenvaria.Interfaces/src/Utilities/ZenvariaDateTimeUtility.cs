using System;

namespace Zenvaria.Utilities
{
    public static class ZenvariaDateTimeUtility
    {
        /// <summary>
        /// Server timestamps are Unix milliseconds.
        /// </summary>
        public static DateTime ConvertUnixTimeTo(this long unixTimeMilliseconds, DateTimeKind kind)
        {
            var utc = DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds).UtcDateTime;
            return kind == DateTimeKind.Local ? utc.ToLocalTime() : DateTime.SpecifyKind(utc, kind);
        }

        /// <summary>
        /// Unix seconds of the given time, read as being of the given kind.
        /// </summary>
        public static long ConvertToUnixTime(DateTime dateTime, DateTimeKind kind)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(dateTime, kind)).ToUnixTimeSeconds();
        }
    }
}
