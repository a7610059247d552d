// Compile-only stand-ins for the WPF-only parts CheckLoginInteractor names: the resource assembly,
// App's name for the app folder and the HTML window.
namespace System.Windows
{
    public static class Application
    {
        public static Reflection.Assembly ResourceAssembly => typeof(Application).Assembly;
    }
}

namespace QUANOLIO_RICH
{
    public static class App
    {
        public static string AppName => "winRICH";
    }
}

namespace QUANOLIO_RICH.Windows
{
    public class HtmlContentWindow(string title, string text)
    {
        public bool? ShowDialog() => true;
    }
}
