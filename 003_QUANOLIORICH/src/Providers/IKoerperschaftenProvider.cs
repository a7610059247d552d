/*
 * Declares Koerperschaft lookups: a full list with getInactiveEntities defaulting to false, a list
 * for given ids, one record by id, and one name string.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IKoerperschaftenProvider
    {
        List<Koerperschaft> GetKoerperschaften(bool getInactiveEntities = false);
        List<Koerperschaft> GetKoerperschaften(List<int> ids);
        Koerperschaft GetKoerperschaft(int id);
        string GetOwnGesamtBezeichnung();
    }
}
