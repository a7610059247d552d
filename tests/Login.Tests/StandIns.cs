// Stand-ins for the WPF-only parts the linked main-version classes name: the App class, the HTML
// window, the views (named with nameof) and the DevExpress UI services.
using DevExpress.Mvvm;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;

namespace QUANOLIO_RICH
{
    public static class App
    {
        public static string AppName => "winRICH";
        public static readonly string UserAgent = "winRICH/1.0";
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}

namespace QUANOLIO_RICH.Windows
{
    public class HtmlContentWindow(string title, string text)
    {
        public bool? ShowDialog() => true;
    }
}

namespace QUANOLIO_RICH.Views
{
    public class TenantView;
    public class LoginView;
    public class CheckLoginView;
    public class SendLogFilesView;
    public class GlobalSettingsView;
    public class AboutView;
}

namespace LoginTests
{
    /// <summary>Records every message and answers No.</summary>
    public class TestMessageBox : IMessageBoxService
    {
        public List<string> Messages { get; } = [];
        public MessageResult Show(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            Messages.Add(text);
            return MessageResult.No;
        }
    }

    /// <summary>Records where the view models navigate to.</summary>
    public class TestNavigation : INavigationService
    {
        public List<(string View, object? Param)> Visited { get; } = [];
        public void Navigate(string viewType, object param, object parentViewModel, bool saveToJournal) => Visited.Add((viewType, param));
        public void GoBack() { }
    }

    public class TestDispatcher : IDispatcherService
    {
        public Task BeginInvoke(Action action) { action(); return Task.CompletedTask; }
        public void Invoke(Action action) => action();
    }

    /// <summary>Answers each text key with the key itself.</summary>
    public class TestStrings : IStringsProvider
    {
        public string GetString(string key) => key;
        public string GetString(string key, string placeholder, string substitution) => key;
        public string GetString(string key, Dictionary<string, string> substitutions) => key;
        public string GetRimString(string key) => key;
        public string GetRimString(string key, Dictionary<string, string> properties) => key;
        public bool GetRimBool(string key) => false;
    }
}
