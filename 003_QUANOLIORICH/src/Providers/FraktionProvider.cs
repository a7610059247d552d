/*
 * Read-only Fraktion lookups; each call opens its own context from the factory and returns
 * untracked entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public class FraktionProvider : IFraktionProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;

        public FraktionProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        }

        public string GetFraktionName(int id)
        {
            using var context = dbFactory.CreateDbContext();
            // Single throws when the id matches no row or several, so an unknown id surfaces as an
            // exception, not as null.
            return context.Fraktionen.AsNoTracking().Single(f => f.Id == id).Bezeichnung;
        }

        /// <summary>
        /// Lists each Fraktion with at least one Termin starting strictly before dateTill, or with
        /// any Termin when dateTill is null; Distinct collapses the join's one row per Termin, so
        /// three Termine give one entry.
        /// </summary>
        public List<Fraktion> GetFraktionenWithTermine(DateTime? dateTill = null)
        {
            using var context = dbFactory.CreateDbContext();
            return
            (from f in context.Fraktionen
                join t in context.Termine.Where(t => dateTill == null || t.Beginn < dateTill) on f.Id equals t.Idfraktion
                select f)
                .Distinct()
                .AsNoTracking()
                .OrderBy(g => g.Gruppierung)
                .ThenBy(g => g.Sortierung)
                .ToList();
        }
    }
}
