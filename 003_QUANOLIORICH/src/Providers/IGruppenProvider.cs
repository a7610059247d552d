/*
 * Declares a check for own Gruppe records and a Gruppe list whose all flag defaults to false.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IGruppenProvider
    {
        bool HasOwnGruppen();
        List<Gruppe> GetGruppen(bool all = false);
    }
}
