// Compile-only stand-ins for the WPF types the linked view models name (tab targets, a dialog,
// Visibility) and for two classes whose files need the whole program. Nothing here is tested.
namespace QUANOLIO_RICH
{
    public static class App { public static IServiceProvider ServiceProvider { get; set; } = null!; }
}
namespace QUANOLIO_RICH.Views
{
    public class DokumentView;
    public class TagesordnungView;
    public class VorgangView;
    public class NewsDetailView;
    public class ChatView;
}
namespace QUANOLIO_RICH.Windows
{
    public class AnnotationDialog(int typHerkunft, int idHerkunft) { public bool? ShowDialog() => null; }
}
namespace QUANOLIO_RICH.ViewModels
{
    public class CommonAkteComands { public static FontAwesome6.EFontAwesomeIcon GetExtensionIcon(string extension) => default; }
}
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}
