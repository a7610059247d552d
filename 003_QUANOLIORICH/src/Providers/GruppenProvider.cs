/*
 * Queries Gruppen, combining the database factory with the current user id taken from user
 * settings.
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
    public class GruppenProvider : IGruppenProvider
    {
        private readonly IUserSettingsProvider userSettings;
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;

        public GruppenProvider(IServiceProvider services)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        }

        /// <summary>
        /// True when any Gruppe has the stored userid as IdBesitzer; the id is read anew on each
        /// call.
        /// </summary>
        public bool HasOwnGruppen()
        {
            using var context = dbFactory.CreateDbContext();
            int userid = userSettings.ReadInt("userid");
            return context.Gruppen.Any(g => g.IdBesitzer == userid);
        }

        /// <summary>
        /// With all set, every Gruppe is returned; otherwise only those with IdFraktion zero or
        /// below and at least one Koerperschaft. Koerperschaften are loaded with each Gruppe, and
        /// results are sorted by Name.
        /// </summary>
        public List<Gruppe> GetGruppen(bool all = false)
        {
            using var context = dbFactory.CreateDbContext();
            return
                    context.Gruppen
                    .Include(g => g.Koerperschaften)
                    .Where(g => all || (g.IdFraktion <= 0 && g.Koerperschaften.Count > 0))
                    .AsNoTracking()
                    .OrderBy(g => g.Name)
                    .ToList()
                ;
        }
    }
}
