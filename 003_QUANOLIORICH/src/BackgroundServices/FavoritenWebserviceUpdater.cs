/*
 * Keeps the local favourite collections and favourite items in step with the web service by
 * running Run in a background loop that repeats every Interval seconds. Start launches that loop
 * on the thread pool, bound to the token of the current cancellation source. Stop and the stop
 * message cancel that source, and the restart message swaps in a fresh source and starts a new
 * loop. Each Run fetches the changes made since the stored LastUpdateFavorites time and deletes,
 * updates or inserts rows one at a time. It saves after each row and reports every change through
 * the messenger, so views can refresh while the sync is still running.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices
{
    public sealed class FavoritenWebserviceUpdater : IFavoritenWebserviceUpdater, IDisposable
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IUserSettingsProvider userSettings;
        private readonly ILogger logger;
        private readonly IRimHttpClient rimHttpClient;
        private readonly IMessenger messenger;
        /// <summary>
        /// Replaced on every restart, so Stop and the stop message cancel the loop that was started
        /// from the latest source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private Task runningTask;

        /// <summary>
        /// Pause between runs in seconds. Start multiplies it by 1000 for Task.Delay, so the
        /// default of 30 read in the constructor gives a 30 000 ms pause. It is read again on every
        /// pass, so a change takes effect after the current delay.
        /// </summary>
        public int Interval { get; set; }

        public FavoritenWebserviceUpdater(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            logger = services.GetRequiredService<ILogger>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            messenger = services.GetRequiredService<IMessenger>();
            Interval = userSettings.ReadInt("favorites.sync.interval.long", 30);
            cancellationTokenSource = new CancellationTokenSource();

            // Both handlers stay registered until Dispose calls UnregisterAll.
            messenger.Register<StopWebserviceUpdaterMessage>(this, OnStopWebserviceUpdater);
            messenger.Register<RestartWebserviceUpdaterMessage>(this, OnRestartWebserviceUpdater);
        }

        private void OnStopWebserviceUpdater(object sender, StopWebserviceUpdaterMessage message)
        {
            // The message carries a type, so several updaters can share one message kind and only
            // the updater whose type matches reacts.
            if (message.Value == typeof(FavoritenWebserviceUpdater))
            {
                cancellationTokenSource.Cancel();
            }
        }

        private void OnRestartWebserviceUpdater(object sender, RestartWebserviceUpdaterMessage message)
        {
            if (message.Value == typeof(FavoritenWebserviceUpdater))
            {
                cancellationTokenSource = new CancellationTokenSource();
                Start();
            }
        }

        public void Start()
        {
            // Each loop keeps the token it was started with, so a restart cannot revive a stopped
            // loop.
            CancellationToken token = cancellationTokenSource.Token;
            runningTask = Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    await Run(token);
                    // Cancelling during the delay throws TaskCanceledException, so the loop ends
                    // as a cancelled task instead of checking the while condition again. A
                    // cancellation rethrown from Run ends the loop the same way.
                    await Task.Delay(Interval * 1000, token);
                }
            });
        }

        public async Task Stop()
        {
            await cancellationTokenSource.CancelAsync();
            if (runningTask != null)
            {
                // WaitAsync with CancellationToken.None waits with no timeout of its own; the loop
                // ends cancelled.
                try
                {
                    await runningTask.WaitAsync(CancellationToken.None);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// A single sync pass, which can also be called on its own. Cancellation is rethrown so the
        /// loop in Start ends. Any other exception is only logged, which leaves LastUpdateFavorites
        /// unchanged, so the next pass requests the same changes again.
        /// </summary>
        public async Task Run(CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                using var db = dbFactory.CreateDbContext();

                // Aktualisiert die Favoritensammlungen. 
                var lastUpdate = userSettings.ReadDateTime("LastUpdateFavorites");
                var collectionResponse = await rimHttpClient.GetFavoriteCollections(lastUpdate, true);
                cancellationToken.ThrowIfCancellationRequested();
                var webCollections = await collectionResponse.GetCompleteData(rimHttpClient);
                foreach (var wsCollection in webCollections)
                {
                    // An entry with a deletion date removes the local row if one exists. Otherwise
                    // an existing row is updated in place and a missing row is added.
                    if (wsCollection.GeloeschtAm != null)
                    {
                        FavoritesCollection dbCollection = await db.FavoritesCollections.SingleOrDefaultAsync(c => c.Id == wsCollection.Id);
                        if (dbCollection != null)
                        {
                            db.FavoritesCollections.Remove(dbCollection);
                        }
                    }
                    else
                    {
                        FavoritesCollection dbCollection = await db.FavoritesCollections.SingleOrDefaultAsync(c => c.Id == wsCollection.Id);
                        if (dbCollection != null)
                        {
                            dbCollection.Update(wsCollection);
                        }
                        else
                        {
                            if (wsCollection.GeloeschtAm == null)
                            {
                                db.FavoritesCollections.Add(FavoritesCollection.CreateFromModel(wsCollection));
                            }
                        }
                    }
                    // Because each entry is saved on its own, a cancellation or an error keeps the
                    // entries that were already stored.
                    await db.SaveChangesAsync();
                    cancellationToken.ThrowIfCancellationRequested();
                    // The null id tells listeners that collections changed without naming a
                    // particular one.
                    messenger.Send(new FavoriteUpdateMessage(null));
                }

                // Aktualisiert die Favoritenposten.
                var webItems = await (await rimHttpClient.GetFavoriteItems(lastUpdate, true)).GetCompleteData(rimHttpClient);
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var wsFavorite in webItems)
                {
                    if (wsFavorite.GeloeschtAm != null)
                    {
                        FavoritesItem dbFavorite = await db.FavoritesItems.SingleOrDefaultAsync(f => f.Id == wsFavorite.Id);
                        if (dbFavorite != null)
                        {
                            db.FavoritesItems.Remove(dbFavorite);
                        }
                    }
                    else
                    {
                        FavoritesItem dbFavorite = await db.FavoritesItems.SingleOrDefaultAsync(f => f.Id == wsFavorite.Id);
                        if (dbFavorite != null)
                        {
                            dbFavorite.Update(wsFavorite);
                        }
                        else
                        {
                            if (wsFavorite.GeloeschtAm == null)
                            {
                                db.FavoritesItems.Add(FavoritesItem.CreateFromModel(wsFavorite));
                            }
                        }
                    }
                    await db.SaveChangesAsync();
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each item raises a change message keyed by its origin type and origin id.
                    messenger.Send(new FavoriteChangeMessage(wsFavorite.TypHerkunft, wsFavorite.IdHerkunft));
                }
                // After all items are handled, one update message goes out per distinct collection
                // id. PLINQ sends these from several threads at once, so receivers get them in no
                // fixed order and possibly at the same time.
                webItems.Select(i => i.IdCollection).Distinct().AsParallel().ForAll(i => messenger.Send(new FavoriteUpdateMessage(i)));

                // The server's time from the collection response, not the local clock, becomes the
                // next starting point. It is written only after both phases have finished without
                // an exception.
                userSettings.Write("LastUpdateFavorites", collectionResponse.ServerDateTime);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.Warning(ex, "Fehler im Updaten der Favoriten");
            }
        }

        public void Dispose()
        {
            cancellationTokenSource.Dispose();
            messenger.UnregisterAll(this);
        }
    }
}
