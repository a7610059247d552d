using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using QUANOLIO_RICH.BackgroundServices.Tasks;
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
    /// <summary>
    /// Polls the service for chat system groups, channels and messages changed since the last
    /// stored sync times and mirrors them into the local database, posting messages after each
    /// change. Does nothing while the "Chat" setting is off.
    /// </summary>
    public sealed class ChatWebserviceUpdater : IChatWebserviceUpdater, IDisposable
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IUserSettingsProvider userSettings;
        private readonly ILogger logger;
        private readonly IRimHttpClient rimHttpClient;
        private readonly IMessenger messenger;
        private readonly IChatProvider chatProvider;
        private readonly ZendeNoTaskProvider richTaskProvider;
        private CancellationTokenSource cancellationTokenSource;
        private Task runningTask;

        /// <summary>
        /// In seconds.
        /// </summary>
        public int Interval { get; set; } = 30;

        public ChatWebserviceUpdater(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            logger = services.GetRequiredService<ILogger>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            messenger = services.GetRequiredService<IMessenger>();
            chatProvider = services.GetRequiredService<IChatProvider>();
            richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
            cancellationTokenSource = new CancellationTokenSource();

            messenger.Register<StopWebserviceUpdaterMessage>(this, OnStopWebserviceUpdater);
            messenger.Register<RestartWebserviceUpdaterMessage>(this, OnRestartWebserviceUpdater);
        }

        private void OnStopWebserviceUpdater(object sender, StopWebserviceUpdaterMessage message)
        {
            if (message.Value == typeof(ChatWebserviceUpdater))
            {
                cancellationTokenSource.Cancel();
            }
        }

        private void OnRestartWebserviceUpdater(object sender, RestartWebserviceUpdaterMessage message)
        {
            if (message.Value == typeof(ChatWebserviceUpdater))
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
                    await Task.Delay(Interval * 1000, token);
                }
            });
        }

        public async Task Stop()
        {
            await cancellationTokenSource.CancelAsync();
            if (runningTask != null)
            {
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
        /// Cancellation is rethrown to the caller; any other failure is only logged, and the sync
        /// times not yet written stay unchanged, so the next run asks for the same changes again.
        /// </summary>
        public async Task Run(CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (!userSettings.ReadBool("Chat", false))
                {
                    return;
                }

                // System groups first, because channels refer to them. The data worker runs the
                // queued task; while it is still open this pass is skipped, so a later pass finds
                // them stored.
                if (richTaskProvider.HasRichTasks(TaskType.DownloadSystemgroupsTask))
                {
                    return;
                }
                richTaskProvider.AddTask(DownloadSystemgroupsTask.CreateRichTask());

                var channelResponse = await rimHttpClient.GetChannels(userSettings.ReadDateTime("LastUpdateChannels", TaskBase.DEFAULT_START_DATE), true);
                var webChannels = await channelResponse.GetCompleteData(rimHttpClient);
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var wsChannel in webChannels)
                {
                    // A set GeloeschtAm marks a deletion on the server; the channel's messages go
                    // with it.
                    if (wsChannel.GeloeschtAm != null)
                    {
                        using var db = dbFactory.CreateDbContext();
                        Channel? dbChannel = await db.Channels.Include(c => c.Koerperschaften).SingleOrDefaultAsync(c => c.Id == wsChannel.Id);
                        if (dbChannel != null)
                        {
                            dbChannel.Koerperschaften.Clear();
                            db.Messages.RemoveRange(db.Messages.Where(m => m.IdChannel == wsChannel.Id));
                            db.Channels.Remove(dbChannel);
                            await db.SaveChangesAsync();
                        }
                    }
                    else
                    {
                        chatProvider.CreateOrUpdateChannel(wsChannel);
                    }
                    messenger.Send(new ChannelUpdateMessage(wsChannel.Id, wsChannel.TypHerkunft, wsChannel.IdHerkunft));
                }
                userSettings.Write("LastUpdateChannels", channelResponse.ServerDateTime);

                var messageResponse = await rimHttpClient.GetMessages(userSettings.ReadDateTime("LastUpdateMessages", TaskBase.DEFAULT_START_DATE), true);
                var webMessages = await messageResponse.GetCompleteData(rimHttpClient);
                cancellationToken.ThrowIfCancellationRequested();
                using (var db = dbFactory.CreateDbContext())
                {
                    foreach (var wsMessage in webMessages)
                    {
                        // A deleted message is kept with its deletion time, so the chat can show
                        // it as deleted.
                        chatProvider.CreateOrUpdateMessage(wsMessage);
                        Channel? channel = await db.Channels.AsNoTracking().SingleOrDefaultAsync(c => c.Id == wsMessage.IdChannel);
                        messenger.Send(new MessageUpdateMessage(wsMessage.Id, wsMessage.IdChannel, channel?.TypHerkunft ?? 0, channel?.IdHerkunft ?? 0));
                    }
                }
                userSettings.Write("LastUpdateMessages", messageResponse.ServerDateTime);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.Warning(ex, "Fehler im Updaten des Chats");
            }
        }

        public void Dispose()
        {
            cancellationTokenSource.Dispose();
            messenger.UnregisterAll(this);
        }
    }
}
