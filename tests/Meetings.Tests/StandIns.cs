// Stand-ins for the WPF types the linked view models name: the views only as tab types, the notes
// window as a dialog, App as the service locator.
namespace QUANOLIO_RICH
{
    public static class App
    {
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}

namespace QUANOLIO_RICH.Views
{
    public class TagesordnungView;
    public class VorgangView;
    public class ChatView;
    public class RimView;
}

namespace QUANOLIO_RICH.Windows
{
    public class AnnotationDialog(int typHerkunft, int idHerkunft)
    {
        public static List<(int Typ, int Id)> Shown { get; } = [];

        public bool? ShowDialog()
        {
            Shown.Add((typHerkunft, idHerkunft));
            return true;
        }
    }
}

// CreateTextindexTask (linked with the task layer CommitAnnotationTask needs) names the PDF
// processor; its DevExpress stub is WPF-only. Not run here.
namespace DevExpress.Pdf
{
    internal sealed class PdfDocumentProcessor : IDisposable
    {
        public string Text => throw new NotSupportedException();
        public void LoadDocument(Stream stream) => throw new NotSupportedException();
        public void Dispose() { }
    }
}
