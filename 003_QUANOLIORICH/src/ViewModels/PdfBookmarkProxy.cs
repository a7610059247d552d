/*
 * A bookmark tree node that points either at a PDF page, optionally tied to a media item, or at a
 * URI, and marks itself selected when the viewer's current media or page changes. UpdateSelection,
 * called on a root node, walks every child recursively, so one call refreshes the whole tree.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Pdf;
using FontAwesome6;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.ViewModels;

public partial class PdfBookmarkProxy: ObservableObject
{
    [ObservableProperty]
    private bool isSelected;

    private readonly Models.dao.Media? media;
    private readonly int pageNumberInt;

    public string Title { get; }
    public string PageNumber { get; }
    public bool IsInitiallyExpanded { get; }
    public int? Page { get; }
    public Uri? Uri { get; }
    public IReadOnlyList<PdfBookmarkProxy> Children { get; }

    public PdfBookmarkProxy(string title, bool isInitiallyExpanded, Models.dao.Media? media, PdfDestination? destination, IReadOnlyList<PdfBookmarkProxy> children)
    {
        Title = title;
        // PageIndex is zero-based, while the shown and compared page numbers are one-based: index
        // 0 gives "1". With no destination the text is empty, the int is 0 and Page is null.
        PageNumber = destination is not null ? (destination.PageIndex + 1).ToString() : string.Empty;
        pageNumberInt = destination is not null ? destination.PageIndex + 1 : 0;
        IsInitiallyExpanded = isInitiallyExpanded;
        this.media = media;
        Page = destination?.PageIndex + 1;
        Children = children;
    }
    
    public PdfBookmarkProxy(string title, bool isInitiallyExpanded, Uri? uri, IReadOnlyList<PdfBookmarkProxy> children)
    {
        Title = title;
        PageNumber = string.Empty;
        IsInitiallyExpanded = isInitiallyExpanded;
        Uri = uri;
        Children = children;
    }
    
    public void UpdateSelection(Models.dao.Media currectMedia, int currentPageNumber)
    {
        // && binds tighter than ||, so a node is selected either by a matching media id or, when
        // it has a page, by the current page. URI nodes have no media and a pageNumberInt of 0, so
        // they never become selected.
        IsSelected = media is not null && media.MediaId == currectMedia?.MediaId || pageNumberInt > 0 && pageNumberInt == currentPageNumber;
        
        foreach (PdfBookmarkProxy child in Children)
        {
            child.UpdateSelection(currectMedia, currentPageNumber);
        }
    }
}
