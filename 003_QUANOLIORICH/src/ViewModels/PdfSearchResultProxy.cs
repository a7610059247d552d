/*
 * Carries one search hit for display: the text before it, the matched text and the text after it,
 * plus the DevExpress search results it came from, all set once in the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Pdf;

namespace QUANOLIO_RICH.ViewModels;

public class PdfSearchResultProxy
{
    public string PreviousText { get; }
    public string SearchResultText { get; }
    public string FollowingText { get; }
    public PdfTextSearchResults SearchResults { get; }

    public PdfSearchResultProxy(string previousText, string searchResultText, string followingText, PdfTextSearchResults searchResults)
    {
        PreviousText = previousText;
        SearchResultText = searchResultText;
        FollowingText = followingText;
        SearchResults = searchResults;
    }
}
