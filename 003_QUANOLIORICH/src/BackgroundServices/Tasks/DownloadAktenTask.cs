using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using RimHttpClient.Models.Frakte;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Syncs the user's files (Akten) changed since "LastUpdateAkten" and files them under their
    /// meeting (origin type 100), agenda item (200) or proceeding (505).
    /// </summary>
    public class DownloadAktenTask : TaskBase
    {
        private readonly IUserSettingsProvider userSettings;
        private readonly IDocumentsProvider documentsProvider;

        public DownloadAktenTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
        }

        public static RichTask CreateRichTask()
        {
            return new RichTask()
            {
                Type = TaskType.DownloadAktenTask
            };
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            try
            {
                // The whole sync is skipped unless the "akte" setting is enabled.
                if (!userSettings.ReadBool("akte"))
                {
                    MarkTaskAsDone();
                    return;
                }

                // Going back one day re-fetches an overlap so records changed near the previous
                // run's timestamp are not missed; records seen twice are updated in place.
                DateTime lastUpdate = userSettings.ReadDateTime("LastUpdateAkten", DEFAULT_START_DATE).AddDays(-1);
                // Taken before the request so that changes made on the server while this run is
                // working fall after the stored watermark and are picked up next time.
                DateTime currentDate = DateTime.Now;

                List<GetAktenModel> akten = await rimHttpClient.GetAkten(lastUpdate);
                cancellationToken.ThrowIfCancellationRequested();
                // An empty response leaves the watermark unchanged and queues no document check.
                if (akten.Count < 1)
                {
                    MarkTaskAsDone();
                    return;
                }

                using (RichDbContextBase db = dbFactory.CreateDbContext())
                {
                    // A file is filed only if its meeting, agenda item or proceeding already
                    // exists locally; otherwise it is skipped, including its deletion. Agenda
                    // items are looked up by Idsitzung, proceedings by Idtop.
                    foreach (IGrouping<int, GetAktenModel> entry in akten.Where(a => a.Typherkunft == 100).GroupBy(a => a.Idherkunft))
                    {
                        Termin? termin = await db.Termine.Include(t => t.Akten).SingleOrDefaultAsync(t => t.Id == entry.Key, CancellationToken.None);
                        if (termin != null)
                        {
                            await FileAkten(db, entry, termin.Akten);
                        }
                    }
                    foreach (IGrouping<int, GetAktenModel> entry in akten.Where(a => a.Typherkunft == 200).GroupBy(a => a.Idherkunft))
                    {
                        Top? top = await db.Tops.Include(t => t.Akten).SingleOrDefaultAsync(t => t.Idsitzung == entry.Key, CancellationToken.None);
                        if (top != null)
                        {
                            await FileAkten(db, entry, top.Akten);
                        }
                    }
                    foreach (IGrouping<int, GetAktenModel> entry in akten.Where(a => a.Typherkunft == 505).GroupBy(a => a.Idherkunft))
                    {
                        Vorgang? vorgang = await db.Vorgaenge.Include(v => v.Akten).SingleOrDefaultAsync(v => v.Idtop == entry.Key, CancellationToken.None);
                        if (vorgang != null)
                        {
                            await FileAkten(db, entry, vorgang.Akten);
                        }
                    }

                    // Single save for all creations and updates from this run; deletions already
                    // saved by DeleteAkte remain if it fails.
                    await db.SaveChangesAsync(CancellationToken.None);
                }
                richTaskProvider.AddTask(CheckMediasTask.CreateRichTask());
                // The watermark is written only after the save; any earlier failure leaves it
                // unchanged so the same window is fetched again.
                userSettings.Write("LastUpdateAkten", currentDate);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim Abgleich der Akten");
                MarkTaskAsFailed();
            }

            MarkTaskAsDone();
        }

        /// <summary>
        /// Updates or adds each file of one owner and replaces its sharing list; a body id that
        /// does not exist locally is dropped.
        /// </summary>
        private async Task FileAkten(RichDbContextBase db, IEnumerable<GetAktenModel> entry, List<Media> ownerAkten)
        {
            foreach (GetAktenModel akte in entry)
            {
                if (akte.Geloeschtam != null)
                {
                    DeleteAkte(akte);
                    continue;
                }
                Media? media = await db.Medias.Include(m => m.Koerperschaften).SingleOrDefaultAsync(m => m.Id == akte.Id && m.Typ == "RIM", CancellationToken.None);
                if (media != null)
                {
                    media.Update(akte);
                    media.Koerperschaften.Clear();
                }
                else
                {
                    media = Media.CreateMediaFromModel(akte);
                    ownerAkten.Add(media);
                }
                if (akte.Sharedto != null)
                {
                    media.Koerperschaften.AddRange(db.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)));
                }
            }
        }

        /// <summary>
        /// Removes a file's sharing links and its database row in its own context, then its local
        /// file. The file is deleted even when no row was found.
        /// </summary>
        private void DeleteAkte(GetAktenModel akte)
        {
            using (RichDbContextBase db = dbFactory.CreateDbContext())
            {
                Media? media = db.Medias.Include(m => m.Koerperschaften).SingleOrDefault(m => m.Id == akte.Id && m.Typ == "RIM");
                if (media != null)
                {
                    media.Koerperschaften.Clear();
                    db.Medias.Remove(media);
                    db.SaveChanges();
                }
            }

            try
            {
                documentsProvider.DeleteDocument("RIM", akte.Id);
            }
            catch
            {
                logger.Warning("Datei (Akte) konnte nicht gelöscht werden. Typ: 'RIM', ID: " + akte.Id);
            }
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadAktenTask;
        }
    }
}
