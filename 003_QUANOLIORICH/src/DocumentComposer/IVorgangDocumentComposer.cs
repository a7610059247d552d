/*
 * Composes Media for a Vorgang, with an optional Termin id and a non-PDF Akten flag, or from a
 * Vorlage Media.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.DocumentComposer
{
    public interface IVorgangDocumentComposer
    {
        Media ComposeVorgangMedias(Vorgang vorgang, int? idTermin = null, bool includeNonPdfAkten = false);
        Media ComposeVorgangMediasByVorlage(Media vorlage, bool attachementsInVorlage);
    }
}
