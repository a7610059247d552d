// Stand-ins for the WPF types the linked view models and commands name: the views only as tab
// types, the notes window and the document dialogs as dialogs, App as the service locator.
namespace QUANOLIO_RICH
{
    public static class App
    {
        /// <summary>
        /// Starts as null!, so anything that reads it before a test assigns it gets null; the news
        /// overview tests set it to env.Services before they build NewsUebersichtViewModel.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; } = null!;
    }
}

namespace QUANOLIO_RICH.Views
{
    public class TagesordnungView;
    public class VorgangView;
    public class ChatView;
    public class RimView;
    public class DokumentView;
}

namespace QUANOLIO_RICH.Views.Behaviors
{
    public class PdfInkAnnotationCreatedEventArgs
    {
        /// <summary>
        /// Points starts as an empty list; Color and Strength have no setters, so they keep their
        /// defaults (all channels 0 and strength 0).
        /// </summary>
        public IList<IList<DevExpress.Pdf.PdfPoint>> Points { get; } = [];
        public System.Windows.Media.Color Color { get; }
        public double Strength { get; }
    }
}

namespace QUANOLIO_RICH.windows.dialogs
{
    public class JumpToPageDialog
    {
        public JumpToPageDialog(int pageCount) { }
        /// <summary>
        /// Always returns 0, whatever page count was passed in.
        /// </summary>
        public int DisplayDialog() => 0;
    }

    public class DocumentInformationsDialog
    {
        public DocumentInformationsDialog(long size, DateTime exported, DateTime? updated) { }
        public bool? ShowDialog() => true;
    }
}

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// One shared instance for the whole test run; MainWindow starts as null until something
        /// assigns it.
        /// </summary>
        public static Application Current { get; } = new();
        public object? MainWindow { get; set; }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public float ScR, ScG, ScB;
    }

    public static class Colors
    {
        /// <summary>
        /// These static fields are never assigned, so every named color is the all-zero default and
        /// none can be told apart from the others by value.
        /// </summary>
        public static Color Yellow, Red, Blue, Black, LawnGreen, Pink;
    }
}

namespace QUANOLIO_RICH.Windows
{
    public class OpenOrSaveFileDialog(QUANOLIO_RICH.Models.dao.Media media)
    {
        public object? Owner { get; set; }
        public string Filename => media.Name;
        /// <summary>
        /// Always Abort, even though ShowDialog reports true.
        /// </summary>
        public OpenOrSaveFileDialogResult Result => OpenOrSaveFileDialogResult.Abort;
        public bool? ShowDialog() => true;
    }

    public class AnnotationDialog(int typHerkunft, int idHerkunft)
    {
        /// <summary>
        /// Static, so entries from every instance and every test collect in one list that nothing
        /// here clears.
        /// </summary>
        public static List<(int Typ, int Id)> Shown { get; } = [];

        public bool? ShowDialog()
        {
            Shown.Add((typHerkunft, idHerkunft));
            return true;
        }
    }
}
