/*
 * Lists Gremien that have Termine, using a fresh untracked context per call.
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
    public class GremienProvider : IGremienProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;

        public GremienProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        }

        /// <summary>
        /// Joins on Termin.Idgremium and keeps Termine that start strictly before dateTill, or all
        /// Termine when it is null; Distinct leaves one entry per Gremium however many Termine
        /// match, ordered by Gruppierung then Sortierung.
        /// </summary>
        public List<Gremium> GetGremienWithTermine(DateTime? dateTill = null)
        {
            using var context = dbFactory.CreateDbContext();
            return
            (from g in context.Gremien
                join t in context.Termine.Where(t => dateTill == null || t.Beginn < dateTill) on g.Id equals t.Idgremium
                select g)
                .Distinct()
                .AsNoTracking()
                .OrderBy(g => g.Gruppierung)
                .ThenBy(g => g.Sortierung)
                .ToList();
        }
    }
}
