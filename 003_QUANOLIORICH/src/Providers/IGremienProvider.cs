/*
 * Declares one query that returns Gremium records and takes a dateTill argument, which defaults to
 * null.
 */
using System;
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IGremienProvider
    {
        List<Gremium> GetGremienWithTermine(DateTime? dateTill = null);
    }
}
