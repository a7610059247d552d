/*
 * Declares a Fraktion name lookup by id and a Fraktion list whose dateTill argument defaults to
 * null.
 */
using System;
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IFraktionProvider
    {
        string GetFraktionName(int id);
        List<Fraktion> GetFraktionenWithTermine(DateTime? dateTill = null);
    }
}
