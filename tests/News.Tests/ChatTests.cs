/*
 * Tests the chat provider, its queued rich tasks and the chat view model against a test
 * environment that has a local database and a scripted server. Most tests seed rows through
 * env.Db(), register canned replies with env.Server.On, act through IChatProvider or
 * ChatViewModel, and then run queued tasks with RunQueued. They check both the requests the server
 * recorded and the rows left in the store. Locally created messages carry negative ids until their
 * post task replaces them with the server's ids, so tasks run in the order the data depends on:
 * channels before messages.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using RimHttpClientTests;
using Xunit;

namespace News.Tests;

public class ChatTests
{
    /// <summary>
    /// Base path of the message endpoints; routes are registered as verb plus path, and PATCH and
    /// DELETE routes append the message id.
    /// </summary>
    private const string Messages = "/webservice/chat/messages";

    /// <summary>
    /// Seeds system group 2 named Privat (origin type 102), meeting 1 and channel 40 (origin type
    /// 100, origin id 1, system group 2), which most tests post into. The environment is returned
    /// undisposed, so the caller owns it and wraps it in using.
    /// </summary>
    private static TestEnvironment WithPrivateChannel()
    {
        var env = new TestEnvironment("25.1.0");
        // The context is disposed once this method returns, so later queries in a test go through
        // a fresh context that reads the saved rows.
        using var db = env.Db();
        db.Systemgroups.Add(new Systemgroup { Id = 2, TypHerkunft = 102, Name = "Privat" });
        db.Termine.Add(new Termin { Id = 1, GesamteUebersicht = "Rat" });
        db.Channels.Add(new Channel { Id = 40, TypHerkunft = 100, IdHerkunft = 1, IdSystemgroup = 2 });
        db.SaveChanges();
        return env;
    }

    /// <summary>Runs the queued tasks of one type the way the data worker does.</summary>
    private static async Task RunQueued(TestEnvironment env, TaskType type)
    {
        // Tasks of the given type run one after another in queue order, each awaited before the
        // next starts.
        foreach (var task in env.Get<ZendeNoTaskProvider>().GetTasks(type))
        {
            await task.Run(CancellationToken.None);
        }
        // Fails the test if any task of this type is still queued after the run.
        Assert.False(env.Get<ZendeNoTaskProvider>().HasRichTasks(type));
    }

    /// <summary>
    /// Builds the server's reply for a message in channel 40 with idKoerperschaft 5; the optional
    /// edit and deletion times let PATCH and DELETE replies carry them.
    /// </summary>
    private static object Model(int id, string text, DateTime? geaendert = null, DateTime? geloescht = null)
        => new { id, idChannel = 40, idKoerperschaft = 5, text, erstelltAm = new DateTime(2026, 3, 1, 9, 0, 0), geaendertAm = geaendert, geloeschtAm = geloescht };

    [Fact]
    public async Task OfflineMessage_IsStoredUnderALocalId_QueuedAndSent_ThenKeptUnderTheServerId()
    {
        using var env = WithPrivateChannel();
        // The reply assigns server id 77, which the stored message must take over.
        env.Server.On($"POST {Messages}", Model(77, "Hallo"));
        var chat = env.Get<IChatProvider>();

        var local = chat.CreateLocalMessage(40, "Hallo", null);
        env.Get<ZendeNoTaskProvider>().AddTask(PostMessageTask.CreateRichTask(local.Id));
        // Local ids count downward: the second local message gets the first id minus one. Author 5
        // is filled in without any server call.
        Assert.True(local.Id < 0);
        Assert.Equal(5, local.IdKoerperschaft);
        Assert.Equal(local.Id - 1, chat.CreateLocalMessage(40, "Zweite", null).Id);

        // Sending replaces the local row, so afterwards the text is found under 77 and no row
        // keeps the negative id.
        await RunQueued(env, TaskType.PostMessageTask);

        // The request body uses PascalCase keys, unlike the reply. IdParent is null because no
        // parent was passed when the message was created.
        var body = env.Server.Single($"POST {Messages}").Json;
        Assert.Equal(40, (int)body["IdChannel"]!);
        Assert.Equal("Hallo", (string)body["Text"]!);
        Assert.Null(body["IdParent"]);
        Assert.Equal("Hallo", chat.GetMessage(77).Text);
        Assert.DoesNotContain(chat.GetMessages(40), m => m.Id == local.Id);
    }

    [Fact]
    public async Task OfflineChannel_IsPostedBeforeItsMessages_WhichMoveToTheServerChannel()
    {
        using var env = WithPrivateChannel();
        // The message reply echoes the channel id from the request, so the check for 41 below
        // proves the message was re-pointed to the server channel before it was sent.
        env.Server.On("POST /webservice/chat/channels", new { id = 41, typHerkunft = 100, idHerkunft = 2, idSystemgroup = 2, members = new[] { 5 }, erstelltAm = DateTime.Now })
                  .On($"POST {Messages}", c => new Reply(200, Newtonsoft.Json.JsonConvert.SerializeObject(new { id = 78, idChannel = (int)c.Json["IdChannel"]!, idKoerperschaft = 5, text = "Notiz" })));
        var chat = env.Get<IChatProvider>();
        var tasks = env.Get<ZendeNoTaskProvider>();

        var channel = chat.CreateLocalChannel(100, 2, 2);
        tasks.AddTask(PostChannelTask.CreateRichTask(channel.Id));
        tasks.AddTask(PostMessageTask.CreateRichTask(chat.CreateLocalMessage(channel.Id, "Notiz", null).Id));
        // The channel already counts as private before any server contact.
        Assert.True(chat.IsPrivateChannel(channel));

        // The channel task runs first so that the message task finds the server channel id 41.
        await RunQueued(env, TaskType.PostChannelTask);
        await RunQueued(env, TaskType.PostMessageTask);

        Assert.Equal(41, (int)env.Server.Single($"POST {Messages}").Json["IdChannel"]!);
        Assert.Equal(78, chat.GetMessages(41).Single().Id);
        // The local channel row is gone after the id swap, so looking it up by its old id throws.
        Assert.Throws<InvalidOperationException>(() => chat.GetChannel(channel.Id));
    }

    /// <summary>
    /// An edit made offline (the edit dialog saves the text locally) is queued and patched; the
    /// server's copy is stored. A deletion made offline reads as deleted, is queued and sent, and
    /// then leaves the local store.
    /// </summary>
    [Fact]
    public async Task OfflineEditAndDelete_AreQueuedAndSent()
    {
        using var env = WithPrivateChannel();
        var geaendert = new DateTime(2026, 3, 2, 10, 0, 0);
        // The PATCH reply carries an edit time; the DELETE reply adds a deletion time one hour
        // after that edit time.
        env.Server.On($"PATCH {Messages}/77", Model(77, "Neu", geaendert))
                  .On($"DELETE {Messages}/77", Model(77, "Neu", geaendert, geaendert.AddHours(1)));
        using (var db = env.Db())
        {
            // Message 78 is a reply to 77, so the deletion can be checked against 77's children.
            db.Messages.AddRange(new Message { Id = 77, IdChannel = 40, Text = "Neu", Erstellt = new DateTime(2026, 3, 1) },
                                 new Message { Id = 78, IdChannel = 40, IdParent = 77, Text = "Antwort" });
            db.SaveChanges();
        }
        var chat = env.Get<IChatProvider>();
        var tasks = env.Get<ZendeNoTaskProvider>();

        tasks.AddTask(PatchMessageTask.CreateRichTask(77));
        await RunQueued(env, TaskType.PatchMessageTask);
        // The PATCH body uses lower-case keys, unlike the POST body, and carries the text stored
        // locally.
        Assert.Equal("Neu", (string)env.Server.Single($"PATCH {Messages}/77").Json["text"]!);
        // The edit time comes only from the server reply, which shows the returned copy was
        // stored.
        Assert.Equal(geaendert, chat.GetMessage(77).Geaendert);

        chat.SetMessageDeleted(77);
        tasks.AddTask(DeleteMessageTask.CreateRichTask(77));
        // The delete is marked locally before the task runs, and the children of 77 must already
        // read as deleted.
        Assert.All(chat.GetChildrenMessages(77), m => Assert.NotNull(m.Geloescht));
        await RunQueued(env, TaskType.DeleteMessageTask);
        // Single fails unless exactly one DELETE for 77 was recorded.
        env.Server.Single($"DELETE {Messages}/77");
        // After the server confirms, message 77 is removed from the channel's list rather than
        // kept with a deletion time.
        Assert.Empty(chat.GetMessages(40).Where(m => m.Id == 77));
    }

    /// <summary>
    /// The chat screen of meeting 1: online a custom channel for a group's members is posted and
    /// listed; offline the first message in the private placeholder queues the channel and the
    /// message, and the channel keeps its name.
    /// </summary>
    [Fact]
    public async Task ChatScreen_CreatesACustomChannelOnline_AndQueuesAPrivateMessageOffline()
    {
        using var env = new TestEnvironment("25.1.0");
        using (var db = env.Db())
        {
            // Group 3 has exactly one member, which is the single share entity the new-channel
            // dialog offers below.
            db.Systemgroups.AddRange(new Systemgroup { Id = 2, TypHerkunft = 102, Name = "Privat" },
                                     new Systemgroup { Id = 3, TypHerkunft = 1, Name = "Bauausschuss", Koerperschaften = [new Koerperschaft { Id = 7, Nachname = "Meier" }] });
            db.Termine.Add(new Termin { Id = 1, GesamteUebersicht = "Rat" });
            db.SaveChanges();
        }
        env.Server.On("POST /webservice/chat/channels", new { id = 41, name = "Bauausschuss", typHerkunft = 100, idHerkunft = 1, idBesitzer = 5, members = new[] { 7 }, erstelltAm = DateTime.Now });
        var vm = new ChatViewModel(env.Services, 100, 1);

        vm.AddChannelCommand.Execute(null);
        // Selecting the only entity and then firing SelectionChanged leads, per the assertions
        // below, to the group's name as the channel name and its member 7 as the member list.
        vm.ShareEntities.Single().Selected = true;
        vm.SelectionChangedCommand.Execute(null);
        await vm.SaveChannelCommand.ExecuteAsync(null);

        var body = env.Server.Single("POST /webservice/chat/channels").Json;
        Assert.Equal("Bauausschuss", (string)body["Name"]!);
        Assert.Equal([7], body["Members"]!.Select(m => (int)m));
        Assert.Equal("Bauausschuss", vm.ChannelName);
        vm.BackCommand.Execute(null);
        // Area index 2 lists the custom channels; after going back, the server channel 41 is its
        // only entry.
        Assert.Equal(41, vm.ChannelAreas[2].Channels.Single().Channel.Id);

        // With the environment offline, sending queues tasks instead of calling the server.
        env.Online.IsOnline = false;
        // Area 0 holds the private placeholder channel, whose first message queues both a channel
        // post and a message post.
        vm.OpenChannelCommand.Execute(vm.ChannelAreas[0].Channels.Single());
        vm.MessageText = "Notiz";
        await vm.SendCommand.ExecuteAsync(null);

        var tasks = env.Get<ZendeNoTaskProvider>();
        Assert.True(tasks.HasRichTasks(TaskType.PostChannelTask));
        Assert.True(tasks.HasRichTasks(TaskType.PostMessageTask));
        Assert.Equal("ChatChannelPrivate", vm.ChannelName);
        Assert.Equal("Notiz", vm.Messages.Single().MessageText);
        Assert.Empty(vm.Messages.Single().EditedDeletedText);
        // Nothing was shown to the user during the offline send.
        Assert.Empty(env.Shown);
    }

    [Fact]
    public void ChatScreen_ListsTheChannelWithTheNewestMessageFirst()
    {
        using var env = new TestEnvironment("25.1.0");
        using (var db = env.Db())
        {
            db.Termine.Add(new Termin { Id = 1, GesamteUebersicht = "Rat" });
            db.Channels.AddRange(new Channel { Id = 41, TypHerkunft = 100, IdHerkunft = 1, Name = "Dezember" },
                                 new Channel { Id = 42, TypHerkunft = 100, IdHerkunft = 1, Name = "Januar" });
            // Channel 42's message was changed later than channel 41's, so 42 must come first.
            db.Messages.AddRange(new Message { Id = 1, IdChannel = 41, Text = "alt", Geaendert = new DateTime(2025, 12, 30) },
                                 new Message { Id = 2, IdChannel = 42, Text = "neu", Geaendert = new DateTime(2026, 1, 5) });
            db.SaveChanges();
        }

        var area = new ChatViewModel(env.Services, 100, 1).ChannelAreas[2];
        // Reads the property named by the view's second sort description and orders by it
        // descending via reflection, so the test follows whatever property the view sorts on.
        var byDate = area.ChannelsSorted.SortDescriptions[1];
        var sorted = area.Channels.OrderByDescending(c => typeof(UIChannel).GetProperty(byDate.PropertyName)!.GetValue(c));

        Assert.Equal([42, 41], sorted.Select(c => c.Channel.Id));
    }

    [Fact]
    public void DeletingAMessageTheServerNeverGot_DropsIt()
    {
        using var env = WithPrivateChannel();
        var chat = env.Get<IChatProvider>();
        var local = chat.CreateLocalMessage(40, "Entwurf", null);

        // The message has a local id and was never sent, so marking it deleted removes it at once
        // instead of leaving a deleted row.
        chat.SetMessageDeleted(local.Id);

        Assert.Empty(chat.GetMessages(40));
    }

    /// <summary>
    /// One entry per channel with its newest message (edits count by their time, deleted ones not),
    /// channels ordered by that message; channels of objects no longer stored are left out.
    /// </summary>
    [Fact]
    public void NotesOverview_ListsTheMostRecentChannelsFirst()
    {
        using var env = WithPrivateChannel();
        using (var db = env.Db())
        {
            db.Termine.AddRange(new Termin { Id = 2, GesamteUebersicht = "Bau" }, new Termin { Id = 3, GesamteUebersicht = "Schule" });
            // Channel 70 points to meeting 99, which is not stored, so it must be left out even
            // though it holds the newest message.
            db.Channels.AddRange(new Channel { Id = 50, TypHerkunft = 100, IdHerkunft = 2, Name = "Bau" },
                                 new Channel { Id = 60, TypHerkunft = 100, IdHerkunft = 3, Name = "Schule" },
                                 new Channel { Id = 70, TypHerkunft = 100, IdHerkunft = 99, Name = "Weg" });
            var day = new DateTime(2026, 3, 1);
            // Worked order: channel 40 counts message 2 by its edit five days after the base day;
            // channel 50 skips deleted message 4 and counts message 3 at day three; channel 60
            // counts day one. The order is therefore 40, 50, 60, and a limit of two yields 40 and
            // 50.
            db.Messages.AddRange(
                new Message { Id = 1, IdChannel = 40, Text = "alt", Erstellt = day },
                new Message { Id = 2, IdChannel = 40, Text = "bearbeitet", Erstellt = day, Geaendert = day.AddDays(5) },
                new Message { Id = 3, IdChannel = 50, Text = "mitte", Erstellt = day.AddDays(3) },
                new Message { Id = 4, IdChannel = 50, Text = "geloescht", Erstellt = day.AddDays(9), Geloescht = day.AddDays(9) },
                new Message { Id = 5, IdChannel = 60, Text = "frueh", Erstellt = day.AddDays(1) },
                new Message { Id = 6, IdChannel = 70, Text = "verwaist", Erstellt = day.AddDays(20) });
            db.SaveChanges();
        }

        var recent = env.Get<IChatProvider>().GetRecentMessages(2);

        Assert.Equal(["40 bearbeitet", "50 mitte"], recent.Select(r => $"{r.Item1.Id} {r.Item2.Text}"));
        Assert.Equal("Privat", recent[0].Item1.Systemgroup!.Name);
        // With a limit of ten only three channels qualify, which confirms that channel 70 is
        // dropped.
        Assert.Equal(3, env.Get<IChatProvider>().GetRecentMessages(10).Count);
    }
}
