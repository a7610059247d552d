/*
 * Declares Top and Vorgang lookups. The lookups by idSitzung, idItSitzung, idTop and guid each
 * have a Has counterpart, while GetTopByTopId and GetTopsForTermin do not. The Beschluss queries
 * take a media id.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IVorgangProvider
    {
        Top GetTopByIdSitzung(int idSitzung);
        Top GetTopByTopId(int topId);
        Top GetTopByIdItSitzung(int idItSitzung);
        Vorgang GetVorgangByIdTop(int idTop);
        Vorgang GetVorgangByGuid(string guid);
        List<Top> GetTopsForTermin(int idTermin);
        bool HasTopByIdItSitzung(int idItSitzung);
        bool HasTopByIdSitzung(int idSitzung);
        bool HasVorgangByIdTop(int idTop);
        bool HasVorgangByGuid(string guid);
        bool HasBeratungForBeschluss(int mediaId);
        int GetIdTopForBeschluss(int mediaId);
    }
}
