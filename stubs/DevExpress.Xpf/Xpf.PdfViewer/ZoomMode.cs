// Stand-in for DevExpress.Xpf.DocumentViewer (not the maker's code): how the viewer fits the page.
namespace DevExpress.Xpf.DocumentViewer;

public enum ZoomMode
{
    Custom,
    ActualSize,
    FitToWidth,
    FitToVisible
}
