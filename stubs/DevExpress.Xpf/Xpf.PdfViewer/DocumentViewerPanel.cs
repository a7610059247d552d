// Stand-in for DevExpress.Xpf.DocumentViewer (not the maker's code): the (empty) page panel and
// the scroll viewer of the document viewer, plain WPF Panel and ScrollViewer.
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer;

public class DocumentViewerPanel : Panel
{
}

public class DXScrollViewer : ScrollViewer
{
}
