/*
 * Runs three of the sync's download tasks against canned server answers and checks what they
 * store. Each test builds its own Sync fixture, seeds rows, registers a route, writes a feature
 * setting, queues the task and runs it with RunQueued. The tests then assert on stored rows, the
 * request made, sent messages, queued follow-up tasks and watermarks. Files (Akten) are attached
 * to meetings, agenda items or proceedings according to their origin type. A group meeting's
 * agenda is rebuilt from a tree, and groups are mirrored including deletions.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class AktenAndToListTests
{
    /// <summary>
    /// Builds one file the way the server sends it; the owner and the single shared-with id are
    /// both person 77, whom the first test seeds.
    /// </summary>
    private static object Akte(int id, int idherkunft, int typherkunft, string? geloeschtam = null)
        => new { id, idherkunft, typherkunft, idbesitzer = 77, bezeichnung = $"Akte {id}", erstelltam = "2024-03-01T10:00:00", sharedto = new[] { 77 }, geloeschtam };

    [Fact]
    public async Task Akten_AreFiledUnderMeetingAgendaItemAndProceeding_DeletedOnesGoWithTheirFile()
    {
        using var f = new Fixture();
        using (var db = f.Db())
        {
            db.Koerperschaften.Add(new Koerperschaft { Id = 77, Nachname = "Muster" });
            var termin = new Termin { Id = 5, Gremium = "Rat" };
            // File 500 already exists on meeting 5 and, further down, on disk; the server reports
            // it as deleted.
            termin.Akten.Add(new Media { Typ = "RIM", Doktyp = "AK", Id = 500, Existiert = true });
            db.Termine.Add(termin);
            // Agenda item 101 of session 11 on meeting 5, and a proceeding on that item, give the
            // origin ids 11 and 101 something to match.
            db.Tops.Add(new Top { Idsitzung = 11, Idtop = 101, Idtermin = 5 });
            db.Vorgaenge.Add(new Vorgang { Idtop = 101, Idsitzung = 11 });
            db.SaveChanges();
        }
        // A stored document for file 500, so the test can check that deleting the file removes the
        // document as well.
        f.Get<IDocumentsProvider>().WriteDocument("RIM", 500, [1, 2, 3]);
        // According to the assertions, origin type 100 points at a meeting id, 200 at an agenda
        // item's Idsitzung and 505 at a proceeding's Idtop; file 504 points at meeting 999, which
        // does not exist.
        f.Server.On($"GET {WS}/akte/getAkten", new[]
        {
            Akte(501, 5, 100), Akte(502, 11, 200), Akte(503, 101, 505), Akte(504, 999, 100), Akte(500, 5, 100, "2024-03-02T10:00:00")
        });
        f.Settings.Write("akte", true);
        f.Tasks.AddTask(DownloadAktenTask.CreateRichTask());
        await f.RunQueued(TaskType.DownloadAktenTask);

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        // With no LastUpdateAkten stored yet, the request starts from this fixed date.
        Assert.Equal("1969-12-31T00:00:00", f.Server.Single($"GET {WS}/akte/getAkten").Query["dateFrom"]);
        using (var db = f.Db())
        {
            Assert.Equal([501], db.Termine.Include(t => t.Akten).Single().Akten.Select(m => m.Id));
            Assert.Equal([502], db.Tops.Include(t => t.Akten).Single().Akten.Select(m => m.Id));
            Assert.Equal([503], db.Vorgaenge.Include(v => v.Akten).Single().Akten.Select(m => m.Id));
            Assert.Equal(77, db.Medias.Include(m => m.Koerperschaften).Single(m => m.Id == 501).Koerperschaften.Single().Id);
            // Only 501 to 503 are stored: 504 found nothing to attach to, and 500 was removed.
            Assert.Equal([501, 502, 503], db.Medias.Select(m => m.Id).OrderBy(i => i));
        }
        Assert.False(f.Get<IDocumentsProvider>().DocumentExists("RIM", 500));
        // The run stores a LastUpdateAkten watermark and queues a media check.
        Assert.NotEqual(default, f.Settings.ReadDateTime("LastUpdateAkten"));
        Assert.True(f.Tasks.HasRichTasks(TaskType.CheckMediasTask));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)] // the meeting id comes with the later items only
    public async Task GroupAgenda_OfOneMeetingIsRebuiltFromTheTree_AndAnnounced(bool titleCarriesMeetingId)
    {
        using var f = new Fixture();
        using (var db = f.Db())
        {
            // Idfraktion 2 marks this as a group meeting; its two existing Tops with Idsitzung -1
            // make up the old agenda.
            var termin = new Termin { Id = 8, Idfraktion = 2 };
            termin.Tops.AddRange([new Top { Idsitzung = -1, Iditsitzung = 40 }, new Top { Idsitzung = -1, Iditsitzung = 41 }]);
            db.Termine.Add(termin);
            db.SaveChanges();
        }
        // The first tree item is a title and does not end up as an agenda item; items 41 and 42
        // carry a relation and an attachment.
        object[] session =
        [
            new { id = 1, idtermin = titleCarriesMeetingId ? 8 : (int?)null, lft = 1, tree = "1", bezeichnung = "Titel" },
            new { id = 41, idtermin = 8, lft = 2, tree = "1", bezeichnung = "Haushalt", relations = new[] { new { idherkunft = 7, typherkunft = 6 } } },
            new { id = 42, idtermin = 8, lft = 4, tree = "1", bezeichnung = "Antrag", anlage = new { typ = "RIM", id = 900, doktyp = "AN", existiert = true } }
        ];
        f.Server.On($"GET {WS}/akte/getToList", session);
        f.Record<TerminUpdatedMessage>();
        f.Settings.Write("fraktionsarbeit", true);
        f.Tasks.AddTask(DownloadToListTask.CreateRichTask(8));
        await f.RunQueued(TaskType.DownloadToListTask);

        using (var db = f.Db())
        {
            var tops = db.Tops.Include(t => t.Relations).Include(t => t.Anlage).OrderBy(t => t.Iditsitzung).ToList();
            Assert.Equal(["Haushalt", "Antrag"], tops.Select(t => t.Bezeichnung));
            // The two remaining items are numbered 0 and 1 in tree order (lft 2, then 4), and the
            // old item 40 is gone.
            Assert.Equal([0, 1], tops.Select(t => t.Sortierung));
            Assert.Equal(7, tops[0].Relations.Single().IdHerkunft);
            Assert.Equal(900, tops[1].Anlage!.Id);
        }
        // Two notices are sent: meeting 8 first, then -1.
        Assert.Equal([8, -1], f.SentOf<TerminUpdatedMessage>().Select(m => m.Value));
        // The attachment is queued for download with the same parameters that the document task
        // builds for RIM AN 900.
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadMediaTask, DownloadDocumentTask.CreateRichTask("RIM", "AN", 900).Parameters));
        // Only the full sync moves the watermark.
        Assert.Equal(default, f.Settings.ReadDateTime("LastUpdateToList"));
    }

    [Fact]
    public async Task Groups_DeletedOnTheServerAreRemoved_OthersAreStoredWithTheirMembers()
    {
        using var f = new Fixture();
        using (var db = f.Db())
        {
            var muster = new Koerperschaft { Id = 77, Nachname = "Muster" };
            // Group 3 with member 77 is already stored; the server reports it as deleted and sends
            // a new group 4 with the same member.
            db.Gruppen.Add(new Gruppe { Id = 3, Name = "Haushalt", Koerperschaften = [muster] });
            db.SaveChanges();
        }
        f.Server.On($"GET {WS}/akte/getGruppen", new[]
        {
            new { id = 3, name = "Haushalt", erstelltam = "2024-03-01T10:00:00", geloeschtam = (string?)"2024-03-02T10:00:00", member = new[] { new { id = 77 } } },
            new { id = 4, name = "Bau", erstelltam = "2024-03-01T10:00:00", geloeschtam = (string?)null, member = new[] { new { id = 77 } } }
        });
        f.Settings.Write("akte", true);
        f.Tasks.AddTask(DownloadGruppenTask.CreateRichTask());
        await f.RunQueued(TaskType.DownloadGruppenTask);

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        using (var db = f.Db())
        {
            // The deleted group's row is removed, and person 77 stays linked to group 4.
            Assert.Equal([4], db.Gruppen.Select(g => g.Id));
            Assert.Equal(77, db.Gruppen.Include(g => g.Koerperschaften).Single().Koerperschaften.Single().Id);
        }
    }
}
