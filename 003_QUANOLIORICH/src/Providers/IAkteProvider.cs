/*
 * Queries Akten media for Termine, Tops and Vorgänge, either all as TerminTopMedia or as Media for
 * one parent id; Top Akten are keyed by idSitzung and Vorgang Akten by idtop. It also gives
 * per-parent counts and an own-Akten check, and adds or removes sharing by a list of Koerperschaft
 * ids.
 */
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    public interface IAkteProvider
    {
        List<TerminTopMedia> GetTerminAkten();
        List<Media> GetTerminAkten(int idTermin);
        List<TerminTopMedia> GetTopAkten();
        List<Media> GetTopAkten(int idSitzung);
        List<TerminTopMedia> GetVorgangAkten();
        List<Media> GetVorgangAkten(int idtop);
        bool HasOwnAkten();
        int GetTopAktenCount(int idSitzung);
        int GetVorgangAktenCount(int idtop);

        void SetSharing(int mediaId, List<int> idkoerperschaften, bool delete);
    }
}
