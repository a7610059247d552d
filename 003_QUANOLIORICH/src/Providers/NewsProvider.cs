/*
 * Reads news categories and news items from the database and stores each item's read state,
 * optionally sending that change to the server through IRimHttpClient. Every public method creates
 * its own context from the factory and disposes it before returning, so the entities it returns
 * are detached. The constructor reads the rimversion setting once and turns it into two flags: one
 * enables pushing read state to the server, the other adds the ArchivierenAb date to the archive
 * rule. IsGueltig and IsArchived are plain C# checks, so queries that use them first pull rows
 * into memory.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Models.News;
using Serilog;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Providers
{
    public class NewsProvider : INewsProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IRimHttpClient rimHttpClient;
        private readonly ILogger logger;
        /// <summary>
        /// Both flags are fixed at construction, so a later change of the rimversion setting only
        /// takes effect in a new provider instance.
        /// </summary>
        private readonly bool hasIncrementalNews;
        private readonly bool hasMulitCategoryNews;

        public NewsProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            logger = services.GetRequiredService<ILogger>();

            string rimver = services.GetRequiredService<IUserSettingsProvider>().ReadString("rimversion", "");
            S24Version version = new(rimver);

            // Example: a stored version at or above the 2023 minimum but below the 2025 one sends
            // read state to the server, while archiving still depends only on IdStatus.
            hasIncrementalNews = version >= MinimalRimVersions.NEWS_INCREMENTAL_RIMVERSION_2023;
            hasMulitCategoryNews = version >= MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025;
        }

        /// <summary>
        /// Returns the top-level categories of the given type (IdParent null), each with its news
        /// and their Bild and Anlagen eager-loaded; News is included twice so both ThenInclude
        /// branches hang off the same collection.
        /// </summary>
        public List<NewsKategorie> GetParentKategorien(string typ)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsKategorien
                .Include(k => k.News)
                .ThenInclude(n => n.Bild)
                .Include(k => k.News)
                .ThenInclude(n => n.Anlagen)
                .Where(k => k.Typ == typ && k.IdParent == null)
                .AsNoTracking()
                .ToList();
        }

        /// <summary>
        /// Single throws when no category, or more than one, has this id, so callers must pass an
        /// existing id.
        /// </summary>
        public NewsKategorie GetKategorie(int id)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsKategorien
                .Include(k => k.News)
                .ThenInclude(n => n.Bild)
                .Include(k => k.News)
                .ThenInclude(n => n.Anlagen)
                .Where(k => k.Id == id)
                .AsNoTracking()
                .Single();
        }

        /// <summary>
        /// Lists the categories of the given type directly under idParent, loaded the same way as
        /// GetParentKategorien.
        /// </summary>
        public List<NewsKategorie> GetNewsKategorienForIdParent(string typ, int? idParent)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsKategorien
                .Include(k => k.News)
                .ThenInclude(n => n.Bild)
                .Include(k => k.News)
                .ThenInclude(n => n.Anlagen)
                .Where(k => k.Typ == typ && k.IdParent == idParent)
                .AsNoTracking()
                .ToList();
        }

        public bool HasNewsItem(int id)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsItems.Any(n => n.Id == id);
        }

        /// <summary>
        /// Like GetKategorie, this throws for an unknown id; HasNewsItem can be called first to
        /// check.
        /// </summary>
        public NewsItem GetNewsItem(int id)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsItems
                .Include(n => n.Bild)
                .Include(n => n.Anlagen)
                .Where(n => n.Id == id)
                .AsNoTracking()
                .Single();
        }

        public int GetUnreadCount(string typ)
        {
            using var db = dbFactory.CreateDbContext();
            // The unread and type filters run in SQL; AsEnumerable then switches to memory because
            // IsArchived and IsGueltig cannot be translated, so validity is checked against the
            // current local time item by item.
            List<NewsItem> items = db.NewsItems
                .Where(n => !n.Gelesen && n.Kategorien.Any(k => k.Typ == typ))
                .AsNoTracking()
                .AsEnumerable()
                .Where(n => !IsArchived(n) && IsGueltig(n))
                .ToList();
            return items.Count;
        }

        public bool KategorieOrNestesHasUnreadItems(int idKategorie)
        {
            using var db = dbFactory.CreateDbContext();
            return KategorieOrNestesHasUnreadItems(db, idKategorie);
        }

        /// <summary>
        /// Depth-first search: it checks the category's own valid, non-archived items, then
        /// recurses into each child id and stops at the first unread item, so a tree of N
        /// categories with nothing unread costs about 2N queries.
        /// </summary>
        private bool KategorieOrNestesHasUnreadItems(RichDbContextBase db, int idKategorie)
        {
            if(db.NewsKategorien
                .Include(k => k.News)
                .Single(k => k.Id == idKategorie)
                .News
                .Where(n => IsGueltig(n) && !IsArchived(n))
                .Any(n => !n.Gelesen))
            {
                return true;
            }

            foreach(var idChildKategorie in db.NewsKategorien.Where(k => k.IdParent == idKategorie).Select(k => k.Id))
            {
                if(KategorieOrNestesHasUnreadItems(db, idChildKategorie))
                {
                    return true;
                }
            }

            return false;
        }

        public async Task SetGelesen(int id, bool gelesen)
        {
            using var db = dbFactory.CreateDbContext();
            NewsItem? item = await db.NewsItems
                .SingleAsync(n => n.Id == id);
            if(item is not null)
            {
                item.Gelesen = gelesen;
                // The local change is saved before the server call, so a failed push leaves the
                // local flag changed and only logs the error.
                await db.SaveChangesAsync();
                if(hasIncrementalNews)
                {
                    try
                    {
                        await rimHttpClient.SetNews([new NewsItemUpdate()
                            {
                                Id = id,
                                Gelesen = gelesen
                            }
                        ]);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Fehler beim Zurückmelden des Gelesenstatus ans RIM");
                    }
                }
            }
        }

        public string GetKategorieBezeichnung(int idKategorie)
        {
            using var db = dbFactory.CreateDbContext();
            return db.NewsKategorien.Single(k => k.Id == idKategorie).Bezeichnung;
        }

        public bool KategorieOrNestedHasNewsItems(int idKategorie, bool archive)
        {
            using var db = dbFactory.CreateDbContext();
            return KategorieOrNestedHasNewsItems(db, idKategorie, archive);
        }

        /// <summary>
        /// The archive argument picks which items count: true looks only at archived items and
        /// false only at non-archived ones; items outside their validity period never count.
        /// </summary>
        private bool KategorieOrNestedHasNewsItems(RichDbContextBase db, int idKategorie, bool archive)
        {
            if (db.NewsKategorien
                .Include(k => k.News)
                .Single(k => k.Id == idKategorie)
                .News
                .Where(n => IsGueltig(n) && (archive ? IsArchived(n) : !IsArchived(n)))
                .Any())
            {
                return true;
            }
            // AsEnumerable loads the child rows so the recursive call runs in memory, and each
            // child issues further queries on the same context.
            if(db.NewsKategorien.Where(k=>k.IdParent == idKategorie)
                .AsEnumerable()
                .Any(k=> KategorieOrNestedHasNewsItems(db, k.Id, archive)))
            {
                return true;
            }
            return false;
        }

        public bool IsGueltig(NewsItem item)
        {
            // Both bounds are inclusive: an item valid from 08:00 to 18:00 today passes at exactly
            // 18:00 and fails at 18:01.
            return item.GueltigVon <= DateTime.Now && item.GueltigBis >= DateTime.Now;
        }

        public bool IsArchived(NewsItem item)
        {
            if(hasMulitCategoryNews)
            {
                // With multi-category support, an item also counts as archived once its
                // ArchivierenAb time is reached, even while IdStatus is not 9.
                return item.IdStatus == 9 || item.ArchivierenAb <= DateTime.Now;
            }
            else
            {
                return item.IdStatus == 9;
            }
        }
    }
}
