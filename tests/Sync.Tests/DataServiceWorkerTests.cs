using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Models.dao;
using Microsoft.EntityFrameworkCore;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class DataServiceWorkerTests
{
    private static object Media(string typ, int id, string name, int idherkunft = 0) => new
    {
        typ, id, name, doktyp = "V", existiert = true, idherkunft,
        exportiert = "2024-03-01T10:00:00", aktualisiert = "2024-03-01T10:00:00"
    };

    private static void ServerKnowsNothingNew(Fixture f)
    {
        f.Settings.Write("InternetLastChanged", new DateTime(2030, 1, 1));
        f.Server.On($"GET {WS}/apps/keepAlive", new { success = true })
            .On($"GET {WS}/apps/getServerInformation", new { rimversion = "24.1.0", lastchanged = "2024-01-01T00:00:00" });
    }

    [Fact]
    public async Task QueuedTopsTask_LoadsAgendaAndProceedings_AndQueuesTheDocuments()
    {
        using var f = new Fixture();
        ServerKnowsNothingNew(f);
        f.Server.On($"GET {WS}/apps/getTops", new[]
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
            .On($"POST {WS}/apps/getVorgang", new[]
            {
                new { idTop = 101, idSitzung = 11, typ = "V", nummer = "V/2024/1", betreff = "Haushaltssatzung 2024" }
            });
        using (var db = f.Db())
        {
            db.Termine.Add(new Termin { Id = 5, Idgremium = 3, Gremium = "Rat", Beginn = new DateTime(2024, 3, 5) });
            db.SaveChanges();
        }
        f.Tasks.AddTask(GetTopsTask.CreateRichTask(5));

        using var worker = new DataServiceWorker(f.Services);
        worker.Start();
        await Until(() => !f.Tasks.HasRichTasksWithoutDocs());
        await worker.Stop();

        using (var db = f.Db())
        {
            var termin = db.Termine.Include(t => t.Tops).Include(t => t.Einladungen).Single(t => t.Id == 5);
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
        Assert.Equal([101], request["idTops"]!.ToObject<int[]>()!);
        Assert.Equal([12], request["idSitzungs"]!.ToObject<int[]>()!);
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadMediaTask, DownloadDocumentTask.CreateRichTask("D", "V", 700).Parameters));
        Assert.True(f.Tasks.HasTaskWithParameters(TaskType.DownloadMediaTask, DownloadDocumentTask.CreateRichTask("D", "V", 801).Parameters));
    }
}
