/*
 * Declares reads over NewsKategorie and NewsItem records, which are keyed by int id and grouped by
 * a typ string. Kategorien nest through an optional parent id, and two checks look at a Kategorie
 * together with the ones nested under it. SetGelesen is the only asynchronous member.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface INewsProvider
    {
        List<NewsKategorie> GetParentKategorien(string typ);
        NewsKategorie GetKategorie(int id);
        List<NewsKategorie>GetNewsKategorienForIdParent(string typ, int? idParent);
        bool HasNewsItem(int id);
        NewsItem GetNewsItem(int id);
        int GetUnreadCount(string typ);
        bool KategorieOrNestesHasUnreadItems(int idKategorie);
        Task SetGelesen(int id, bool gelesen);
        string GetKategorieBezeichnung(int idKategorie);
        bool KategorieOrNestedHasNewsItems(int idKategorie, bool archive);
        bool IsGueltig(NewsItem item);
        bool IsArchived(NewsItem item);
    }
}
