/*
 * Declares a search result's terms, an Ambient string, and how matches are highlighted: exact,
 * whole word or partially.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.ViewModels
{
    public enum HighlightMode
    {
        Exact,
        WholeWord,
        Partially,
    }

    public interface ISearchResultInfo
    {
        IEnumerable<string> Terms { get; }
        string Ambient { get; }
        HighlightMode HighlightMode { get; }
    }
}
