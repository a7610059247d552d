/*
 * Formats a DateTime with the invariant culture, either as ISO 8601 with the UTC offset after a
 * space or without any offset.
 */
using System;

namespace LibData.classes.tools
{
    public static class DateTimeUtils
    {
        public static string ToIso8601(DateTime datetime)
        {
            return datetime.ToString("yyyy-MM-dd'T'HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToWebserviceFormat(DateTime datetime)
        {
            return datetime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
