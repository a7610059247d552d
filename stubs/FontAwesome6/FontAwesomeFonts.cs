// Stand-in for the FontAwesome6 WPF icon library (not the maker's code): LoadAllStyles only
// records the folder it is given; it loads no font files.
namespace FontAwesome6.Fonts
{
    public static class FontAwesomeFonts
    {
        /// <summary>The folder passed to the last LoadAllStyles call, or null.</summary>
        public static string Folder { get; private set; }

        public static void LoadAllStyles(string folder)
        {
            Folder = folder;
        }
    }
}
