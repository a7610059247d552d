/*
 * Reads and updates new-information entries that link Medias rows to Termine and reports changes
 * to a remote service. Three private query builders join Medias with Termine or Tops, then join
 * the result to NewInformationItems on the pair Id and Typ. They keep only entries whose Ablage is
 * false and sort the newest Termin.Beginn first. Each public method opens its own DbContext from
 * the factory and materializes its result before that context is disposed. The setters change
 * Ablage or Gelesen, save locally, and then push the same values through
 * IRimHttpClient.SetNewItems.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Models;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Providers
{
    /// <summary>
    /// Returns lists and counts of NewInformationMediaTermin rows grouped by media category, and
    /// records filing and reading state both locally and remotely.
    /// </summary>
    public class NewInformationProvider : INewInformationProvider
    {
        /// <summary>
        /// Creates a short-lived context per call, so no tracked state is carried between method
        /// calls.
        /// </summary>
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        /// <summary>
        /// Receives the GetNewItemsModel lists that mirror each local Ablage or Gelesen change.
        /// </summary>
        private readonly IRimHttpClient rimHttpClient;
        /// <summary>
        /// Publishes NeueInformationenChangedMessage after an item is marked as read.
        /// </summary>
        private readonly IMessenger messenger;

        /// <summary>
        /// GetRequiredService throws if any of the three services is not registered, so
        /// construction fails early rather than on first use.
        /// </summary>
        public NewInformationProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            messenger = services.GetRequiredService<IMessenger>();
        }

        /// <summary>
        /// Media vom Typ Anlage
        /// </summary>
        /// <returns></returns>
        public List<NewInformationMediaTermin> GetNewInformationMediaListA()
        {
            using var db = dbFactory.CreateDbContext();

            // ToList runs the query before the context is disposed at the end of the method.
            // GroupBy runs in memory after AsEnumerable, where each group keeps the source order.
            // First therefore keeps, for each MediaId, the row with the latest Termin.Beginn.
            return GetNewInformationMediaListA(db)
                .AsEnumerable()
                .GroupBy(mnt => mnt.Media.MediaId)
                .Select(g => g.First())
                .ToList();
        }

        public List<NewInformationMediaTermin> GetNewInformationMediaListE()
        {
            using var db = dbFactory.CreateDbContext();

            // The Where is composed onto the IQueryable, so the Typ and Doktyp filter runs in the
            // database before ToList.
            return GetNewInformationMediaList(db)
                .Where(mtn => mtn.Media.Typ == "D" && (mtn.Media.Doktyp == "E" || mtn.Media.Doktyp == "K")).ToList();
        }

        public List<NewInformationMediaTermin> GetNewInformationMediaListN()
        {
            using var db = dbFactory.CreateDbContext();

            return GetNewInformationMediaList(db)
                .Where(mtn => mtn.Media.Typ == "D" && mtn.Media.Doktyp == "N").ToList();
        }

        /// <summary>
        /// Media vom Typ Tagesordnungspunkt
        /// </summary>
        /// <returns></returns>
        public List<NewInformationMediaTermin> GetNewInformationMediaListT()
        {
            using var db = dbFactory.CreateDbContext();

            return GetNewInformationMediaListT(db)
                .AsEnumerable()
                .GroupBy(mnt => mnt.Media.MediaId)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// Each builder is deduplicated as rows by Union and then by MediaId in memory, so a media
        /// item reachable through several Termine counts once. With onlyUnread false the Where
        /// passes every row. With onlyUnread true it passes only rows whose Gelesen is false.
        /// </summary>
        public int GetNewInformationCount(bool onlyUnread)
        {
            using var db = dbFactory.CreateDbContext();

            return GetNewInformationMediaList(db)
                .Union(GetNewInformationMediaListT(db))
                .Union(GetNewInformationMediaListA(db))
                .Where(n => !n.NewInformation.Gelesen || !onlyUnread)
                .AsEnumerable()
                .GroupBy(mnt => mnt.Media.MediaId)
                .Select(g => g.First())
                .Count();
        }

        /// <summary>
        /// Links each media to the Termin whose Id equals its Idherkunft. Unlike the other
        /// builders, it applies no Typ or Doktyp filter, so callers must filter.
        /// </summary>
        private static IQueryable<NewInformationMediaTermin> GetNewInformationMediaList(RichDbContextBase db)
        {
            var mediaInformationen = db.Medias.Join(db.Termine,
                m => m.Idherkunft,
                t => t.Id,
                (m, t) => new
                {
                    Media = m,
                    Termin = t
                });

            // Filed entries (Ablage true) are excluded here and in both other builders.
            var informationen = db.NewInformationItems.Where(n => n.Ablage == false);

            // The composite key means media Id 42 with Typ "D" matches an item with Id 42 and Typ
            // "D", but not one with Id 42 and Typ "A".
            return mediaInformationen.Join(informationen,
                mt => new { mt.Media.Id, mt.Media.Typ },
                n => new { n.Id, n.Typ },
                (mt, n) => new NewInformationMediaTermin
                {
                    Media = mt.Media,
                    Termin = mt.Termin,
                    NewInformation = n
                })
                .OrderByDescending(mt => mt.Termin.Beginn)
                .AsNoTracking();
        }

        /// <summary>
        /// Finds agenda documents (Typ "D", Doktyp "T") by two routes and merges them.
        /// </summary>
        private static IQueryable<NewInformationMediaTermin> GetNewInformationMediaListT(RichDbContextBase db)
        {
            var medien = db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T");
            // Only Tops with an Idtermin are used, so t.Termin can be reached in the projection.
            var tops = db.Tops.Where(t => t.Idtermin != null);

            // The first route matches a media item's Idherkunft to a Top's Idtop and takes that
            // Top's Termin.
            var mediaInformationen = medien
                .Join(tops,
                    m => m.Idherkunft,
                    t => t.Idtop,
                    (m, t) => new
                    {
                        Media = m,
                        Termin = t.Termin
                    });

            var termine = db.Termine.Select(t => new
            {
                Termin = t,
                Vorlagen = t.Vorlagen
            });

            // Flattens each Termin into one row per media item in its Vorlagen collection.
            var terminMedien = termine
                .SelectMany(tvs => tvs.Vorlagen,
                    (tvs, v) => new
                    {
                        tvs.Termin,
                        Media = v
                    });

            // The second route matches by MediaId, so a document listed in a Termin's Vorlagen is
            // found even without a Top link.
            var terminMediaInformationen = medien.Join(terminMedien,
                m => m.MediaId,
                tm => tm.Media.MediaId,
                (m, tm) => new
                {
                    Media = m,
                    tm.Termin
                });

            // Union removes rows that both routes produce for the same media and Termin.
            var termineMediaUnion = mediaInformationen.Union(terminMediaInformationen);

            var informationen = db.NewInformationItems.Where(n => n.Ablage == false);

            return termineMediaUnion.Join(informationen,
                mt => new { mt.Media.Id, mt.Media.Typ },
                n => new { n.Id, n.Typ },
                (mt, n) => new NewInformationMediaTermin
                {
                    Media = mt.Media,
                    Termin = mt.Termin,
                    NewInformation = n
                })
                .OrderByDescending(mt => mt.Termin.Beginn)
                .AsNoTracking();
        }

        /// <summary>
        /// Collects attachment media (Typ "A") through four routes, unions them, and joins the
        /// result to the new-information items.
        /// </summary>
        private static IQueryable<NewInformationMediaTermin> GetNewInformationMediaListA(RichDbContextBase db)
        {
            var vorlagenAnlagen = db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "T");
            var bearbeitungsitemBeschlussAnlagen = db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "B");
            var sitzungstopBeschlussAnlagen = db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "B");

            var topMediaInformationen = vorlagenAnlagen.Join(db.Tops.Where(t => t.Idtermin != null),
                m => m.Idherkunft,
                t => t.Idtop,
                (m, t) => new
                {
                    Media = m,
                    Termin = t.Termin
                });

            // Pairs each Doktyp "T" attachment with Doktyp "D" documents that share its
            // Idherkunft.
            var anlagenMitVorlage = vorlagenAnlagen
                .Join(db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T"),
                    a => a.Idherkunft, m => m.Idherkunft,
                    (a, m) => new
                    {
                        Anlage = a,
                        Vorlage = m,
                    });

            var termine = db.Termine.Select(t => new
            {
                Termin = t,
                Vorlagen = t.Vorlagen
            });

            var terminMedien = termine
                .SelectMany(tvs => tvs.Vorlagen,
                    (tvs, v) => new
                    {
                        tvs.Termin,
                        Media = v
                    });

            // Through its paired document's MediaId in a Termin's Vorlagen, an attachment inherits
            // that Termin.
            var terminMediaInformationen = anlagenMitVorlage
                .Join(terminMedien,
                    am => am.Vorlage.MediaId,
                    tm => tm.Media.MediaId,
                    (am, tm) => new
                    {
                        Media = am.Anlage,
                        tm.Termin
                    });

            var termineMediaUnion = topMediaInformationen.Union(terminMediaInformationen);

            //Anlagen zu Bearbeitungsitems mit Sitzung
            var bearbeitungsitemMediaInformationen = bearbeitungsitemBeschlussAnlagen.Join(db.Tops.Where(t => t.Idtop == null && t.Idtermin != null),
                m => m.Idherkunft,
                t => t.Idsitzung,
                (m, t) => new
                {
                    Media = m,
                    Termin = t.Termin
                });
            //Anlagen zu Sitzungstops
            var sitzungstopMediaInformationen = sitzungstopBeschlussAnlagen.Join(db.Tops.Where(t => t.Idtop != null && t.Idtermin != null),
                m => m.Idherkunft,
                t => t.Idsitzung,
                (m, t) => new
                {
                    Media = m,
                    Termin = t.Termin
                });

            var informationen = db.NewInformationItems.Where(n => n.Ablage == false);

            // The union of all four routes goes through the same Id and Typ join as the other
            // builders.
            return termineMediaUnion.Union(bearbeitungsitemMediaInformationen).Union(sitzungstopMediaInformationen).Join(informationen,
                mt => new { mt.Media.Id, mt.Media.Typ },
                n => new { n.Id, n.Typ },
                (mt, n) => new NewInformationMediaTermin
                {
                    Media = mt.Media,
                    Termin = mt.Termin,
                    NewInformation = n
                })
                .OrderByDescending(mt => mt.Termin.Beginn)
                .AsNoTracking();
        }

        /// <summary>
        /// Setzt die NewInformations ab bzw. wieder einschl. dieser in die Datenbank
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public async Task SetNewInformationAblage(List<int> ids)
        {
            // Ids with no matching NewInformationItemId are skipped. If none match, an empty list
            // is still sent to SetNewItems.
            using var db = dbFactory.CreateDbContext();
            var newItemsModel = new List<GetNewItemsModel>();

            // The entities are tracked, so setting Ablage here is what SaveChangesAsync writes.
            foreach (var n in db.NewInformationItems.Where(n => ids.Contains(n.NewInformationItemId)))
            {
                n.Ablage = true;
                newItemsModel.Add(new GetNewItemsModel()
                {
                    Id = n.Id,
                    Typ = n.Typ,
                    Doktyp = n.Doktyp,
                    Ablage = n.Ablage,
                    Gelesen = n.Gelesen ? "1" : "0"
                });
            }
            // The local save completes before the remote call. If SetNewItems throws, the local
            // change is already stored.
            await db.SaveChangesAsync();

            await rimHttpClient.SetNewItems(newItemsModel);
        }

        public async Task SetNewInformationGelesen(int id)
        {
            using var db = dbFactory.CreateDbContext();
            // SingleAsync throws when no row, or more than one row, has this NewInformationItemId.
            var n = await db.NewInformationItems.SingleAsync(n => n.NewInformationItemId == id);
            n.Gelesen = true;

            var newItemsModel = new List<GetNewItemsModel>()
            {
                new GetNewItemsModel()
                {
                    Id = n.Id,
                    Typ = n.Typ,
                    Doktyp = n.Doktyp,
                    Ablage = n.Ablage,
                    Gelesen = n.Gelesen ? "1" : "0"
                }
            };

            // As in SetNewInformationAblage, the local save happens first and the remote update
            // follows.
            await db.SaveChangesAsync();

            await rimHttpClient.SetNewItems(newItemsModel);

            // Sent only after both saves succeed. An exception in either await skips the
            // notification.
            messenger.Send(new NeueInformationenChangedMessage());
        }

        /// <summary>
        /// Looks up the item by its media key (Id and Typ) instead of NewInformationItemId.
        /// </summary>
        public async Task SetNewInformationGelesen(int id, string typ)
        {
            using var db = dbFactory.CreateDbContext();
            // SingleOrDefaultAsync returns null when nothing matches, and still throws if more
            // than one row matches.
            var n = await db.NewInformationItems.SingleOrDefaultAsync(n => n.Id == id && n.Typ == typ);
            // When no item matches, nothing is saved, sent or announced.
            if (n != null)
            {
                n.Gelesen = true;

                var newItemsModel = new List<GetNewItemsModel>()
                {
                    new GetNewItemsModel()
                    {
                        Id = n.Id,
                        Typ = n.Typ,
                        Doktyp = n.Doktyp,
                        Ablage = n.Ablage,
                        Gelesen = n.Gelesen ? "1" : "0"
                    }
                };

                await db.SaveChangesAsync();

                await rimHttpClient.SetNewItems(newItemsModel);

                messenger.Send(new NeueInformationenChangedMessage());
            }
        }
    }
}
