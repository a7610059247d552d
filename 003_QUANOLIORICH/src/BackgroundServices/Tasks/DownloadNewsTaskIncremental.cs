/*
 * Mirrors the server's news into the local database: categories, news items, their picture and
 * attachment media, and server-side deletions, fetched from the last stored sync time. If the
 * server's category IDs differ from the local ones, it resets the sync time, fetches everything
 * again and deletes local categories the server no longer lists, together with their items and
 * media. Categories and items are each saved in their own SaveChangesAsync call, and media
 * collected for an item are queued as download tasks only after that item is saved. The sync time
 * is stored once deletions are saved, then a CheckMediasTask is queued.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class DownloadNewsTaskIncremental : TaskBase
    {
        private readonly IUserSettingsProvider userSettings;

        /// <summary>
        /// GetRequiredService throws if no IUserSettingsProvider is registered, so construction
        /// fails instead of Run.
        /// </summary>
        public DownloadNewsTaskIncremental(IServiceProvider services, Dictionary<string, object> parameters, int id)
            : base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }

        /// <summary>
        /// Builds a RichTask descriptor with only its Type set, matching the value GetTaskType
        /// returns.
        /// </summary>
        public static RichTask CreateRichTask()
        {
            return new() { Type = TaskType.DownloadNewsTask };
        }

        public override async System.Threading.Tasks.Task Run(CancellationToken cancellationToken)
        {
            try
            {
                // The stored time is moved back one minute so the request window overlaps the last
                // run, e.g. a stored 10:00:00 asks for changes since 09:59:00; items seen twice
                // are matched by Id and updated.
                DateTime lastUpdate = userSettings.ReadDateTime("LastUpdateNews", DEFAULT_START_DATE).AddMinutes(-1);
                RimHttpClient.Models.IncrementalResponseModel<RimHttpClient.Models.News.DataNewsKategorieIncremental> news = await rimHttpClient.GetNewsIncremental(lastUpdate);

                using (RichDbContextBase db = dbFactory.CreateDbContext())
                {
                    // Both ID lists are sorted before comparing, so only the set of categories
                    // matters: server [3,1,2] against local [1,2,3] matches, while server [1,2,3]
                    // against local [1,3] forces the full reload.
                    if (!news.Data.Categories.Select(k => (int)k.Id).OrderBy(i => i).SequenceEqual(db.NewsKategorien.Select(k => k.Id).OrderBy(i => i)))
                    {
                        // Force full download in background & overwrite everything
                        lastUpdate = DEFAULT_START_DATE;
                        // Written before the refetch, so if that call fails the next run also
                        // starts from the default date.
                        userSettings.Write("LastUpdateNews", lastUpdate);
                        news = await rimHttpClient.GetNewsIncremental(lastUpdate);

                        // Remove deleted
                        foreach (NewsKategorie category in db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen).Where(k => !news.Data.Categories.Select(km => km.Id).Contains(k.Id)))
                        {
                            // Each item's picture and attachments are deleted with it, which is
                            // why the query above includes Bild and Anlagen.
                            foreach (NewsItem newsItem in category.News)
                            {
                                db.Medias.RemoveRange(newsItem.Anlagen);
                                if (newsItem.Bild is not null)
                                {
                                    db.Medias.Remove(newsItem.Bild);
                                }
                                db.Remove(newsItem);
                            }
                            db.NewsKategorien.Remove(category);
                            await db.SaveChangesAsync();
                        }
                    }

                    foreach (RimHttpClient.Models.News.NewsKategorieModelIncremental kategorieModel in news.Data.Categories)
                    {
                        // CancellationToken.None means this lookup ignores the task's token;
                        // cancellation can still surface from other calls.
                        NewsKategorie? kategorie = await db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen).SingleOrDefaultAsync(k => k.Id == kategorieModel.Id, CancellationToken.None);

                        if (kategorie is not null)
                        {
                            kategorie.Update(kategorieModel);
                        }
                        else
                        {
                            kategorie = NewsKategorie.CreateFromModel(kategorieModel);
                            db.NewsKategorien.Add(kategorie);
                        }
                        // The category is saved before its items are processed, so a new category
                        // exists in the database before items link to it.
                        await db.SaveChangesAsync();

                        foreach (RimHttpClient.Models.News.NewsItemModelIncremental newsItemModel in kategorieModel.Elemente)
                        {
                            // Filled by Media.CreateOrForceUpdateFromModel for this item only and
                            // drained after the item's save.
                            List<Media> mediasToDownload = [];

                            // The lookup is by item Id across all categories, so an item listed
                            // under several categories is one shared row.
                            NewsItem? newsItem = await db.NewsItems.Include(n => n.Bild).Include(n => n.Anlagen).Include(n => n.Kategorien).SingleOrDefaultAsync(n => n.Id == newsItemModel.Id, CancellationToken.None);

                            if (newsItem is not null)
                            {
                                newsItem.Update(newsItemModel);
                                newsItem.Kategorien.Add(kategorie);
                            }
                            else
                            {
                                newsItem = NewsItem.CreateFromModel(newsItemModel);
                                if (!newsItem.Kategorien.Any(k => k.Id == kategorie.Id))
                                {
                                    newsItem.Kategorien.Add(kategorie);
                                }
                            }

                            // A missing picture in the server data leaves the stored picture
                            // unchanged.
                            if (newsItemModel.Bild is not null)
                            {
                                newsItem.Bild = Media.CreateOrForceUpdateFromModel(db, newsItemModel.Bild, mediasToDownload);
                            }

                            if (newsItemModel.Anlagen is not null)
                            {
                                // Attachments absent from the server list are deleted, e.g. local
                                // 5 and 6 against server 6 and 7 removes 5; the list is then
                                // rebuilt below as 6 and 7.
                                foreach (Media anlageLocal in newsItem.Anlagen.Where(anlageLocal => !newsItemModel.Anlagen.Select(anlageRemote => anlageRemote.Id).Contains(anlageLocal.Id)))
                                {
                                    db.Remove(anlageLocal);
                                }
                            }
                            // The link list is rebuilt from the server data. A null server list
                            // leaves the current attachments in place.
                            if (newsItemModel.Anlagen is not null)
                            {
                                newsItem.Anlagen.Clear();
                                foreach (RimHttpClient.Models.MediaModel anlage in newsItemModel.Anlagen)
                                {
                                    newsItem.Anlagen.Add(Media.CreateOrForceUpdateFromModel(db, anlage, mediasToDownload));
                                }
                            }

                            kategorie.News.Add(newsItem);

                            // Download tasks are queued only after this save succeeds, so a failed
                            // save queues nothing for the item.
                            await db.SaveChangesAsync();

                            foreach (Media media in mediasToDownload)
                            {
                                richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(media.Typ, media.Doktyp, media.Id));
                            }
                        }
                    }
                    // Materialised to an array so the query can use it in Contains; deleted IDs
                    // with no local row are simply not matched.
                    int[] deletedNewsIds = news.Data.Deleted.ToArray();
                    foreach (NewsItem newsItemToDeleteLocal in db.NewsItems.Include(n => n.Bild).Include(n => n.Anlagen).Where(n => deletedNewsIds.Contains(n.Id)))
                    {
                        db.Medias.RemoveRange(newsItemToDeleteLocal.Anlagen);
                        if (newsItemToDeleteLocal.Bild is not null)
                        {
                            db.Medias.Remove(newsItemToDeleteLocal.Bild);
                        }
                        db.NewsItems.Remove(newsItemToDeleteLocal);
                    }
                    await db.SaveChangesAsync();

                    // Stores the server's clock, not the local one, so the next window lines up
                    // with the server's timestamps. This happens once all items are saved.
                    userSettings.Write("LastUpdateNews", news.ServerDateTime);
                }

                // Reached only when the whole sync finished without an exception, after the
                // database context is disposed.
                richTaskProvider.AddTask(CheckMediasTask.CreateRichTask());
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown to the caller, skipping both the failure and the done
                // marking.
                throw;
            }
            catch (HttpRequestException)
            {
                // HTTP failures are rethrown as well, leaving the stored sync time unchanged so
                // the next run retries the same window.
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is logged and the task marked failed; execution then continues
                // to MarkTaskAsDone below.
                logger.Error(ex, "Fehler beim Aktualisieren der News");
                MarkTaskAsFailed();
            }

            MarkTaskAsDone();
        }

        /// <summary>
        /// Must agree with the Type set in CreateRichTask.
        /// </summary>
        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadNewsTask;
        }
    }
}
