/*
 * Tests the chat sync. ChatWebserviceUpdater and the DownloadSystemgroupsTask read one-page
 * answers from the loopback server's systemgroups, channels and messages routes and store them.
 * Screens learn of changes through ChannelUpdateMessage and MessageUpdateMessage. The first test
 * follows one updater from disabled, through a single pass, to its running loop and stop. The
 * second runs the updater alongside the DataServiceWorker, which performs the queued group task,
 * and checks that together they leave no failed task.
 */
using Microsoft.EntityFrameworkCore;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using RimHttpClientTests;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class ChatTests
{
    /// <summary>
    /// Wraps items as one page with no next link, plus the server time that the updater keeps as
    /// its watermark.
    /// </summary>
    private static object Page(object[] data, string serverDateTime) => new { data, links = new { next = (string?)null }, serverDateTime };

    [Fact]
    public async Task ChatUpdater_StoresGroupsChannelsAndMessages_RemovesDeletedChannels_AndTellsTheScreens()
    {
        using var f = new Fixture();
        // Channel 20 belongs to agenda item 11 and group 3, channel 9 comes back deleted, and of
        // the two messages, 301 is deleted.
        f.Server.On($"GET {WS}/chat/systemgroups", Page([new { id = 3, typherkunft = 101, name = "Allgemein", members = new[] { 77 } }], "2024-07-01T09:59:00"))
            .On($"GET {WS}/chat/channels", Page(
            [
                new { id = 20, name = "TOP 1", typHerkunft = 200, idHerkunft = 11, idSystemgroup = 3, erstelltAm = "2024-07-01T09:00:00", members = new[] { 77 } },
                new { id = 9, name = "", typHerkunft = 200, idHerkunft = 12, idSystemgroup = (int?)null, erstelltAm = "2024-06-01T09:00:00", geloeschtAm = "2024-07-01T08:00:00", members = Array.Empty<int>() }
            ], "2024-07-01T10:00:00"))
            .On($"GET {WS}/chat/messages", Page(
            [
                new { id = 300, idChannel = 20, idKoerperschaft = 77, text = "Bitte Anlage 2 beachten", erstelltAm = "2024-07-01T09:30:00" },
                new { id = 301, idChannel = 20, idKoerperschaft = 77, text = "", erstelltAm = "2024-07-01T09:31:00", geloeschtAm = "2024-07-01T09:40:00" }
            ], "2024-07-01T10:00:01"));
        using (var db = f.Db())
        {
            db.Koerperschaften.Add(new Koerperschaft { Id = 77, Nachname = "Muster" });
            // Channel 9 and its message 90 exist locally before the server reports the channel
            // deleted.
            db.Channels.Add(new Channel { Id = 9, TypHerkunft = 200, IdHerkunft = 12 });
            db.Messages.Add(new Message { Id = 90, IdChannel = 9, Text = "alt" });
            db.SaveChanges();
        }
        f.Record<ChannelUpdateMessage>();
        f.Record<MessageUpdateMessage>();
        var updater = new ChatWebserviceUpdater(f.Services);

        // With chat off nothing is asked.
        await updater.Run(CancellationToken.None);
        Assert.Empty(f.Server.Calls);

        f.Settings.Write("Chat", true);
        f.Tasks.AddTask(DownloadSystemgroupsTask.CreateRichTask());
        // The queued task stores the groups, and the updater's pass below stores channels and
        // messages.
        await f.RunQueued(TaskType.DownloadSystemgroupsTask);
        await updater.Run(CancellationToken.None);

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        using (var db = f.Db())
        {
            Assert.Equal("Allgemein", db.Systemgroups.Single().Name);
            var channel = db.Channels.Include(c => c.Koerperschaften).Single();
            Assert.Equal((20, 3, 77), (channel.Id, channel.IdSystemgroup!.Value, channel.Koerperschaften.Single().Id));
            Assert.Equal([300, 301], db.Messages.OrderBy(m => m.Id).Select(m => m.Id));
            // Channel 9 is gone along with message 90, while the deleted message 301 is kept with
            // its Geloescht time set.
            Assert.NotNull(db.Messages.Single(m => m.Id == 301).Geloescht);
        }
        // Channel notices go out for 20 and for the deleted 9, and message notices carry the
        // channel's origin, 200 and 11.
        Assert.Equal([(20, 200, 11), (9, 200, 12)], f.SentOf<ChannelUpdateMessage>().Select(m => (m.Value.IdChannel, m.Value.TypHerkunft, m.Value.IdHerkunft)));
        Assert.Equal((300, 20, 200, 11), f.SentOf<MessageUpdateMessage>().Select(m => (m.Value.IdMessage, m.Value.IdChannel, m.Value.TypHerkunft, m.Value.IdHerkunft)).First());
        // Each watermark is the serverDateTime of its own page, not the local time.
        Assert.Equal(new DateTime(2024, 7, 1, 10, 0, 0), f.Settings.ReadDateTime("LastUpdateChannels"));
        Assert.Equal(new DateTime(2024, 7, 1, 10, 0, 1), f.Settings.ReadDateTime("LastUpdateMessages"));

        // The next run asks from the stored server times; a stop message ends the loop.
        await f.RunQueued(TaskType.DownloadSystemgroupsTask);
        // Start runs the loop without blocking; a second messages request shows that a further
        // pass has happened.
        updater.Start();
        await Until(() => f.Server.Calls.Count(c => c.Path == $"{WS}/chat/messages") == 2);
        // The later channels request asks from the stored watermark's day.
        Assert.StartsWith("2024-07-01", f.Server.Calls.Last(c => c.Path == $"{WS}/chat/channels").Query["dateFrom"]);
        f.Get<IMessenger>().Send(new StopWebserviceUpdaterMessage(typeof(ChatWebserviceUpdater)));
        await updater.Stop();
        updater.Dispose();
    }

    [Fact]
    public async Task ChatUpdaterAndDataWorker_LeaveNoFailedTask()
    {
        using var f = new Fixture();
        // Counts the groups requests made so far; the route handler below reads it too.
        int GroupCalls() => f.Server.Calls.Count(c => c.Path == $"{WS}/chat/systemgroups");
        using var answer = new ManualResetEventSlim();
        // The groups come once the updater's pass is over, or once a second caller asks for them too.
        f.Server.On($"GET {WS}/chat/systemgroups", _ =>
            {
                // Holds the server's answer until answer is set or a second groups request
                // arrives, for at most 20 s, so the worker's request stays open while the updater
                // runs.
                SpinWait.SpinUntil(() => answer.IsSet || GroupCalls() > 1, 20_000);
                return new Reply(200, JsonConvert.SerializeObject(Page([new { id = 3, name = "Allgemein", members = Array.Empty<int>() }], "2024-07-01T09:59:00")));
            })
            .On($"GET {WS}/chat/channels", Page([new { id = 20, name = "TOP 1", idSystemgroup = 3, members = Array.Empty<int>() }], "2024-07-01T10:00:00"))
            .On($"GET {WS}/chat/messages", Page([], "2024-07-01T10:00:01"))
            .On($"GET {WS}/apps/keepAlive", new { success = true })
            .On($"GET {WS}/apps/getServerInformation", new { rimversion = "25.1.0" });
        f.Settings.Write("Chat", true);
        // Queued by the update at login.
        f.Tasks.AddTask(DownloadSystemgroupsTask.CreateRichTask());
        using var updater = new ChatWebserviceUpdater(f.Services);
        using var worker = new DataServiceWorker(f.Services);

        worker.Start();
        // The worker's groups request is now waiting in the handler.
        await Until(() => GroupCalls() == 1);
        // The updater's pass runs while that request is still open.
        await updater.Run(CancellationToken.None);
        answer.Set();
        // Once released, the worker finishes the task and it leaves the queue.
        await Until(() => !f.Tasks.HasRichTasks(TaskType.DownloadSystemgroupsTask));
        await updater.Run(CancellationToken.None);
        await worker.Stop();

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        using var db = f.Db();
        Assert.Equal(3, db.Channels.Single().IdSystemgroup);
        // No stored task has a recorded attempt, meaning none of them failed along the way.
        Assert.DoesNotContain(db.RichTasks, t => t.Attempts > 0);
    }
}
