// Stand-ins for the WPF members the linked view models name: App as the service locator, the
// resource assembly and the screen size, the window and the screens the main menu opens.
using System.Reflection;

namespace QUANOLIO_RICH
{
    public static class App
    {
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}

namespace System.Windows
{
    public static class Application
    {
        public static Assembly ResourceAssembly => typeof(QUANOLIO_RICH.App).Assembly;
    }

    public static class SystemParameters
    {
        public static double VirtualScreenWidth => 1920;
        public static double VirtualScreenHeight => 1080;
    }

    public class Window;
}

namespace QUANOLIO_RICH
{
    public class TermineFilterDialog
    {
        public System.Windows.Window? Owner { get; set; }
        public bool? ShowDialog() => null;
    }
}

namespace QUANOLIO_RICH.Views
{
    public class TagesordnungView;
    public class NewsUebersichtView;
    public class NeueInformationenView;
    public class NotizenUebersichtView;
    public class AktenView;
    public class FavoritenView;
    public class RechercheView;
    public class SettingsView;
    public class RimView;
    public class GlobalSettingsView;
    public class SendLogFilesView;
    public class AboutView;
    public class NewsDetailView;
}

namespace QUANOLIO_RICH.Services
{
    // Its file (the tab control behaviour) is WPF; ITabControlService names it.
    public class SelectedTabChangedEventArgs : EventArgs;
}

namespace QUANOLIO_RICH.BackgroundServices
{
    // Named by the settings view model only as the updater to stop and restart.
    public class ChatWebserviceUpdater;
    public class FavoritenWebserviceUpdater;
}

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    using QUANOLIO_RICH.Models.dao;

    // The real task reads PDF text through the WPF stand-in of the PDF library.
    public class CreateTextindexTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : TaskBase(services, parameters, id)
    {
        protected override TaskType GetTaskType() => TaskType.CreateTextindexTask;
        public override Task Run(CancellationToken cancellationToken) => Task.CompletedTask;
        public static RichTask CreateRichTask(string typ, string doktyp, int id) => new() { Type = TaskType.CreateTextindexTask };
    }
}

namespace QUANOLIO_RICH.Windows
{
    public class HtmlContentWindow(string title, string html)
    {
        public bool? ShowDialog() => true;
    }
}

namespace FontAwesome6
{
    // The icons the linked providers name (the real enum is in a WPF library).
    public enum EFontAwesomeIcon { Solid_Scroll, Solid_File, Solid_FileExcel, Solid_FileImage, Solid_FilePdf, Solid_FilePowerpoint, Solid_FileWord }
}
