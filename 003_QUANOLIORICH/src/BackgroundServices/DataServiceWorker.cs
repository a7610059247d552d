/*
 * Runs a background loop that works off queued tasks from ZendeNoTaskProvider, grouped by type in
 * a fixed order, and tracks whether the server is reachable. Start launches Run, which calls
 * DoWork over and over until Stop cancels the token. After running the typed helpers, a pass
 * probes the server (offline), waits a second (work left), or on an idle pass checks for new
 * server data, pauses 30 seconds and queues annotation sync and news tasks. The offline flag is
 * shared by all passes and announced through OnlineStatusChanged messages.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices
{
    public sealed class DataServiceWorker : IDataServiceWorker
    {
        private readonly Serilog.ILogger logger;
        private readonly ZendeNoTaskProvider richTaskProvider;
        private readonly RimHttpClient.IRimHttpClient rimHttpClient;
        private readonly IUserSettingsProvider userSettings;
        private readonly IUpdateInteractor updateInteractor;
        private readonly IMessageBoxService messageBoxService;
        private readonly IStringsProvider strings;
        private readonly IDispatcherService dispatcherService;
        private readonly IMessenger messenger;

        /// <summary>
        /// Derived once from the stored "rimversion" and chooses which news task an idle pass
        /// queues. It is true only from NEWS_INCREMENTAL_RIMVERSION_2023 up to, but not including,
        /// NEWS_MULTICATEGORY_RIMVERSION_2025.
        /// </summary>
        private readonly bool hasIncrementalNews;
        /// <summary>
        /// True from NEWS_MULTICATEGORY_RIMVERSION_2025 on, so the two flags are never both true. A
        /// version exactly at the 2025 minimum fails the first flag's upper bound and sets only
        /// this one. Below the 2023 minimum both are false and no news task is queued.
        /// </summary>
        private readonly bool hasMulitCategoryNews;
        /// <summary>
        /// Cancelled only by Stop. Its token is passed to Run and to every task, and cancelling it
        /// ends the loop.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;

        public DataServiceWorker(IServiceProvider services)
        {
            logger = services.GetRequiredService<Serilog.ILogger>();
            richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
            rimHttpClient = services.GetRequiredService<RimHttpClient.IRimHttpClient>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            updateInteractor = services.GetRequiredService<IUpdateInteractor>();
            messageBoxService = services.GetRequiredService<IMessageBoxService>();
            strings = services.GetRequiredService<IStringsProvider>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            messenger = services.GetRequiredService<IMessenger>();
            cancellationTokenSource = new();
            pauseCancellationTokenSource = new();

            // Registered in the constructor, before Start can run, so a restart message reaches
            // even the first idle pause. Dispose removes this registration.
            messenger.Register<RestartDataServiceWorkerMessage>(this, OnRestartDataServiceWorkerMessage);
            var rimVersion = new S24Version(userSettings.ReadString("rimversion", ""));
            hasIncrementalNews = rimVersion >= MinimalRimVersions.NEWS_INCREMENTAL_RIMVERSION_2023 && rimVersion < MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025;
            hasMulitCategoryNews = rimVersion >= MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025;
        }

        /// <summary>
        /// Gates the server check on idle passes. It is cleared when the user declines loading
        /// changes and set again only by a restart message.
        /// </summary>
        private bool checkNewData = true;
        /// <summary>
        /// Kept separate from the main source so a restart message can end the idle pause without
        /// stopping the loop.
        /// </summary>
        CancellationTokenSource pauseCancellationTokenSource;
        /// <summary>
        /// Sets the flag first and then wakes the idle pause. The woken pass returns without
        /// queuing the periodic tasks, and the next pass checks the server again because the flag
        /// is set.
        /// </summary>
        private void OnRestartDataServiceWorkerMessage(object reciever, RestartDataServiceWorkerMessage message)
        {
            checkNewData = true;
            pauseCancellationTokenSource.Cancel();
        }
        /// <summary>
        /// Set true by Run's handler when its retry probe fails, and set either way by
        /// CheckServerConnection. Every pass reads it.
        /// </summary>
        private bool offline = false;
        private bool IsOnline => !offline;

        /// <summary>
        /// Unwrapped loop task stored by Start so Stop can wait for it.
        /// </summary>
        private Task runningTask;
        /// <summary>
        /// The loop survives cancellation, connection and other errors and ends only when the token
        /// is cancelled. On an HttpRequestException it probes the server once more. Only if that
        /// probe also fails does it mark the worker offline and send empty status messages for both
        /// workers.
        /// </summary>
        public Task Run(CancellationToken cancellationToken)
        {
            // StartNew with an async lambda yields a Task<Task>. Unwrap returns the inner task, so
            // Stop waits for the whole loop and not just its first synchronous part.
            return Task.Factory.StartNew(async () =>
            {
                // Checked only between passes. Cancellation during a pass surfaces as an
                // OperationCanceledException from a task, a helper or a delay.
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        await DoWork(cancellationToken);
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Logged only at information level. If the worker's token caused it, the
                        // while condition then ends the loop; otherwise the next pass starts at
                        // once.
                        logger.Information(ex, "DataServiceWorker abgebrochen");
                    }
                    catch (HttpRequestException ex)
                    {
                        logger.Information(ex, "Verbindungsprobleme");
                        try
                        {
                            // One extra probe separates a lost connection from a single failed
                            // request, including failures that RimHasNewData rethrows as
                            // HttpRequestException. If the probe succeeds, the worker stays online
                            // and the next pass starts immediately.
                            await rimHttpClient.GetServerInformation();
                        }
                        catch
                        {
                            offline = true;
                            messenger.Send(new OnlineStatusChanged(false));
                            // These parameterless status messages are the same ones each worker
                            // sends when it has nothing left to do.
                            messenger.Send(new DataServiceWorkerStatus());
                            messenger.Send(new DocsServiceWorkerStatus());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and the next pass starts a second later.
                        logger.Error(ex, "Fehler im DataServiceWorker");
                        // CancellationToken.None keeps this wait from throwing during Stop; the
                        // loop condition ends the loop afterwards.
                        await Task.Delay(1_000, CancellationToken.None);
                    }
                }
            }, TaskCreationOptions.LongRunning).Unwrap();
        }

        /// <summary>
        /// Any exception from a task ends the pass at that point and skips the later categories
        /// until a following pass.
        /// </summary>
        private async Task DoWork(CancellationToken cancellationToken)
        {
            if (IsOnline)
            {
                // Within one pass the order is fixed: downloads first, then annotation commit,
                // delete and sync, then channel posts, then message posts, patches and deletes.
                await DownloadSystemgroups(cancellationToken);
                await GetTo(cancellationToken);

                await DownloadVorgang(cancellationToken);
                await DownloadNews(cancellationToken);
                await DownloadGruppen(cancellationToken);
                await DownloadAkten(cancellationToken);

                await DownloadToList(cancellationToken);

                await CommitAnnotation(cancellationToken);
                await DeleteAnnotation(cancellationToken);
                await SynchronizeAnnotations(cancellationToken);

                await PostChannels(cancellationToken);
                await PostMessages(cancellationToken);
                await PatchMessages(cancellationToken);
                await DeleteMessages(cancellationToken);
            }

            // While offline, a pass does nothing but probe the server, once a second.
            if (!IsOnline)
            {
                // The probe updates the flag and announces the result. On success the next pass
                // runs the task categories without any delay.
                await CheckServerConnection();
                if (!IsOnline)
                    await Task.Delay(1000, cancellationToken);
            }
            else if (!richTaskProvider.HasRichTasksWithoutDocs())
            {
                messenger.Send(new DataServiceWorkerStatus());

                richTaskProvider.RemoveDoneTasks();
                logger.Information("DataServiceWorker hat keine Tasks");
                // If newer server data is found, the pass returns before the pause and the next
                // pass starts right away. With checkNewData false the check is skipped and the
                // pause always follows.
                if (checkNewData && await RimHasNewData()) return;
               
                {
                    try
                    {
                        using CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(pauseCancellationTokenSource.Token, cancellationToken);
                        // Linked so that either Stop or a restart message ends the 30-second
                        // pause.
                        await Task.Delay(30_000, linkedCts.Token);
                    }
                    catch (OperationCanceledException ex) when (ex.CancellationToken == cancellationToken)
                    {
                        // Stop's cancellation is rethrown so Run logs it and its loop condition
                        // ends the loop.
                        throw;
                    }
                    catch (OperationCanceledException)
                    {
                        // Only the pause was cut short by a restart message. The pass returns
                        // without queuing tasks, so the next pass starts at once with checkNewData
                        // set.
                        return;
                    }
                    finally
                    {
                        // A cancelled source stays cancelled, so without this replacement every
                        // later pause would end immediately. It runs after a timeout, a restart
                        // and a stop alike.
                        pauseCancellationTokenSource = new();
                    }
                }
              

                // Queued only after a full 30-second pause; the next pass runs them through
                // SynchronizeAnnotations and DownloadNews. For example, with checkNewData false
                // and no other work, each cycle is about 30 seconds of pause plus the run time of
                // these tasks.
                richTaskProvider.AddTask(SynchronizeAnnotationsTask.CreateRichTask());
                if(hasIncrementalNews)
                    richTaskProvider.AddTask(DownloadNewsTaskIncremental.CreateRichTask());
                else if(hasMulitCategoryNews)
                    richTaskProvider.AddTask(DownloadNewsTaskMultiCategory.CreateRichTask());
            }
            else
            {
                // Tasks still remain, so the next pass comes after one second instead of thirty.
                await Task.Delay(1000, cancellationToken);
            }
        }

        /// <summary>
        /// All helpers below share this pattern. Each runs only while online and only when tasks of
        /// its type exist, and it sends a status text. It then runs the tasks one at a time in the
        /// order GetTasks yields them, checking cancellation before each one. A task's exception
        /// stops the loop and propagates to Run.
        /// </summary>
        private async Task DownloadSystemgroups(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadSystemgroupsTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadSystemgroupsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Systemgruppen werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadSystemgroupsTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Unlike the other helpers, this step sends no status message.
        /// </summary>
        private async Task GetTo(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.GetToTask))
            {
                logger.Information("ServiceWorker: Arbeite GetToTasks ab");
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.GetToTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DownloadVorgang(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadVorgangTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadVorgangTask ab");
                messenger.Send(new DataServiceWorkerStatus("Vorgänge werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadVorgangTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DownloadNews(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadNewsTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadNewsTask ab");
                messenger.Send(new DataServiceWorkerStatus("News und Downloads werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadNewsTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
                // Sent only after every news task ran without throwing; an exception skips this
                // message.
                messenger.Send(new NewsChangedMessage());
            }
        }

        private async Task DownloadGruppen(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadGruppenTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadGruppenTask ab");
                messenger.Send(new DataServiceWorkerStatus("Gruppen werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadGruppenTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DownloadAkten(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadAktenTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadAktenTask ab");
                messenger.Send(new DataServiceWorkerStatus("Akten werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadAktenTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DownloadToList(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DownloadToListTask))
            {
                logger.Information("ServiceWorker: Arbeite DownloadToListTask ab");
                messenger.Send(new DataServiceWorkerStatus("Fraktionstagesordnungen werden geladen..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DownloadToListTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task CommitAnnotation(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.CommitAnnotationTask))
            {
                logger.Information("ServiceWorker: Arbeite CommitAnnotationTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.CommitAnnotationTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DeleteAnnotation(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DeleteAnnotationTask))
            {
                logger.Information("ServiceWorker: Arbeite DeleteAnnotationTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DeleteAnnotationTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Runs after commit and delete in the same pass, so annotation changes queued before the
        /// pass are processed before syncing.
        /// </summary>
        private async Task SynchronizeAnnotations(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.SynchronizeAnnotationsTask))
            {
                logger.Information("ServiceWorker: Arbeite SynchronizeAnnotationsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.SynchronizeAnnotationsTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }


        
        /// <summary>
        /// Channels are posted before messages in each pass, and messages are posted before they
        /// are patched or deleted.
        /// </summary>
        private async Task PostChannels(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.PostChannelTask))
            {
                logger.Information("ServiceWorker: Arbeite SynchronizeAnnotationsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.PostChannelTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task PostMessages(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.PostMessageTask))
            {
                logger.Information("ServiceWorker: Arbeite SynchronizeAnnotationsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.PostMessageTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task PatchMessages(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.PatchMessageTask))
            {
                logger.Information("ServiceWorker: Arbeite SynchronizeAnnotationsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.PatchMessageTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        private async Task DeleteMessages(CancellationToken cancellationToken)
        {
            if (IsOnline && richTaskProvider.HasRichTasks(TaskType.DeleteMessageTask))
            {
                logger.Information("ServiceWorker: Arbeite SynchronizeAnnotationsTask ab");
                messenger.Send(new DataServiceWorkerStatus("Notizen werden aktualisiert..."));
                foreach (TaskBase task in richTaskProvider.GetTasks(TaskType.DeleteMessageTask))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await task.Run(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Probe used while offline: success clears the flag, and any exception sets it. A message
        /// goes out on every call, even when the state did not change. With the server down, that
        /// means one OnlineStatusChanged(false) about every second.
        /// </summary>
        private async Task CheckServerConnection()
        {
            try
            {
                await rimHttpClient.GetServerInformation();
                offline = false;
                messenger.Send(new OnlineStatusChanged(true));
            }
            catch
            {
                offline = true;
                messenger.Send(new OnlineStatusChanged(false));
            }
        }

        /// <summary>
        /// KeepAlive runs first, then GetServerInformation, to ask whether the server changed since
        /// the stored InternetLastChanged time. It returns true whenever newer data exists, whether
        /// or not the user accepts. Any failure, including one in the dialog or in UpdateData, is
        /// rethrown as an HttpRequestException, so Run handles it as a connection problem.
        /// </summary>
        private async Task<bool> RimHasNewData()
        {
            try
            {
                await rimHttpClient.KeepAlive();
                var serverInfo = await rimHttpClient.GetServerInformation();
                // With no stored time, the default DateTime is the comparison value, so any server
                // time after it counts as new.
                if (serverInfo.LastChanged > userSettings.ReadDateTime("InternetLastChanged", new DateTime()))
                {

                    MessageResult dialogResult = MessageResult.None;
                    // The message box is shown through the dispatcher service. The result the
                    // delegate writes is read right after Invoke returns.
                    dispatcherService.Invoke(() =>
                    {
                        dialogResult = messageBoxService.ShowMessage(strings.GetString("AlertAenderungenLaden2", "%@", strings.GetString("main.title.ratsinfo")), strings.GetString("AlertAenderungenLaden2Title"), MessageButton.YesNo);
                    });
                    if (dialogResult == MessageResult.Yes)
                    {
                        logger.Information("Neue Daten werden aus dem RIM geladen");
                        await updateInteractor.UpdateData(serverInfo);
                    }
                    else {
                        //Nicht mehr nachfragen
                        checkNewData = false; 
                    }
                    // Returning true even after a refusal makes DoWork skip this pass's pause.
                    // With checkNewData now false, the next idle pass goes straight to the pause.
                    return true;
                }
            }
            catch
            {
                throw new HttpRequestException();
            }
            return false;
        }

        /// <summary>
        /// Passes the main token to Run and keeps the unwrapped loop task for Stop.
        /// </summary>
        public void Start()
        {
            runningTask = Run(cancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancels and then waits, with no time limit, until the loop has finished its current
        /// pass.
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
        /// Releases the token sources and the messenger registrations but does not cancel the loop.
        /// Stop belongs before this call, because the running loop still uses both sources.
        /// </summary>
        public void Dispose()
        {
            cancellationTokenSource.Dispose();
            pauseCancellationTokenSource.Dispose();
            messenger.UnregisterAll(this);
        }
    }
}
