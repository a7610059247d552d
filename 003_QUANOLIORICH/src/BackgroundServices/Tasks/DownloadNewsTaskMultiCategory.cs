/*
 * Keeps local news categories and news items in step with the server, then queues follow-up
 * download work. Run reads the last sync time from user settings, fetches the server's category
 * list and a paginated set of news changed since then, and applies all of it through one database
 * context. Local categories the server no longer lists are deleted with their news and media,
 * categories are upserted, news marked deleted is removed, and the remaining news is upserted with
 * its categories, image and attachments. Media collected along the way become DownloadDocumentTask
 * entries, a CheckMediasTask is queued at the end, and the news response's server timestamp
 * becomes the next starting point.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient.Models;
using RimHttpClient.Models.News;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System.Linq;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Background task of type DownloadNewsTask; CreateRichTask and GetTaskType both report that
    /// type.
    /// </summary>
    public class DownloadNewsTaskMultiCategory : TaskBase
    {
        private readonly IUserSettingsProvider userSettings;

        /// <summary>
        /// Only the user settings provider is resolved here; dbFactory, rimHttpClient,
        /// richTaskProvider and logger used in Run come from TaskBase.
        /// </summary>
        public DownloadNewsTaskMultiCategory(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }

        /// <summary>
        /// Builds the task record with just its type set and no parameters.
        /// </summary>
        public static RichTask CreateRichTask()
        {
            RichTask newTask = new()
            {
                Type = TaskType.DownloadNewsTask
            };
            return newTask;
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            // Cancellation and HTTP errors are rethrown without marking the task. Any other
            // exception is logged and the task marked failed, and execution then still reaches
            // MarkTaskAsDone.
            try
            {
                using RichDbContextBase db = dbFactory.CreateDbContext();

                // The window starts one minute before the stored timestamp, so changes stamped
                // right at the previous sync are fetched again. The upserts below make applying
                // them a second time harmless.
                DateTime lastUpdate = userSettings.ReadDateTime("LastUpdateNews", TaskBase.DEFAULT_START_DATE).AddMinutes(-1.0);

                IncrementalResponseModel<List<NewsKategorieModelMultiCategory>> newsCategoryData = await rimHttpClient.GetNewsKategorieMultiCategory();
                // Compares the sorted id lists of server and local categories. Any difference, for
                // example server {1,2,5} against local {1,2}, forces a full news download from
                // DEFAULT_START_DATE. The reset is written immediately, so if a later step fails,
                // the next run still starts from the beginning.
                if (!newsCategoryData.Data.Select((NewsKategorieModelMultiCategory k) => k.Id).OrderBy((int i) => i).SequenceEqual(db.NewsKategorien.Select((NewsKategorie k) => k.Id).OrderBy((int i) => i)))
                {
                    lastUpdate = TaskBase.DEFAULT_START_DATE;
                    userSettings.Write("LastUpdateNews", lastUpdate);
                }
                // Picks the local categories missing from the server list and loads each one's
                // news with image and attachments, so they can be deleted together.
                IQueryable<NewsKategorie> localKategories = db.NewsKategorien.Include((NewsKategorie k) => k.News).ThenInclude((NewsItem n) => n.Bild)
                    .Include((NewsKategorie k) => k.News)
                    .ThenInclude((NewsItem n) => n.Anlagen)
                    .Where((NewsKategorie k) => !newsCategoryData.Data.Select((NewsKategorieModelMultiCategory km) => km.Id).Contains(k.Id));
                // For each obsolete category, its news items, their attachment and image media,
                // and the category itself are removed and saved before the next category.
                foreach (NewsKategorie localKategory in localKategories)
                {
                    foreach (NewsItem localNewsItem in localKategory.News)
                    {
                        db.Medias.RemoveRange(localNewsItem.Anlagen);
                        if (localNewsItem.Bild != null)
                        {
                            db.Medias.Remove(localNewsItem.Bild);
                        }
                        db.Remove(localNewsItem);
                    }
                    db.NewsKategorien.Remove(localKategory);
                    await db.SaveChangesAsync(CancellationToken.None);
                }
                // The response is expanded to a full list by GetCompleteData further down. Its
                // ServerDateTime is what gets stored at the end.
                PaginationModel<NewsItemModelMultiCategory> newsData = await rimHttpClient.GetNewsMultiCategory(lastUpdate);
                // All categories are upserted and saved before any news item is touched, so the
                // lookups by KategorieIds below also find categories created in this run.
                foreach (NewsKategorieModelMultiCategory kategorieModel in newsCategoryData.Data)
                {
                    NewsKategorie kategorie = await db.NewsKategorien.Include((NewsKategorie k) => k.News)
                        .ThenInclude((NewsItem n) => n.Bild)
                        .Include((NewsKategorie k) => k.News)
                        .ThenInclude((NewsItem n) => n.Anlagen)
                        .SingleOrDefaultAsync((NewsKategorie k) => k.Id == kategorieModel.Id, CancellationToken.None);
                   
                    if (kategorie != null)
                    {
                        kategorie.Update(kategorieModel);
                    }
                    else
                    {
                        kategorie = NewsKategorie.CreateFromModel(kategorieModel);
                        db.NewsKategorien.Add(kategorie);
                    }
                    await db.SaveChangesAsync(CancellationToken.None);
                }
                List<NewsItemModelMultiCategory> newsItemModels = await newsData.GetCompleteData(rimHttpClient);
                // Deletions are processed first and saved together before any updates. For each
                // deleted item, its image and attachment media are deleted, its category links
                // cleared and the item removed. Ids not present locally are ignored.
                foreach (NewsItemModelMultiCategory newsItemModelDeleted in from i in newsItemModels
                                                                   where i.Geloeschtam.HasValue
                                                                   select i)
                {
                    NewsItem newsItem = await db.NewsItems.Include((NewsItem n) => n.Bild)
                            .Include((NewsItem n) => n.Anlagen)
                            .Include((NewsItem n) => n.Kategorien)
                            .SingleOrDefaultAsync((NewsItem n) => n.Id == newsItemModelDeleted.Id, CancellationToken.None);
                    if (newsItem != null)
                    {
                        if (newsItem.Bild != null)
                        {
                            db.Medias.Remove(newsItem.Bild);
                        }
                        db.Medias.RemoveRange(newsItem.Anlagen);
                        newsItem.Kategorien.Clear();
                        db.NewsItems.Remove(newsItem);
                    }
                }
                await db.SaveChangesAsync(CancellationToken.None);
                foreach (NewsItemModelMultiCategory newsItemModel in from i in newsItemModels
                                                           where !i.Geloeschtam.HasValue
                                                           select i)
                {
                    // Collects the media that CreateOrForceUpdateFromModel adds for this item;
                    // each one gets a download task after the save.
                    List<Media> mediasToDownload = [];
                    NewsItem newsItem = await db.NewsItems.Include((NewsItem n) => n.Bild)
                        .Include((NewsItem n) => n.Anlagen)
                        .Include((NewsItem n) => n.Kategorien)
                        .SingleOrDefaultAsync((NewsItem n) => n.Id == newsItemModel.Id, CancellationToken.None);
                    // The category links are rebuilt from the server's KategorieIds for existing
                    // and new items alike. Ids with no matching local category are dropped
                    // silently.
                    if (newsItem != null)
                    {
                        newsItem.Update(newsItemModel);
                        newsItem.Kategorien.Clear();
                        newsItem.Kategorien.AddRange(db.NewsKategorien.Where((NewsKategorie k) => newsItemModel.KategorieIds.Contains(k.Id)));
                    }
                    else
                    {
                        newsItem = NewsItem.CreateFromModel(newsItemModel);
                        newsItem.Kategorien.AddRange(db.NewsKategorien.Where((NewsKategorie k) => newsItemModel.KategorieIds.Contains(k.Id)));
                        db.NewsItems.Add(newsItem);
                    }

                    // A null Bild from the server leaves the current image as it is.
                    if (newsItemModel.Bild != null)
                    {
                        newsItem.Bild = Media.CreateOrForceUpdateFromModel(db, newsItemModel.Bild, mediasToDownload);
                    }

                    if (newsItemModel.Anlagen != null)
                    {
                        // This is a lazy query over the current attachments. It must be enumerated
                        // before Anlagen.Clear below, otherwise it would see an empty list.
                        // Attachments whose id no longer appears on the server are deleted as
                        // Media entities, not just unlinked.
                        IEnumerable<Media> anlagesToRemove = from anlageLocal in newsItem.Anlagen
                                                             where !(from anlageRemote in newsItemModel.Anlagen
                                                                     select anlageRemote.Id).Contains(anlageLocal.Id)
                                                             select anlageLocal;
                        foreach (Media anlage in anlagesToRemove)
                        {
                            db.Remove(anlage);
                        }
                    }
                    // A null Anlagen from the server leaves the current attachment links in place.
                    if (newsItemModel.Anlagen != null)
                    {
                        // The attachment list is rebuilt from the server list, in its order.
                        newsItem.Anlagen.Clear();
                        foreach (MediaModel a in newsItemModel.Anlagen!)
                        {
                            newsItem.Anlagen.Add(Media.CreateOrForceUpdateFromModel(db, a, mediasToDownload));
                        }
                    }
                    // Download tasks are queued only after the item and its media have been saved,
                    // using each media's Typ, Doktyp and Id.
                    await db.SaveChangesAsync(CancellationToken.None);
                    foreach (Media m in mediasToDownload)
                    {
                        richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(m.Typ, m.Doktyp, m.Id));
                    }
                }
                // Stores the server's clock rather than the local one. This line is reached only
                // when every step above succeeded, so a failed run repeats the same window.
                userSettings.Write("LastUpdateNews", newsData.ServerDateTime);
                richTaskProvider.AddTask(CheckMediasTask.CreateRichTask());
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
                logger.Error(e, "Fehler beim Aktualisieren der News");
                this.MarkTaskAsFailed();
            }
            this.MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadNewsTask;
        }
    }
}
