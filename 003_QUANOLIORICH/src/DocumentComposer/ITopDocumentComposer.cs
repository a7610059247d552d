/*
 * Composes a Media for a Top with its Vorgang, leaving out non-PDF Akten by default.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.DocumentComposer
{
    public interface ITopDocumentComposer
    {
        Media ComposeTopMedias(Top top, Vorgang vorgang, bool includeNonPdfAkten = false);
    }
}
