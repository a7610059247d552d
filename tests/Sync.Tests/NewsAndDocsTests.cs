/*
 * Tests the sync tasks for news, documents and notes against a Fixture that supplies settings, a
 * task queue, a scripted server and a database. The news test switches the stored server version
 * to choose between the incremental task and the multi-category task. It then checks the stored
 * items, the last-update time and the tasks left queued. The document test runs the real
 * DocsServiceWorker in the background and waits until its download and text-index tasks drain,
 * while the other tests run queued tasks directly.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Services;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using static Sync.Tests.Fixture;

namespace Sync.Tests;

public class NewsAndDocsTests
{
    /// <summary>
    /// Builds a news item reply; the attachment list stays null unless one is given, which the
    /// second incremental run relies on.
    /// </summary>
    private static object Item(int id, string betreff, object[]? anlagen = null) => new { id, betreff, inhalt = "Text", erstelltam = "2024-04-01T08:00:00", anlagen };

    [Fact]
    public async Task News_TheServerVersionPicksIncrementalOrMultiCategory_AndEachKeepsTheStoreInStep()
    {
        using var f = new Fixture();
        f.Settings.Write("rimversion", "24.1.0");
        for (int run = 0; run < 2; run++) // the second run gets the same items again, with no attachment list
        {
            // Only the first run sends attachment 900; the checks after the loop show that a
            // missing list keeps the stored attachments.
            object[]? anlagen = run == 0 ? [new { id = 900, typ = "A", doktyp = "X", name = "Plan" }] : null;
            f.Server.On($"GET {WS}/apps/news", new
            {
                data = new
                {
                    categories = new[] { new { id = 1, typ = "N", bezeichnung = "Aktuelles", elemente = new[] { Item(50, "Sitzungstermine", anlagen), Item(51, "Baustelle") } } },
                    deleted = Array.Empty<int>()
                },
                serverDateTime = "2024-05-01T12:00:00"
            });
            f.Tasks.AddTask(DownloadNewsTaskIncremental.CreateRichTask());
            await f.RunQueued(TaskType.DownloadNewsTask);
        }

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        using (var db = f.Db())
        {
            Assert.Equal([50, 51], db.NewsItems.Where(n => n.Kategorien.Any(k => k.Id == 1)).Select(n => n.Id).OrderBy(i => i));
            Assert.Equal([900], db.NewsItems.Where(n => n.Id == 50).SelectMany(n => n.Anlagen).Select(m => m.Id));
        }
        // The last update time is taken from the reply's serverDateTime, not from the local clock.
        Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), f.Settings.ReadDateTime("LastUpdateNews"));
        // A media check task is left queued after the news sync.
        Assert.True(f.Tasks.HasRichTasks(TaskType.CheckMediasTask));

        // From 25.1.0 on: categories and items come separately; a changed category set means a
        // full reload, a deleted item goes, an item may sit in several categories.
        f.Server.On($"GET {WS}/apps/news/categories", new
            {
                data = new[] { new { id = 1, typ = "N", bezeichnung = "Aktuelles" }, new { id = 2, typ = "N", bezeichnung = "Presse" } },
                serverDateTime = "2024-06-01T12:00:00"
            })
            .On($"GET {WS}/apps/news/items", new
            {
                data = new object[] { new { id = 50, betreff = "Sitzungstermine", inhalt = "Neu", kategorieIds = new[] { 1, 2 } }, new { id = 51, geloeschtam = "2024-05-20T10:00:00" } },
                links = new { next = (string?)null },
                serverDateTime = "2024-06-01T12:00:01"
            });
        f.Settings.Write("rimversion", "25.1.0");
        f.Tasks.AddTask(DownloadNewsTaskMultiCategory.CreateRichTask());
        await f.RunQueued(TaskType.DownloadNewsTask);

        // The new category 2 forces a full reload, so items are requested with a dateFrom at the
        // Unix epoch instead of the last update time.
        Assert.StartsWith("1970-01-01", f.Server.Single($"GET {WS}/apps/news/items").Query["dateFrom"]);
        using (var db = f.Db())
        {
            // Item 51 came back with a deletion time and is removed, leaving item 50 as the only
            // stored item, now in both categories.
            var item = db.NewsItems.Include(n => n.Kategorien).Single();
            Assert.Equal(50, item.Id);
            Assert.Equal("Neu", item.Inhalt);
            Assert.Equal([1, 2], item.Kategorien.Select(k => k.Id).OrderBy(i => i));
            // The items reply lists no attachments, yet 900 stays attached to item 50.
            Assert.Equal([900], db.NewsItems.Where(n => n.Id == 50).SelectMany(n => n.Anlagen).Select(m => m.Id));
        }
        // The stored time is the one from the items reply, one second later than the categories
        // reply.
        Assert.Equal(new DateTime(2024, 6, 1, 12, 0, 1), f.Settings.ReadDateTime("LastUpdateNews"));
        Assert.False(f.Tasks.HasRichTasks(TaskType.DownloadNewsTask));
    }

    [Fact]
    public async Task Documents_AreDownloadedEncryptedIntoTheTenantsDocsFolderAndIndexed()
    {
        using var f = new Fixture();
        // Builds a one-page PDF with known text in memory, so the text index can be compared with
        // it.
        var builder = new PdfDocumentBuilder();
        builder.AddPage(PageSize.A4).AddText("Vorlage zum Haushalt", 12, new PdfPoint(72, 700), builder.AddStandard14Font(Standard14Font.Helvetica));
        byte[] pdf = builder.Build();
        f.Server.On($"GET {WS}/apps/getMedia", _ => new RimHttpClientTests.Reply(200, "", Bytes: pdf));
        using (var db = f.Db())
        {
            db.Medias.Add(new Media { Typ = "D", Doktyp = "V", Id = 1234, Existiert = true, Name = "Vorlage" });
            db.SaveChanges();
        }
        f.Get<IOnlineStatusService>().Reset();
        // The document task is queued before the worker starts; the wait below watches the media
        // download and text index task types.
        f.Tasks.AddTask(DownloadDocumentTask.CreateRichTask("D", "V", 1234));

        using var worker = new DocsServiceWorker(f.Services);
        worker.Start();
        string file = Path.Combine(f.Root, "tenants", "0", "docs", "docs", "1", "1234.pdfx");
        // Waits until neither task type is queued; Stop then ends the worker before the checks
        // run.
        await Until(() => !f.Tasks.HasRichTasks(TaskType.DownloadMediaTask) && !f.Tasks.HasRichTasks(TaskType.CreateTextindexTask));
        await worker.Stop();

        var call = f.Server.Single($"GET {WS}/apps/getMedia");
        Assert.Equal(("D", "1234", "V"), (call.Query["typ"], call.Query["id"], call.Query["doktyp"]));
        Assert.True(File.Exists(file));
        // The bytes on disk differ from the PDF, but reading them through the encryption service
        // returns the PDF unchanged.
        Assert.NotEqual(pdf, File.ReadAllBytes(file));
        Assert.Equal(pdf, f.Get<IEncryptionService>().ReadFileBytes(file));
        using var check = f.Db();
        // The media row records the size of the plain PDF.
        Assert.Equal(pdf.Length, check.Medias.Single().Dateigroesse);
        Assert.Equal("Vorlage zum Haushalt", check.Volltextindizes.Single().Volltext.Trim());
    }

    [Fact]
    public async Task Notes_TheFirstSyncReplacesTheLocalNotes_TheUsersOwnNoteStaysWithTheServerText()
    {
        using var f = new Fixture();
        using (var db = f.Db())
        {
            // Both local notes were last changed by user 77, and only a1 has a server copy.
            db.Annotations.Add(new Annotation { Idrich = "a1", Idherkunft = 1234, Typherkunft = 1, Notiz = "alt", Anzeigen = true, Geaendertvonid = 77 });
            db.Annotations.Add(new Annotation { Idrich = "a2", Idherkunft = 1234, Typherkunft = 1, Notiz = "nur lokal", Anzeigen = true, Geaendertvonid = 77 });
            db.SaveChanges();
        }
        f.Server.On($"GET {WS}/apps/getAnnotations", new[]
        {
            new { idrich = "a1", idherkunft = 1234, typherkunft = 1, notiz = "neu", parameter = "", anzeigen = true, erstelltam = "2024-03-01T10:00:00", erstelltvon = 77, geaendertvon = 77 }
        });
        // User 77 is stored as the current user, so note a1 is the user's own note.
        f.Settings.Write("userid", 77);
        f.Tasks.AddTask(SynchronizeAnnotationsTask.CreateRichTask());
        await f.RunQueued(TaskType.SynchronizeAnnotationsTask);

        Assert.True(f.Log.Errors().Length == 0, string.Join("\n", f.Log.Errors()));
        using (var db = f.Db())
        {
            // The first sync drops a2 and replaces a1's text with the server's.
            Assert.Equal(["a1: neu"], db.Annotations.Select(a => a.Idrich + ": " + a.Notiz));
        }
        // The sync stores a last update time other than the default.
        Assert.NotEqual(default, f.Settings.ReadDateTime("LastUpdateNotizen"));
    }
}
