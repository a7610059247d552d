/*
 * Pulls server data into the local database and user settings, and queues background download
 * tasks. UpdateData is the entry point. It always refreshes the new-items list. Only when the
 * server's last-changed stamp differs from the stored one does it reload legacy news (for older
 * servers), committees, factions, bodies and appointments, then prune records nothing references.
 * Each private update method opens its own short-lived context from the factory, deletes local
 * rows missing from the server list, upserts the rest and saves; most log and swallow failures,
 * while UpdateTermine catches only RimException. The Synchronize methods copy server and user
 * flags into settings, and UpdateData reads the "akte" and "Chat" flags they write when deciding
 * which tasks to queue.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using RimHttpClient.Models.News;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors;

/// <summary>
/// Stateless between calls apart from the injected services; every database touch uses a fresh
/// context, so no tracked entities leak from one update step into the next.
/// </summary>
public class UpdateInteractor : IUpdateInteractor
{
    private readonly IRimHttpClient rimHttpClient;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly ILogger logger;
    /// <summary>
    /// Queue that receives background tasks: media checks, annotation sync, news, files, groups,
    /// system groups, and per-appointment agenda or list downloads.
    /// </summary>
    private readonly ZendeNoTaskProvider richTaskProvider;
    /// <summary>
    /// Key-value settings store used for sync stamps, feature flags and credentials; separate from
    /// the typed settingsProvider below.
    /// </summary>
    private readonly IUserSettingsProvider userSettings;
    private readonly ICredentialsServiceRich credentialsService;
    private readonly IDocumentsProvider documentsProvider;
    /// <summary>
    /// Typed settings addressed by RichSettingKey; supplies the appointment history start date and
    /// the papers options.
    /// </summary>
    private readonly ZendeNoSettingsProvider settingsProvider;
    private readonly IMessenger messenger;

    /// <summary>
    /// Resolves every dependency eagerly; GetRequiredService throws when one is not registered, so
    /// a missing registration fails at construction rather than midway through an update.
    /// </summary>
    public UpdateInteractor(IServiceProvider services)
    {
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        logger = services.GetRequiredService<ILogger>();
        richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        documentsProvider = services.GetRequiredService<IDocumentsProvider>();
        settingsProvider = services.GetRequiredService<ZendeNoSettingsProvider>();
        messenger = services.GetRequiredService<IMessenger>();
    }

    public async Task UpdateData(GetServerInformationModel serverInformation)
    {
        DateTime lastChangedRemote = serverInformation.LastChanged;
        // Compared for plain inequality below, so any difference, earlier or later, triggers the
        // full reload.
        DateTime lastChangedLocal = userSettings.ReadDateTime("InternetLastChanged");

        S24Version remoteVersion = new(serverInformation.RimVersion);
        // Servers below the incremental-news version get the legacy full download inside the
        // reload block; newer ones get DownloadNewsTaskIncremental queued further down. A single
        // call never runs both news paths.
        bool hasOldNews = remoteVersion < MinimalRimVersions.NEWS_INCREMENTAL_RIMVERSION_2023;

        // Runs on every call, even when the last-changed stamps match.
        await UpdateNewInformationItems();

        if (lastChangedLocal != lastChangedRemote)
        {
            if (hasOldNews)
            {
                await UpdateOldNews();
            }
            await UpdateGremien();
            await UpdateFraktionen();
            await UpdateKoerperschaften();
            await UpdateTermine();
            // Runs after all upserts so media referenced by freshly loaded appointments, news and
            // committees count as in use and are kept.
            await CleanDatabase();
        }

        // These two tasks are queued on every call, whether or not anything changed on the server.
        richTaskProvider.AddTask(CheckMediasTask.CreateRichTask());
        richTaskProvider.AddTask(SynchronizeAnnotationsTask.CreateRichTask());

        if (!hasOldNews)
        {
            richTaskProvider.AddTask(DownloadNewsTaskIncremental.CreateRichTask());
        }
        // Reads the flag as SynchronizeUserInformation last stored it, so group and file downloads
        // follow the user's current rights.
        if (userSettings.ReadBool("akte"))
        {
            richTaskProvider.AddTask(DownloadGruppenTask.CreateRichTask());
            richTaskProvider.AddTask(DownloadAktenTask.CreateRichTask());
        }
        if (userSettings.ReadBool("Chat"))
        {
            richTaskProvider.AddTask(DownloadSystemgroupsTask.CreateRichTask());
        }

        // Reached even if a swallowed error hit one of the update steps, so that step is not
        // retried until the server stamp changes again. A non-RimException thrown from
        // UpdateTermine skips these writes, and the next call repeats the full reload.
        userSettings.Write("InternetLastChanged", serverInformation.LastChanged);
        userSettings.Write("LastUpdated", serverInformation.LastUpdate);
        userSettings.Write("LastUpdateRun", DateTime.Now);
    }

    /// <summary>
    /// Full resync of news for older servers: deletes categories the server dropped, then rebuilds
    /// each remaining category's item list from the server data.
    /// </summary>
    private async Task UpdateOldNews()
    {
        try
        {
            List<GetNewsModelLegacy> kategorien = await rimHttpClient.GetNews();

            using RichDbContextBase db = dbFactory.CreateDbContext();

            // Deletes each dropped category along with its items, their images and attachments,
            // saving after every category.
            foreach (NewsKategorie kategorieLocal in db.NewsKategorien.Include(k => k.News)
                                                            .ThenInclude(n => n.Bild)
                                                            .Include(k => k.News)
                                                            .ThenInclude(n => n.Anlagen)
                                                            .Where(k => !kategorien.Select(km => km.Id).Contains(k.Id)))
            {
                foreach (NewsItem newsItemLocal in kategorieLocal.News)
                {
                    db.Medias.RemoveRange(newsItemLocal.Anlagen);
                    if (newsItemLocal.Bild != null)
                    {
                        db.Medias.Remove(newsItemLocal.Bild);
                    }
                    db.Remove(newsItemLocal);
                }
                db.NewsKategorien.Remove(kategorieLocal);
                await db.SaveChangesAsync();
            }

            foreach (GetNewsModelLegacy kategorieModel in kategorien)
            {
                // Loads the category with its items, images and attachments so Clear below acts on
                // the tracked collections.
                NewsKategorie kategorie = await db.NewsKategorien.Include(k => k.News)
                                                          .ThenInclude(n => n.Bild)
                                                          .Include(k => k.News)
                                                          .ThenInclude(n => n.Anlagen)
                                                          .SingleOrDefaultAsync(k => k.Id == kategorieModel.Id);
                if (kategorie != null)
                {
                    kategorie.Update(kategorieModel);
                    // The item list is emptied and refilled in the loop below, so membership ends
                    // up matching the server's list for this category.
                    kategorie.News.Clear();
                }
                else
                {
                    kategorie = NewsKategorie.CreateFromModel(kategorieModel);
                    db.NewsKategorien.Add(kategorie);
                }

                // Saved before the items are processed so a newly created category exists before
                // items link to it.
                await db.SaveChangesAsync();

                foreach (NewsItemModelLegacy newsItemModel in kategorieModel.Elemente)
                {
                    // Categories are loaded with the item so the membership check below does not
                    // add a duplicate link.
                    NewsItem newsItem = await db.NewsItems.Include(n => n.Bild)
                                                    .Include(n => n.Anlagen)
                                                    .Include(n => n.Kategorien)
                                                    .SingleOrDefaultAsync(n => n.Id == newsItemModel.Id);

                    if (newsItem != null)
                    {
                        newsItem.Update(newsItemModel);
                        if (!newsItem.Kategorien.Any(k => k.Id == kategorie.Id))
                        {
                            newsItem.Kategorien.Add(kategorie);
                        }
                    }
                    else
                    {
                        newsItem = NewsItem.CreateFromModel(newsItemModel);
                        newsItem.Kategorien.Add(kategorie);
                    }

                    if (newsItemModel.Bild != null)
                    {
                        // Reuses an existing media row matched by both Id and Typ, and creates one
                        // only when none exists, so two items sharing an image share the row.
                        newsItem.Bild = await db.Medias.SingleOrDefaultAsync(m => m.Id == newsItemModel.Bild.Id && m.Typ == newsItemModel.Bild.Typ) ?? Media.CreateMediaFromModel(newsItemModel.Bild, 0);
                    }

                    // Only local attachments with Typ "A" and Doktyp "X" whose Id is absent from
                    // the server list are deleted. When the server sends no attachment list at
                    // all, none are deleted.
                    IEnumerable<Media> obsoleteMedias = newsItem.Anlagen.Where(anlageLocal => anlageLocal.Typ == "A" && anlageLocal.Doktyp == "X" && newsItemModel.Anlagen != null && !newsItemModel.Anlagen.Select(anlageRemote => anlageRemote.Id.Value).Contains(anlageLocal.Id));
                    foreach (Media media in obsoleteMedias)
                    {
                        db.Remove(media);
                    }

                    if (newsItemModel.Anlagen != null)
                    {
                        // Each server attachment is looked up synchronously by Id and Typ and
                        // reused if found; otherwise a new media row is created.
                        newsItem.Anlagen.AddRange(newsItemModel.Anlagen.Select((a) => db.Medias.SingleOrDefault(m => m.Id == a.Id && m.Typ == a.Typ) ?? Media.CreateMediaFromModel(a, 0)));
                    }

                    kategorie.News.Add(newsItem);
                }
                // One save per category commits all its items and attachments together.
                await db.SaveChangesAsync();
            }
        }
        catch (Exception e)
        {
            // Categories saved before the failure stay changed; the rest keep their old state.
            logger.Error(e, "Fehler beim Aktualisieren der News");
        }
    }

    private async Task UpdateGremien()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            List<GetGremienModel> gremien = await rimHttpClient.GetGremien();

            // Committees absent from the server list are deleted; the removal is committed with
            // the upserts in the single save below.
            db.Gremien.RemoveRange(db.Gremien.Where(g => !gremien.Select(ge => ge.Id).Contains(g.Id)));

            // Running position in server order, added to each committee's Sortierung group.
            int sort = 0;

            foreach (GetGremienModel model in gremien)
            {
                Gremium gremium = await db.Gremien.SingleOrDefaultAsync(g => g.Id == model.Id);
                if (gremium != null)
                {
                    // Sort key = Sortierung * 100 + position. Example: Sortierung 2 for the third
                    // item (sort 2) gives 202. Within a group, server order is preserved as long
                    // as positions stay under 100; a larger position reaches the next group's
                    // range.
                    gremium.Update(model, model.Sortierung * 100 + sort++);
                }
                else
                {
                    gremium = Gremium.CreateFromModel(model, model.Sortierung * 100 + sort++);
                    db.Gremien.Add(gremium);
                }
            }
            // One save commits the deletions, updates and inserts together; if it fails, none of
            // them are applied.
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Aktualisieren der Gremien");
        }
    }

    private async Task UpdateFraktionen()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            List<GetFraktionenModel> fraktionen = await rimHttpClient.GetFraktionen();

            // Same scheme as committees: remove the factions the server no longer lists, then
            // upsert the rest with the Sortierung * 100 + position key.
            db.Fraktionen.RemoveRange(db.Fraktionen.Where(g => !fraktionen.Select(fa => fa.Id).Contains(g.Id)));

            int sort = 0;

            foreach (GetFraktionenModel model in fraktionen)
            {
                Fraktion fraktion = await db.Fraktionen.SingleOrDefaultAsync(g => g.Id == model.Id);
                if (fraktion != null)
                {
                    fraktion.Update(model, model.Sortierung * 100 + sort++);
                }
                else
                {
                    fraktion = Fraktion.CreateFromModel(model, model.Sortierung * 100 + sort++);
                    db.Fraktionen.Add(fraktion);
                }
            }
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Aktualisieren der Gremien");
        }
    }

    private async Task UpdateKoerperschaften()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            List<GetKoerperschaftenModel> koerperschaften = await rimHttpClient.GetKoerperschaften("lastName");

            // ToList fixes the obsolete set before any removal starts.
            IEnumerable<Koerperschaft> obsoleteKoerperschaften = db.Koerperschaften.Where(k => !koerperschaften.Select(ko => ko.Id).Contains(k.Id)).ToList();
            foreach (Koerperschaft obsolete in obsoleteKoerperschaften)
            {
                db.Koerperschaften.Remove(obsolete);
            }

            // Bodies carry no sort key here, unlike committees and factions.
            foreach (GetKoerperschaftenModel model in koerperschaften)
            {
                Koerperschaft koerperschaft = await db.Koerperschaften.SingleOrDefaultAsync(k => k.Id == model.Id);
                if (koerperschaft != null)
                {
                    koerperschaft.Update(model);
                }
                else
                {
                    koerperschaft = Koerperschaft.CreateFromModel(model);
                    db.Koerperschaften.Add(koerperschaft);
                }
            }

            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Aktualisieren der Körperschaften");
        }
    }

    private async Task UpdateNewInformationItems()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            List<GetNewItemsModel> newItems = await rimHttpClient.GetNewItems();

            // Full replace: old rows are removed and server rows added in the same save. An empty
            // server list leaves the table empty; a failed fetch leaves the old rows untouched.
            db.NewInformationItems.RemoveRange(db.NewInformationItems);
            db.NewInformationItems.AddRange(newItems.Select((n) => NewInformationItem.CreateFromModel(n)));
            await db.SaveChangesAsync();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Aktualisieren der NewItems");
        }
    }

    private async Task UpdateTermine()
    {
        // Read before the try. The DateTime.Parse below raises FormatException, which the
        // RimException handler does not catch, so an unparsable value propagates to UpdateData.
        string historyFromDate = settingsProvider.GetValue(RichSettingKey.DataUpdateHistoryFromDate);

        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            List<GetTermineModel> rimTermine = await rimHttpClient.GetTermine(DateTime.Parse(historyFromDate));

            // Appointments no longer on the server are removed; the removal is committed with the
            // upserts in the save at the end.
            db.Termine.RemoveRange(db.Termine.Where(t => !rimTermine.Select(t => t.Id).Contains(t.Id)));

            // Processed newest start first, so follow-up tasks are queued in that order.
            foreach (GetTermineModel terminModel in rimTermine.OrderByDescending(t => t.Beginn))
            {
                bool addTask = true;

                Termin termin = await db.Termine.SingleOrDefaultAsync(t => t.Id == terminModel.Id);
                if (termin != null)
                {
                    // An existing appointment is updated only when the server's Aktualisiert is
                    // strictly later. An equal or earlier stamp leaves it as is and queues no
                    // task.
                    if (termin.Aktualisiert < terminModel.Aktualisiert)
                    {
                        termin.Update(terminModel);
                    }
                    else
                    {
                        addTask = false;
                    }
                }
                else
                {
                    termin = Termin.CreateTerminFromModel(terminModel);
                    db.Termine.Add(termin);
                }

                if (addTask)
                {
                    // Appointments with a positive Idfraktion get a list download task; all
                    // others, including new ones with no faction, get an agenda download task.
                    if (termin.Idfraktion > 0)
                    {
                        richTaskProvider.AddTask(DownloadToListTask.CreateRichTask(termin.Id));
                    }
                    else
                    {
                        richTaskProvider.AddTask(GetTopsTask.CreateRichTask(termin.Id));
                    }
                }
            }
            await db.SaveChangesAsync();
            // Sent once after the save to cover the whole batch; a failed save skips it.
            messenger.Send(new TerminUpdatedMessage(-1));
        }
        catch (RimException e)
        {
            logger.Error(e, "Fehler beim laden der Termine");
        }
    }


    /// <summary>
    /// Mark-and-sweep over media. It first collects every MediaId referenced from appointments,
    /// agenda items, proceedings, news, approval notes and consultations, including attachments of
    /// linked papers. It then deletes media outside that set together with their full-text index
    /// entries, orphaned agenda items and unreferenced consultations, and finally removes
    /// unreferenced files on disk.
    /// </summary>
    private async Task CleanDatabase()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        try
        {
            {
                List<int> existingMediaIds = [];
                foreach (List<Media> anlagen in db.Termine.Include(t => t.Anlagen).Select(t => t.Anlagen))
                {
                    existingMediaIds.AddRange(anlagen.Select((m) => m.MediaId));
                }
                foreach (List<Media> einladungen in db.Termine.Include(t => t.Einladungen).Select(t => t.Einladungen))
                {
                    existingMediaIds.AddRange(einladungen.Select((m) => m.MediaId));
                }
                foreach (List<Media> niederschriften in db.Termine.Include(t => t.Niederschriften).Select(t => t.Niederschriften))
                {
                    existingMediaIds.AddRange(niederschriften.Select((m) => m.MediaId));
                }
                foreach (List<Genehmigungsvermerk> gv in db.Termine.Include(t => t.Genehmigungsvermerke).Select(t => t.Genehmigungsvermerke))
                {
                    // Decision ids on approval notes count as media ids; notes without a decision
                    // add nothing.
                    existingMediaIds.AddRange(gv.Where(g => g.Idbeschluss.HasValue).Select(g => g.Idbeschluss.Value));
                }
                foreach (List<Media> vorlagen in db.Termine.Include(t => t.Vorlagen).ThenInclude(m => m.Anlagen).Select(t => t.Vorlagen))
                {
                    existingMediaIds.AddRange(vorlagen.Select((m) => m.MediaId));
                    foreach (Media media in vorlagen)
                    {
                        existingMediaIds.AddRange(media.Anlagen.Select((m) => m.MediaId));
                    }
                }
                foreach (List<Media> akten in db.Termine.Include(t => t.Akten).Select(t => t.Akten))
                {
                    existingMediaIds.AddRange(akten.Select((m) => m.MediaId));
                }
                foreach (List<Media> akten in db.Tops.Include(t => t.Akten).Select(t => t.Akten))
                {
                    existingMediaIds.AddRange(akten.Select((m) => m.MediaId));
                }
                foreach (List<Media> akten in db.Vorgaenge.Include(v => v.Akten).Select(v => v.Akten))
                {
                    existingMediaIds.AddRange(akten.Select((m) => m.MediaId));
                }
                // AsEnumerable moves the Union to memory, joining the supplementary and
                // corresponding paper lists before their ids and attachment ids are collected.
                foreach (List<Media> ergVorlagen in db.Vorgaenge.Include(v => v.ErgaenzendeVorlagen).ThenInclude(m => m.Anlagen).AsEnumerable().Select(v => v.ErgaenzendeVorlagen).Union(db.Vorgaenge.Include(v => v.KorrespondierendeVorlagen).ThenInclude(m => m.Anlagen).Select(v => v.KorrespondierendeVorlagen)))
                {
                    existingMediaIds.AddRange(ergVorlagen.Select((m) => m.MediaId));
                    foreach (Media media in ergVorlagen)
                    {
                        existingMediaIds.AddRange(media.Anlagen.Select((m) => m.MediaId));
                    }
                }
                foreach (List<Media> anlagen in db.NewsItems.Include(n => n.Anlagen).Select(n => n.Anlagen))
                {
                    existingMediaIds.AddRange(anlagen.Select((m) => m.MediaId));
                }

                // Nullable foreign keys are filtered for null before the int cast, so only real
                // ids enter the set; Union also drops duplicates within this batch.
                existingMediaIds.AddRange(db.NewsItems.Where(n => n.Bild != null).Select(n => n.Bild.MediaId)
                                                .Union(db.Vorgaenge.Where(v => v.Idvorlage != null).Select(v => (int)v.Idvorlage))
                                                .Union(db.Vorgaenge.Where(v => v.Idbeschluss != null).Select(v => (int)v.Idbeschluss))
                                                .Union(db.Vorgaenge.Where(v => v.Idniederschrift != null).Select(v => (int)v.Idniederschrift))
                                                .Union(db.Genehmigungsvermerke.Where(g => g.Idbeschluss != null).Select(g => (int)g.Idbeschluss))
                                                .Union(db.Tops.Include(t => t.Anlage).Where(t => t.Anlage != null).Select(t => t.Anlage.MediaId))
                                                .Union(db.Tops.Where(t => t.Idvorlage != null).Select(t => (int)t.Idvorlage))
                                                .Union(db.Tops.Where(t => t.Idbeschluss != null).Select(t => (int)t.Idbeschluss))
                                                .Union(db.Beratungen.Where(b => b.Idbeschluss != null).Select(b => (int)b.Idbeschluss)));

                foreach (List<Media> media in db.Tops.Include(t => t.Vorlage).ThenInclude(m => m.Anlagen).Where(t => t.Vorlage != null).Select(t => t.Vorlage.Anlagen))
                {
                    existingMediaIds.AddRange(media.Select((mm) => mm.MediaId));
                }
                foreach (List<Media> media in db.Tops.Include(t => t.Beschluss).ThenInclude(m => m.Anlagen).Where(t => t.Beschluss != null).Select(t => t.Beschluss.Anlagen))
                {
                    existingMediaIds.AddRange(media.Select((mm) => mm.MediaId));
                }
                foreach (List<Media> media in db.Vorgaenge.Include(v => v.Vorlage).ThenInclude(m => m.Anlagen).Where(t => t.Vorlage != null).Select(t => t.Vorlage.Anlagen))
                {
                    existingMediaIds.AddRange(media.Select((mm) => mm.MediaId));
                }
                foreach (List<Media> media in db.Vorgaenge.Include(v => v.Beschluss).ThenInclude(m => m.Anlagen).Where(t => t.Beschluss != null).Select(t => t.Beschluss.Anlagen))
                {
                    existingMediaIds.AddRange(media.Select((mm) => mm.MediaId));
                }

                // Deduplicated because the list is sent into the Contains filter of the next
                // query, and every repeated id makes that filter larger.
                existingMediaIds = [.. existingMediaIds.Distinct()];
                // Attachments are included so the Clear below works on the loaded collection
                // before the media row is removed.
                IEnumerable<Media> obsoleteMedias = db.Medias.Include(m => m.Anlagen).Where(m => !existingMediaIds.Contains(m.MediaId));
                foreach (Media media in obsoleteMedias)
                {
                    media.Anlagen.Clear();
                    db.Medias.Remove(media);
                    // The index entry must match both Id and MediaId; media without an index entry
                    // are removed all the same.
                    Volltextindex index = await db.Volltextindizes.SingleOrDefaultAsync(v => v.Id == media.Id && v.MediaId == media.MediaId);
                    if (index != null)
                    {
                        db.Volltextindizes.Remove(index);
                    }
                }
            }

            {
                // Removes agenda items whose Idtermin matches no remaining appointment, including
                // appointments deleted in UpdateTermine.
                db.Tops.RemoveRange(db.Tops.Where(to => !db.Termine.Select(t => t.Id).Contains((int)to.Idtermin)));
            }

            List<string> referencedBeratungenGUIDs = [];
            {
                // Collects the GUID of every consultation listed in any proceeding's consultation
                // sequence; consultations outside that list are removed below.
                foreach (List<Beratung> beratungsfolge in db.Vorgaenge.Select(v => v.Beratungsfolge))
                {
                    referencedBeratungenGUIDs.AddRange(beratungsfolge.Select((b) => b.Guid));
                }
                db.Beratungen.RemoveRange(db.Beratungen.Where(b => !referencedBeratungenGUIDs.Contains(b.Guid)));
            }

            // Every removal in this method is committed by this one save; files are deleted only
            // afterwards, so a failed save leaves all files in place.
            await db.SaveChangesAsync();
            // Removes files of each type (D, A, RIM) that no remaining record references, each in
            // its own folder.
            documentsProvider.DeleteUnrefFilesOfType("D", "docs");
            documentsProvider.DeleteUnrefFilesOfType("A", "atts");
            documentsProvider.DeleteUnrefFilesOfType("RIM", "files");
        }
        catch (Exception e)
        {
            // Logged only at debug level; UpdateData continues and still writes the new
            // timestamps.
            logger.Debug(e, "CleanDatabase");
        }
    }

    /// <summary>
    /// Stores credentials, version and license data from the server, then mirrors the server
    /// property list into the RimProperties table.
    /// </summary>
    public void SynchronizeRICHSettings(GetServerInformationModel serverInformation, Dictionary<string, string>? properties)
    {
        // The locked user is set only once, from the first login seen, in lower case; later logins
        // never overwrite it.
        if (userSettings.ReadString("LockedUser") == string.Empty)
        {
            userSettings.Write("LockedUser", credentialsService.Login.ToLower());
        }
        // Writes the password only when the stored one is empty or differs.
        if (userSettings.ReadString("Password") == string.Empty || userSettings.ReadString("Password") != credentialsService.Password)
        {
            userSettings.Write("Password", credentialsService.Password);
        }
        if (userSettings.ReadBool("user.firstlogin", true))
        {
            userSettings.Write("user.firstlogin", false);
        }

        // These three keys are removed on every sync.
        userSettings.Delete("availability.rich.export");
        userSettings.Delete("availability.rich.print");
        userSettings.Delete("akten.upload.filesize");

        // Triggers only on the crossing from a stored version below the multi-category news
        // version to a server at or above it. The stored version defaults to "1.0.0", so a first
        // sync against a new server also matches. The news stamp is reset to the default start
        // date so the next news task reloads everything.
        if (new S24Version(userSettings.ReadString("rimversion", "1.0.0")) < MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025 && new S24Version(serverInformation.RimVersion) >= MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025)
        {
            userSettings.Write("LastUpdateNews", TaskBase.DEFAULT_START_DATE);
        }

        // Written after the comparison above, which depends on the previous stored value.
        userSettings.Write("rimversion", serverInformation.RimVersion);
        // Mandant is written even when the license name is null; lizenzname is written only when
        // it has a value.
        userSettings.Write("Mandant", serverInformation.Lizenzname);
        if (serverInformation.Lizenzname != null)
        {
            userSettings.Write("lizenzname", serverInformation.Lizenzname);
        }

        // An explicit server flag wins. Otherwise the setting is true only when the properties
        // contain "showvideoconferencelink" with the value "true".
        userSettings.Write("showvideoconferencelink", serverInformation.ShowVideoconferenceLink ?? (serverInformation.Properties?.SingleOrDefault(k => k.Key == "showvideoconferencelink").Value == "true"));
        // Without properties from the server the stored ones stay as they are.
        if (properties == null)
        {
            return;
        }
        // Keys sent by the server; stored properties with any other key are deleted below.
        string[] rimPropertyNames = properties.Select(p => p.Key).ToArray();
        using RichDbContextBase db = dbFactory.CreateDbContext();
        db.RimProperties.RemoveRange(db.RimProperties.Where(p => !rimPropertyNames.Contains(p.Key)));
        // Read from the database while the removals above are still unsaved, so this list can
        // include deleted keys. Those keys are absent from properties, so they select nothing in
        // either loop.
        string[] existingPropertyNames = db.RimProperties.Select(p => p.Key).ToArray();
        foreach (KeyValuePair<string, string> property in properties.Where(p => existingPropertyNames.Contains(p.Key)))
        {
            // Single throws if the key matches no row or several rows. Each change is saved on its
            // own, and the first save also commits the removals.
            db.RimProperties.Single(p => p.Key == property.Key).Value = property.Value;
            db.SaveChanges();
        }

        // Adds properties that had no stored row; this save also commits the removals when no
        // existing property was updated.
        db.RimProperties.AddRange(properties.Where(p => !existingPropertyNames.Contains(p.Key)).Select(p => new RimProperty(p.Key, p.Value)));
        db.SaveChanges();
    }

    /// <summary>
    /// Copies the user's identity, rights and options into settings, and clears or resets sync
    /// stamps for features whose state changed.
    /// </summary>
    public void SynchronizeUserInformation(GetUserInformationModel userInformation)
    {
        userSettings.Write("userid", userInformation.Id);
        userSettings.Write("userlabel", userInformation.GesamteBezeichnung);
        // A user without a faction gets -1.
        userSettings.Write("idfraktion", userInformation.Idfraktion ?? -1);

        // The key is deleted when the server sends no faction, so the name from an earlier user or
        // state does not stay behind.
        if (userInformation.Fraktion != null)
        {
            userSettings.Write("fraktion", userInformation.Fraktion);
        }
        else
        {
            userSettings.Delete("fraktion");
        }

        bool akte = userInformation.Akte;
        bool fraktionsarbeit = userInformation.Fraktionsarbeit;
        bool fraktionsadmin = userInformation.Fraktionsadmin;
        bool favorites = userInformation.Favorites;
        // A missing chat flag counts as disabled.
        bool chat = userInformation.Chat ?? false;

        userSettings.Write("akte", akte);
        userSettings.Write("fraktionsarbeit", fraktionsarbeit);
        userSettings.Write("fraktionsadmin", fraktionsadmin);
        userSettings.Write("favorites", favorites);

        userSettings.Write("DocumentsPapersBeschluesseAbweichend", userInformation.DocumentsPapersBeschluesseAbweichend);
        userSettings.Write("DocumentsPapersBeschluesseUmfang", userInformation.DocumentsPapersBeschluesseUmfang);
        // When the server sets DocumentsPapersBeschluesseAbweichend to false and the local Umfang
        // setting is 1, that setting is forced back to 0; any other value is left alone.
        if (!userInformation.DocumentsPapersBeschluesseAbweichend && settingsProvider.GetInt(RichSettingKey.DocumentsPapersBeschluesseUmfang) == 1)
        {
            settingsProvider.SetInt(RichSettingKey.DocumentsPapersBeschluesseUmfang, 0);
        }
        settingsProvider.SetBoolean(RichSettingKey.AkteInPapers, userInformation.DocumentsPapersAkten ?? false);

        // Each deletion date is written only when the server sends one; a missing date keeps the
        // stored value.
        if (userInformation.PersDatenGeloeschtAmAnnotations is DateTime persDatenGeloeschtAmAnnotations)
        {
            userSettings.Write("persDatenGeloeschtAmAnnotations", persDatenGeloeschtAmAnnotations);
        }
        if (userInformation.PersDatenGeloeschtAmAkten is DateTime persDatenGeloeschtAmAkten)
        {
            userSettings.Write("persDatenGeloeschtAmAkten", persDatenGeloeschtAmAkten);
        }
        if (userInformation.PersDatenGeloeschtAmGroups is DateTime persDatenGeloeschtAmGroups)
        {
            userSettings.Write("persDatenGeloeschtAmGroups", persDatenGeloeschtAmGroups);
        }

        // Sync stamps of features the user no longer has are removed, so a later re-enable does
        // not continue from a stamp left over from the earlier period.
        if (!akte)
        {
            userSettings.Delete("LastUpdateAkten");
            userSettings.Delete("LastUpdateGruppen");
        }
        if (!fraktionsarbeit)
        {
            userSettings.Delete("LastUpdateToList");
        }
        if (!favorites)
        {
            userSettings.Delete("LastUpdateFavorites");
        }
        // Compares the stored flag with the new one before it is overwritten below. Only the
        // change from off to on resets the chat stamps to the default start date and sets both
        // offline counters to int.MinValue.
        if (!userSettings.ReadBool("Chat") && chat)
        {
            userSettings.Write("LastUpdateSystemgroups", TaskBase.DEFAULT_START_DATE);
            userSettings.Write("LastUpdateChannels", TaskBase.DEFAULT_START_DATE);
            userSettings.Write("LastUpdateMessages", TaskBase.DEFAULT_START_DATE);
            userSettings.Write("chat.offline.messages.counter", int.MinValue);
            userSettings.Write("chat.offline.channels.counter", int.MinValue);
        }
        userSettings.Write("Chat", chat);

        // Removes the stored menu entries before rewriting them from the server list. With a null
        // or empty list, no entries are written afterwards.
        userSettings.Delete("menu.", true);
        if (userInformation.Menuitems != null && userInformation.Menuitems.Count > 0)
        {
            foreach (KeyValueModel menuItem in userInformation.Menuitems)
            {
                userSettings.Write("menu." + menuItem.Key, menuItem.Value);
            }
        }
    }
}
