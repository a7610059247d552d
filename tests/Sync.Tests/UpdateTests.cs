/*
 * Tests of the update interactor against canned JSON replies from the fake server. UpdateData is
 * expected to request meetings from the server's LastChanged date onward, store them, and queue
 * follow-up tasks; a DataServiceWorker then runs those tasks until only document tasks are left,
 * and the stored agenda items, proceedings and queued downloads are checked. The second test
 * checks that SynchronizeUserInformation sets the chat sync date back to
 * TaskBase.DEFAULT_START_DATE when Chat is switched on, and leaves it unchanged when a later call
 * finds Chat already on.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Interactors;
using RimHttpClient.Models;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class UpdateTests
{
    /// <summary>
    /// Builds an entry shaped like a server media record with doktyp "V", the same doktyp the
    /// expected download tasks use; the Vorlage below passes 101 as idherkunft, which is the idtop
    /// of its item.
    /// </summary>
    private static object Media(string typ, int id, string name, int idherkunft = 0)
        => new { typ, id, name, doktyp = "V", existiert = true, idherkunft, exportiert = "2024-03-01T10:00:00", aktualisiert = "2024-03-01T10:00:00" };

    [Fact]
    public async Task Update_StoresTheMeetings_ThenTheQueuedTasksLoadAgendaAndProceedings()
    {
        using var f = new Fixture();
        // Meeting 5 carries an idgremium and meeting 8 an idfraktion; the test expects a
        // DownloadToListTask to be queued for meeting 8.
        f.Server.On($"GET {WS}/apps/getTermine", new object[]
            {
                new { id = 5, idgremium = 3, gremium = "Rat", ort = "Rathaus", beginn = "2024-03-05T17:00:00", aktualisiert = "2024-03-01T10:00:00" },
                new { id = 8, idfraktion = 2, gremium = "Fraktion", ort = "Raum 2", beginn = "2024-03-04T18:00:00", aktualisiert = "2024-03-01T10:00:00" }
            })
            .On($"GET {WS}/apps/getTops", new[]
            {
                new
                {
                    idTermin = 5,
                    einladungen = new[] { Media("D", 700, "Einladung") },
                    tops = new object[]
                    {
                        new { idsitzung = 11, idtop = 101, topnrtext = "1", bezeichnung = "Haushalt", vorlage = Media("D", 801, "Vorlage Haushalt", 101) },
                        new { idsitzung = 12, topnrtext = "2", bezeichnung = "Verschiedenes" }
                    }
                }
            })
            .On($"POST {WS}/apps/getVorgang", new[] { new { idTop = 101, idSitzung = 11, typ = "V", nummer = "V/2024/1", betreff = "Haushaltssatzung 2024" } })
            .On($"GET {WS}/apps/keepAlive", new { success = true })
            .On($"GET {WS}/apps/getServerInformation", new { rimversion = "24.1.0", lastchanged = "2024-01-01T00:00:00" });
        // LastChanged of 2024-01-01 must come back as the dateFrom query parameter of the
        // getTermine request.
        await f.Get<IUpdateInteractor>().UpdateData(new GetServerInformationModel { RimVersion = "24.1.0", LastChanged = new DateTime(2024, 1, 1) });

        Assert.Equal("2024-01-01T00:00:00", f.Server.Single($"GET {WS}/apps/getTermine").Query["dateFrom"]);
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadToListTask, DownloadToListTask.CreateRichTask(8).Parameters));

        using var worker = new DataServiceWorker(f.Services);
        worker.Start();
        // Only the data worker runs, so document downloads stay queued; the wait ends once nothing
        // but those remains.
        await Until(() => !f.Tasks.HasRichTasksWithoutDocs());
        await worker.Stop();

        using (var db = f.Db())
        {
            Assert.Equal([5, 8], db.Termine.Select(t => t.Id).OrderBy(i => i));
            var termin = db.Termine.Include(t => t.Tops).Include(t => t.Einladungen).Single(t => t.Id == 5);
            // Sorting by Sortierung gives the order of topnrtext "1" and "2".
            Assert.Equal(["Haushalt", "Verschiedenes"], termin.Tops.OrderBy(t => t.Sortierung).Select(t => t.Bezeichnung));
            Assert.Equal("Einladung", Assert.Single(termin.Einladungen).Name);
            var haushalt = termin.Tops.Single(t => t.Idsitzung == 11);
            Assert.Equal("Haushaltssatzung 2024", haushalt.Vorgang!.Betreff);
            Assert.Equal(801, haushalt.Vorlage!.Id);
            // The item without a proceeding on the server gets a placeholder.
            Assert.NotNull(termin.Tops.Single(t => t.Idsitzung == 12).Vorgang);
        }
        // One proceedings request for both items: by top id where there is a Vorlage, else by session.
        var request = f.Server.Single($"POST {WS}/apps/getVorgang").Json;
        // Item 11 has idtop 101 and a Vorlage, so it is requested by top id; item 12 has neither,
        // so it is requested by its session id.
        Assert.Equal([101], request["idTops"]!.ToObject<int[]>()!);
        Assert.Equal([12], request["idSitzungs"]!.ToObject<int[]>()!);
        // Both the invitation (700) and the Vorlage (801) are expected as queued downloads, left
        // for a docs worker to run.
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadMediaTask, DownloadDocumentTask.CreateRichTask("D", "V", 700).Parameters));
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadMediaTask, DownloadDocumentTask.CreateRichTask("D", "V", 801).Parameters));
    }

    [Fact]
    public void SynchronizeUserInformation_RestartsTheChatSync_OnlyWhenChatIsSwitchedOn()
    {
        using var f = new Fixture();
        var interactor = f.Get<IUpdateInteractor>();
        var seen = new DateTime(2024, 7, 1);
        f.Settings.Write("LastUpdateChannels", seen);
        interactor.SynchronizeUserInformation(new GetUserInformationModel { Chat = true, GesamteBezeichnung = "Anna Muster" });
        // The first call with Chat true sets the stored date back to the default start date, so
        // chat channels are fetched again from the beginning.
        Assert.Equal(TaskBase.DEFAULT_START_DATE, f.Settings.ReadDateTime("LastUpdateChannels"));
        Assert.True(f.Settings.ReadBool("Chat"));

        f.Settings.Write("LastUpdateChannels", seen);
        interactor.SynchronizeUserInformation(new GetUserInformationModel { Chat = true, GesamteBezeichnung = "Anna Muster" });
        // The date is written back first, so the unchanged value shows that the second call did
        // not reset it.
        Assert.Equal(seen, f.Settings.ReadDateTime("LastUpdateChannels"));
    }
}
