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

namespace FontAwesome6
{
    // IDocumentsProvider imports this namespace (the WPF icon stand-in) without using it.
    internal static class NamespacePlaceholder { }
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
