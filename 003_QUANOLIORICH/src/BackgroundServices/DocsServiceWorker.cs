/*
 * Runs a second background loop for document work: checking and downloading media while online,
 * and building the text index with or without a connection. Its offline flag starts from the
 * forced offline mode and then follows OnlineStatusChanged messages, which DataServiceWorker
 * sends, so this worker never probes the server itself. Each pass works off its three task types.
 * It then waits one second while work remains or other tasks are reported, and thirty seconds
 * otherwise.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices
{
    public sealed class DocsServiceWorker : IDocsServiceWorker
    {
        private readonly Serilog.ILogger logger;
        private readonly ZendeNoTaskProvider richTaskProvider;
        private readonly IMessenger messenger;
        private readonly CancellationTokenSource cancellationTokenSource;
        public DocsServiceWorker(IServiceProvider services)
        {
            logger = services.GetRequiredService<Serilog.ILogger>();
            richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
            var onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
            messenger = services.GetRequiredService<IMessenger>();
            // Each message overwrites the flag, so the first OnlineStatusChanged message decides
            // the state even when forced offline mode set it at start.
            messenger.Register<OnlineStatusChanged>(this, (r, s) => offline = !s.Value);
            cancellationTokenSource = new();
            offline = onlineStatusService.ForceOfflineMode;
        }

        private bool offline = false;
        private bool IsOnline => !offline;

        private Task runningTask;
        private Task Run(CancellationToken cancellationToken)
        {
            // Unwrap returns the inner loop task, so Stop waits for the whole loop.
            return Task.Factory.StartNew(async () =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        await DoWork(cancellationToken);
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Ends the loop if the worker's token was cancelled; otherwise the next
                        // pass starts immediately.
                        logger.Information(ex, "DocsServiceWorker abgebrochen");
                    }
                    catch (HttpRequestException)
                    {
                        // The loop itself starts the next pass, a second later.
                        await Task.Delay(1_000, CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Fehler im DocsServiceWorker");
                        await Task.Delay(1_000, CancellationToken.None);
                    }
                }
            }, TaskCreationOptions.LongRunning).Unwrap();
        }

        /// <summary>
        /// Media checks come before downloads, and both are skipped offline. The text index step
        /// runs either way.
        /// </summary>
        private async Task DoWork(CancellationToken cancellationToken)
        {
            if (!offline)
            {
                await CheckMedias(cancellationToken);
                await DownloadMedia(cancellationToken);
            }
            await CreateTextindex(cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                // With the token already cancelled, this delay throws at once, so Run logs the
                // cancellation and its loop ends.
                await Task.Delay(1_000, cancellationToken);
                return;
            }

            // Media tasks keep the one-second poll going only while online, whereas a pending text
            // index keeps it going offline too.
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadMediaTask))
            {
                await Task.Delay(1_000, cancellationToken);
            }
            else if (IsOnline && richTaskProvider.HasRichTasks(TaskType.CheckMediasTask))
            {
                await Task.Delay(1_000, cancellationToken);
            }
            else if (richTaskProvider.HasRichTasks(TaskType.CreateTextindexTask))
            {
                await Task.Delay(1_000, cancellationToken);
            }
            else
            {
                messenger.Send(new DocsServiceWorkerStatus());
                // DataServiceWorker also calls RemoveDoneTasks when it is idle.
                richTaskProvider.RemoveDoneTasks();
                logger.Information("DocsServiceWorker hat keine Tasks");
                // Polls every second while the provider still reports other tasks, and otherwise
                // waits thirty seconds. Only Stop can cut that wait short.
                if (richTaskProvider.HasRichTasksWithoutDocs())
                {
                    await Task.Delay(1_000, cancellationToken);
                }
                else
                {

                    await Task.Delay(30_000, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Same pattern as the other steps, but with no log entry or status message.
        /// </summary>
        private async Task CheckMedias(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.CheckMediasTask))
            {
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.CheckMediasTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DownloadMedia(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadMediaTask))
            {
                logger.Information("DocsServiceWorker: Arbeite DownloadMediaTask ab");
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadMediaTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
                // Sent only after every media task ran without throwing.
                messenger.Send(new NeueInformationenChangedMessage());
            }
        }

        private async Task CreateTextindex(CancellationToken cancellationToken)
        {
            // There is no IsOnline check here, so indexing also runs offline.
            if (richTaskProvider.HasRichTasks(TaskType.CreateTextindexTask))
            {
                logger.Information("DocsServiceWorker: Arbeite CreateTextindexTask ab");
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.CreateTextindexTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }
        public void Start()
        {
            runningTask = Run(cancellationTokenSource.Token);
        }
        /// <summary>
        /// Cancels and then waits, with no time limit, for the loop to end.
        /// </summary>
        public async Task Stop()
        {
            await cancellationTokenSource.CancelAsync();
            if (runningTask is not null)
            {
                await runningTask.WaitAsync(CancellationToken.None);
            }
        }

        /// <summary>
        /// Does not cancel the loop; Stop belongs before this call.
        /// </summary>
        public void Dispose()
        {
            cancellationTokenSource.Dispose();
            messenger.UnregisterAll(this);
        }
    }
}
