/*
 * Reads Koerperschaften untracked through a fresh context per call, treating the entry whose Id
 * equals the stored userid as the current user's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.Providers
{
    public class KoerperschaftenProvider : IKoerperschaftenProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IUserSettingsProvider userSettings;

        /// <summary>
        /// Reread from user settings on every access, so a changed userid affects the next query.
        /// </summary>
        private int idUser => userSettings.ReadInt("userid");

        public KoerperschaftenProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }

        /// <summary>
        /// Excludes the user's own entry and, unless getInactiveEntities is set, inactive ones;
        /// sorted by IdTypKoerperschaft, then Nachname, then Vorname.
        /// </summary>
        public List<Koerperschaft> GetKoerperschaften(bool getInactiveEntities = false)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Koerperschaften
                .Where(k => k.Id != idUser && (getInactiveEntities || k.Active))
                .OrderBy(k => k.IdTypKoerperschaft)
                .ThenBy(k => k.Nachname)
                .ThenBy(k => k.Vorname)
                .AsNoTracking()
                .ToList();
        }

        /// <summary>
        /// Ids with no match are simply missing from the result, an empty list yields an empty
        /// result, and no order is applied.
        /// </summary>
        public List<Koerperschaft> GetKoerperschaften(List<int> ids)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Koerperschaften
                .AsNoTracking()
                .Where(k => ids.Contains(k.Id))
                .ToList();
        }

        /// <summary>
        /// Single throws if the id is absent.
        /// </summary>
        public Koerperschaft GetKoerperschaft(int id)
        {
            using var context = dbFactory.CreateDbContext();
            return context.Koerperschaften
                .AsNoTracking()
                .Single(k => k.Id == id);
        }

        /// <summary>
        /// Throws via Single when no entry matches the stored userid.
        /// </summary>
        public string GetOwnGesamtBezeichnung()
        {
            using var context = dbFactory.CreateDbContext();
            return context.Koerperschaften
                .AsNoTracking()
                .Single(k => k.Id == idUser).GesamteBezeichnung;
        }


    }
}
