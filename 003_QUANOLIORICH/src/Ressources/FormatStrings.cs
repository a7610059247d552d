/*
 * Holds date format strings for Termin display. The backslash escapes the h, so the literal Uhr
 * follows the time rather than an hour value, for example 05.03.2024 14:30 Uhr.
 */
namespace QUANOLIO_RICH.Ressources
{
    public static class FormatStrings
    {
        public const string TERMIN_DATETIME_FORMAT = @"dd.MM.yyyy HH:mm U\hr";
        public const string TERMIN_DATE_FORMAT = @"dd.MM.yyyy";
        public const string TERMIN_TITLE_DATETIME_FORMAT = @"dd. MMMM yyyy HH:mm U\hr";
        public const string TERMIN_OVERVIEW_DATETIME_FORMAT = @"dddd, d. MMMM yyyy HH:mm U\hr";
    }
}
