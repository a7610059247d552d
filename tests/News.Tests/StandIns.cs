// Compile-only stand-ins for the WPF parts the linked files name but the tests never reach.
namespace QUANOLIO_RICH
{
    /// <summary>App.xaml's class: the parameterless view-model constructors read this.</summary>
    public static class App
    {
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}

namespace QUANOLIO_RICH.Views
{
    /// <summary>Only its type travels in OpenNewTabMessage.</summary>
    public class NewsDetailView { }

    public class TagesordnungView { }
}

namespace System.Windows
{
    // Named by the chat's view models: the area's add button, the edit dialog's owner.
    public enum Visibility { Visible, Hidden, Collapsed }

    public class Window;

    public class Application
    {
        public static Application Current { get; } = new();
        public Window? MainWindow { get; set; }
    }
}

namespace System.Windows.Data
{
    /// <summary>The sorted view of a chat area's channels; only built here.</summary>
    public class CollectionViewSource
    {
        public object? Source { get; set; }
        public List<System.ComponentModel.SortDescription> SortDescriptions { get; } = [];
    }
}

namespace System.ComponentModel
{
    public record struct SortDescription(string PropertyName, ListSortDirection Direction);
}

namespace QUANOLIO_RICH.Windows
{
    /// <summary>The message edit dialog (WPF); the chat test does not edit.</summary>
    public class EditMessageDialog(QUANOLIO_RICH.Models.dao.Message message)
    {
        public System.Windows.Window? Owner { get; set; }
        public RimHttpClient.Models.Chat.MessageModel? DisplayDialog() => throw new NotSupportedException();
    }
}

namespace DevExpress.Pdf
{
    /// <summary>CreateTextindexTask (linked with the task layer) names it; no test runs that task.</summary>
    public sealed class PdfDocumentProcessor : IDisposable
    {
        public string Text => throw new NotSupportedException();
        public void LoadDocument(Stream stream) => throw new NotSupportedException();
        public void Dispose() { }
    }
}
