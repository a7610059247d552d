// Stand-in for the FontAwesome6 WPF icon library (not the maker's code): LoadAllStyles loads no
// font files.
namespace FontAwesome6.Fonts
{
    public static class FontAwesomeFonts
    {
        public static void LoadAllStyles(string folder)
        {
        }
    }
}
