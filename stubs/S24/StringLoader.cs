// Stand-in for the maker's own S24Strings library (not public, not the maker's code).
// StringLoader.GetLocalizedString has no string tables here: it returns the key itself
// (e.g. "ChatChannelLastModifiedToday"), so callers show the key instead of a translated text.
namespace S24Strings
{
    public static class StringLoader
    {
        public static string GetLocalizedString(string key) => key;
    }
}
