/*
 * Formats a DateTime as culture-invariant yyyy-MM-ddTHH:mm:ss text, dropping fractions and any
 * offset.
 */
namespace RimHttpClient.Extensions
{
    public static class DateTimeExtension
    {
        public static string ToWebserviceDateFormat(this DateTime dateTime)
            => dateTime.ToString("yyyy-MM-dd\'T\'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
}
