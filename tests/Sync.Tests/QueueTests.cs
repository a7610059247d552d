/*
 * Tests of the persistent task queue and its background workers, run against a Fixture that
 * supplies a database, a fake HTTP server, a task store, a message recorder and an error log. The
 * first test disposes the server and checks that the failed requests use up no attempts. The
 * second runs queued tasks one pass at a time to check retry counting: a document download rests
 * after three attempts until its last attempt is two days old, while an agenda task for an unknown
 * meeting ends in one run. The third checks that Stop waits for a request still in flight.
 */
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Services;
using RimHttpClientTests;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class QueueTests
{
    /// <summary>
    /// Each call opens and disposes its own context, so the row is saved before any worker reads
    /// it.
    /// </summary>
    private static void AddTermin(Fixture f, int id)
    {
        using var db = f.Db();
        db.Termine.Add(new Termin { Id = id, Idgremium = 3, Gremium = "Rat", Beginn = new DateTime(2024, 3, 5) });
        db.SaveChanges();
    }

    [Fact]
    public async Task OfflineServer_LeavesTheTasksQueued_AndBothWorkersGoOffline()
    {
        using var f = new Fixture();
        // With the server gone every request fails, so the test sees how the workers handle an
        // unreachable server.
        f.Server.Dispose();
        AddTermin(f, 5);
        using (var seed = f.Db())
        {
            // The media row matches the download task's type, doktyp and id, so the run can only
            // fail on the network.
            seed.Medias.Add(new Media { Typ = "D", Doktyp = "V", Id = 700, Existiert = true });
            seed.SaveChanges();
        }
        f.Tasks.AddTask(GetTopsTask.CreateRichTask(5));
        f.Tasks.AddTask(DownloadDocumentTask.CreateRichTask("D", "V", 700));
        // Recording starts before the workers run, so the first offline message is captured.
        f.Record<OnlineStatusChanged>();
        f.Get<IOnlineStatusService>().Reset();

        using var data = new DataServiceWorker(f.Services);
        using var docs = new DocsServiceWorker(f.Services);
        data.Start();
        docs.Start();
        await Until(() => f.SentOf<OnlineStatusChanged>().Any(m => !m.Value));
        // After the first offline message the workers get another 300 ms to act, so the assertions
        // also cover anything queued right after it.
        await Task.Delay(300);
        await data.Stop();
        await docs.Stop();

        Assert.False(f.Get<IOnlineStatusService>().IsOnline);
        using var db = f.Db();
        // Both tasks still have zero attempts and are not done, so going offline used up no retry;
        // ordering by Id keeps the order in which they were added.
        Assert.Equal([(TaskType.GetToTask, 0, false), (TaskType.DownloadMediaTask, 0, false)],
            db.RichTasks.OrderBy(t => t.Id).Select(t => new { t.Type, t.Attempts, t.Done }).AsEnumerable().Select(t => (t.Type, t.Attempts, t.Done)));
    }

    [Fact]
    public async Task FailingTasks_DocumentIsRetriedThreeTimesThenRestsADay_OtherTasksAreDroppedAtOnce()
    {
        using var f = new Fixture();
        // No media row for the document: every run fails.
        f.Tasks.AddTask(DownloadDocumentTask.CreateRichTask("D", "V", 700));
        // Five passes, but only three attempts are counted: after the third the task rests, so the
        // fourth and fifth runs skip it.
        for (int i = 0; i < 5; i++)
        {
            await f.RunQueued(TaskType.DownloadMediaTask);
        }
        Assert.False(f.Tasks.HasRichTasks());
        // RemoveDoneTasks keeps the row because Done stays false; the task is resting, not
        // finished.
        f.Tasks.RemoveDoneTasks();
        using (var db = f.Db())
        {
            var rest = db.RichTasks.Single();
            Assert.Equal((3, false), (rest.Attempts, rest.Done));
            // Moving LastAttempt back two days ends the one-day rest, so GetTasks returns the task
            // again.
            rest.LastAttempt = DateTime.UtcNow.AddDays(-2);
            db.SaveChanges();
        }
        Assert.Single(f.Tasks.GetTasks(TaskType.DownloadMediaTask));

        // Agenda of a meeting that is not stored: counted as failed and done in the same run.
        f.Server.On($"GET {WS}/apps/getTops", new[] { new { idTermin = 99 } });
        f.Tasks.AddTask(GetTopsTask.CreateRichTask(99));
        await f.RunQueued(TaskType.GetToTask);
        Assert.Contains(f.Log.Errors(), e => e.StartsWith("Fehler beim Laden der Tagesordnungen"));
        f.Tasks.RemoveDoneTasks();
        using (var db = f.Db())
        {
            Assert.Equal([TaskType.DownloadMediaTask], db.RichTasks.Select(t => t.Type));
        }
    }

    [Fact]
    public async Task Stop_WaitsForTheRunningTask_WhichStaysQueued()
    {
        using var f = new Fixture();
        AddTermin(f, 5);
        using var answer = new ManualResetEventSlim();
        // The handler blocks for up to 20 seconds until answer is set, which keeps the getTops
        // request in flight.
        f.Server.On($"GET {WS}/apps/getTops", _ => { answer.Wait(TimeSpan.FromSeconds(20)); return new Reply(200, "[]"); });
        f.Tasks.AddTask(GetTopsTask.CreateRichTask(5));

        var worker = new DataServiceWorker(f.Services);
        worker.Start();
        // Stop is called only once the request has reached the server, so it lands in the middle
        // of the task.
        await Until(() => f.Server.Calls.Any(c => c.Path == $"{WS}/apps/getTops"));
        var stop = worker.Stop();
        await Task.Delay(300);
        Assert.False(stop.IsCompleted, "Stop kam zurück, bevor der Server antwortete");
        answer.Set();
        await stop;
        worker.Dispose();

        // Although the server answered, the interrupted task is still queued, and the single call
        // shows it was not run a second time.
        Assert.True(f.Tasks.HasRichTasks(TaskType.GetToTask));
        Assert.Single(f.Server.Calls, c => c.Path == $"{WS}/apps/getTops");
    }
}
