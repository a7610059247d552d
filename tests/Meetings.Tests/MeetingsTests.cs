/*
 * Drives the meeting screens end to end: the agenda view model, proceedings, notes dialog,
 * document viewer and file upload run over real providers and document composers on a freshly
 * migrated SQLite file per test. Server, message box, online status, stored documents, file dialog
 * and dispatcher are Fake proxies that record every call and answer through a replaceable handler.
 * The open-document commands only collect the media, and tabs opened through the messenger are
 * collected as TabInfo. Tests seed rows through Open, build view models, run commands and then
 * read the database, the recorded calls or the collected lists.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PdfSharp.Pdf.IO;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Cache;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Controls;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.DocumentComposer;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Views;
using QUANOLIO_RICH.Windows;
using RimHttpClient;
using RimHttpClient.Models;
using RimHttpClient.Models.Frakte;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Meetings.Tests;

/// <summary>
/// Each test gets its own migrated rich2.sqlite and the main providers over it; only the server,
/// the message box, the document opener, the stored files and the texts are doubles.
/// </summary>
public sealed class MeetingsTests : IDisposable
{
    /// <summary>
    /// The key every context gets; migration, providers and the test's own reads all open the same
    /// file with it.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    private readonly string dir = Directory.CreateTempSubdirectory("meetings").FullName;
    private readonly ServiceProvider services;
    /// <summary>
    /// Collects the media passed to the open commands instead of opening tabs; a test can hand them
    /// to the real MediaCommands afterwards.
    /// </summary>
    private readonly MediaCommandsDouble opened = new();
    private readonly Fake<IRimHttpClient> rim;
    private readonly Fake<IMessageBoxService> messageBox;
    private readonly Fake<IOnlineStatusService> online = Fake<IOnlineStatusService>.Create();
    /// <summary>
    /// Until StoreFiles replaces the handler, DocumentExists answers false and ReadDocument null,
    /// so no file is present.
    /// </summary>
    private readonly Fake<IDocumentsProvider> files = Fake<IDocumentsProvider>.Create();
    private readonly Fake<IOpenFileDialogService> fileDialog = Fake<IOpenFileDialogService>.Create();
    private readonly List<TabInfo> tabs = [];

    public MeetingsTests()
    {
        // Migration runs on a context of its own, disposed before any provider opens one.
        using (var db = Open()) db.Database.Migrate();

        var sc = new ServiceCollection();
        sc.AddSingleton<IDbContextFactory<RichDbContextBase>>(new DbFactory(this));
        sc.AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None);
        sc.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        sc.AddSingleton<IStringsProvider>(new KeyStrings());
        sc.AddSingleton<IMediaCommands>(opened);
        sc.AddSingleton(Fake<ZendeNoSettingsProvider>.Create().Proxy);
        sc.AddSingleton(online.Proxy); // offline unless a test says otherwise: changes are queued
        sc.AddSingleton(files.Proxy);
        sc.AddSingleton(fileDialog.Proxy);
        sc.AddSingleton(Fake<ITempFileService>.Create().Proxy);
        sc.AddSingleton<IPdfPasswordCache, PdfPasswordCache>();
        sc.AddSingleton<System.IO.Abstractions.IFileSystem>(new System.IO.Abstractions.FileSystem());
        var dispatcher = Fake<IDispatcherService>.Create();
        // Every dispatcher call runs its first argument as an Action at once and returns a
        // completed task.
        dispatcher.Handler = (m, a) => { ((Action)a![0]!)(); return Task.CompletedTask; };
        sc.AddSingleton(dispatcher.Proxy);
        rim = Fake<IRimHttpClient>.Create();
        sc.AddSingleton(rim.Proxy);
        messageBox = Fake<IMessageBoxService>.Create();
        sc.AddSingleton(messageBox.Proxy);
        sc.AddTransient<IUserSettingsProvider, UserSettingsProvider>();
        sc.AddTransient<ITermineProvider, TermineProvider>();
        sc.AddTransient<IVorgangProvider, VorgangProvider>();
        sc.AddTransient<IAkteProvider, AkteProvider>();
        sc.AddTransient<IAnnotationProvider, AnnotationProvider>();
        sc.AddTransient<IChatProvider, ChatProvider>();
        sc.AddTransient<IMediaProvider, MediaProvider>();
        sc.AddTransient<IKoerperschaftenProvider, KoerperschaftenProvider>();
        sc.AddTransient<IGremienProvider, GremienProvider>();
        sc.AddTransient<IFraktionProvider, FraktionProvider>();
        sc.AddTransient<ZendeNoTaskProvider, RichTaskProvider>();
        sc.AddTransient<IVorgangDocumentComposer, VorgangDocumentComposer>();
        sc.AddTransient<IBeschlussComposer, BeschlussComposer>();
        sc.AddTransient<ITopDocumentComposer, TopDocumentComposer>();
        sc.AddTransient<ITODocumentsComposer, TODocumentsComposer>();
        sc.AddTransient<IProtokollComposer, ProtokollComposer>();
        services = sc.BuildServiceProvider();

        // The TabInfo of each OpenNewTabMessage is appended here in the order the tabs were
        // opened.
        services.GetRequiredService<IMessenger>().Register<OpenNewTabMessage>(this, (r, m) => tabs.Add(m.Value));
        var settings = services.GetRequiredService<IUserSettingsProvider>();
        // User 11 of faction 3, the faction that owns meeting 7.
        settings.Write("userid", 11);
        settings.Write("idfraktion", 3);
    }

    public void Dispose()
    {
        services.Dispose();
        // The items load their notes in the background; a late one may still hold the file.
        for (var i = 0; ; i++)
        {
            SqliteConnection.ClearAllPools();
            // Up to 41 attempts about 50 ms apart; once i reaches 40 the filter no longer matches
            // and the IOException leaves Dispose.
            try { Directory.Delete(dir, true); return; }
            catch (IOException) when (i < 40) { Thread.Sleep(50); }
        }
    }

    private RichDbContext Open() => new(dir, Key);

    /// <summary>
    /// One A4 page per string, each with its text in 12-point Helvetica, returned as file bytes for
    /// StoreFiles.
    /// </summary>
    private static byte[] Pdf(params string[] pages)
    {
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        foreach (string text in pages)
            builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(72, 700), font);
        return builder.Build();
    }

    /// <summary>Every file is there: PDFs hold the given bytes, other files a spreadsheet's zip header.</summary>
    private void StoreFiles(byte[] pdf) => files.Handler = (m, a) => m.Name switch
    {
        "DocumentExists" => true,
        "ReadDocument" => new MemoryStream(((Media)a![0]!).Dateiname.EndsWith(".pdf") ? pdf : "PK\u0003\u0004"u8.ToArray()),
        _ => null
    };

    /// <summary>
    /// Type D, the name with .pdf appended as file name, marked as present; sort and doktyp default
    /// to 0 and empty.
    /// </summary>
    private static Media Doc(int id, string name, long sort = 0, string doktyp = "") =>
        new() { Id = id, Name = name, Typ = "D", Doktyp = doktyp, Sortierung = sort, Dateiname = name + ".pdf", Existiert = true };

    /// <summary>Meeting 7 of faction 3: two documents, an attachment, a Tischvorlage, three items stored out of order.</summary>
    private void SeedMeeting()
    {
        using var db = Open();
        // Meeting 7 is filed under the user's faction 3; only item 2 carries Idtop 42 and a
        // Vorlage, document 74.
        db.Termine.Add(new Termin
        {
            Id = 7, Idfraktion = 3, Gremium = "Rat", GesamteUebersicht = "Rat 7", Ort = "Rathaus", Beginn = new DateTime(2026, 3, 5, 18, 0, 0),
            Einladungen = [Doc(70, "Einladung", 1)],
            Niederschriften = [Doc(71, "Niederschrift", 1)],
            Anlagen = [Doc(72, "Anwesenheitsliste")],
            Vorlagen = [Doc(73, "Tischvorlage", 0, "T")],
            Tops =
            [
                new Top { Idsitzung = 103, Topnrtext = "3", Bezeichnung = "Verschiedenes", Sortierung = 3 },
                new Top { Idsitzung = 101, Topnrtext = "1", Bezeichnung = "Eröffnung", Sortierung = 1 },
                new Top { Idsitzung = 102, Idtop = 42, Topnrtext = "2", Bezeichnung = "Haushalt", Sortierung = 2, Vorlage = Doc(74, "Vorlage 12/2026", 0, "T") },
            ],
        });
        db.SaveChanges();
    }

    [Fact]
    public void TheAgendaOfAMeetingComesInOrderWithItsDocuments()
    {
        SeedMeeting();
        using var vm = new TagesordnungViewModel(services, 7);

        // Items come back ordered by Sortierung although stored as 3, 1, 2.
        Assert.Equal(["1", "2", "3"], vm.Tops.Select(t => t.Topnrtext));
        // Invitations and minutes together form Dokumente, while attachments and doktyp T Vorlagen
        // have their own lists.
        Assert.Equal(["Einladung", "Niederschrift"], vm.Dokumente.Select(m => m.Name));
        Assert.Equal(["Anwesenheitsliste"], vm.Anlagen.Select(m => m.Name));
        Assert.Equal(["Tischvorlage"], vm.Tischvorlagen.Select(v => v.Name));
        Assert.Contains(vm.Informations, i => i.Label == "Ort" && i.Value == "Rathaus");

        // The invitation opens with the agenda, the minutes as a protocol, an attachment alone.
        vm.OpenDokumentCommand.Execute(vm.Dokumente[0]);
        vm.OpenDokumentCommand.Execute(vm.Dokumente[1]);
        vm.OpenDokumentCommand.Execute(vm.Anlagen[0]);
        // The invitation is composed under a TO subject with the agenda items as one branch, item
        // 2 holding its Vorlage.
        Assert.StartsWith("TO ", opened.Composed[0].Betreff);
        Assert.Equal(["Documents", "Tagesordnungspunkte"], opened.Composed[0].Anlagen.Select(m => m.Name));
        Assert.Equal(["Vorlage 12/2026"], opened.Composed[0].Anlagen[1].Anlagen.Single(m => m.Name == "2 Haushalt").Anlagen.Select(m => m.Name));
        Assert.StartsWith("Protokoll = ", opened.Composed[1].Betreff);
        // Only the attachment went to the single-media command.
        Assert.Equal("Anwesenheitsliste", opened.Single.Single().Name);
    }

    [Fact]
    public void AnAgendaItemOpensItsProceedingOrItselfOrItsVorlageWithItsAttachments()
    {
        SeedMeeting();
        using (var db = Open())
        {
            var vorlage = Doc(75, "Antrag 3/2026", 0, "T");
            vorlage.Anlagen = [Doc(76, "Lageplan")];
            // Item 1 gets a Vorlage with one attachment, opened later from an item without a
            // proceeding.
            db.Tops.Single(t => t.Idsitzung == 101).Vorlage = vorlage;
            db.SaveChanges();
        }
        using var vm = new TagesordnungViewModel(services, 7);

        // A proceeding not yet downloaded cannot be opened.
        Assert.False(vm.Tops[1].OpenTopCommand.CanExecute(null));
        Assert.True(vm.Tops[2].OpenTopCommand.CanExecute(null));
        // Both Execute calls open a VorgangView tab: item 2's parameter is its idtop 42, and item
        // 3, which has no Idtop, is addressed by its idsitzung 103.
        vm.Tops[1].OpenTopCommand.Execute(null);
        vm.Tops[2].OpenTopCommand.Execute(null);
        Assert.Equal(typeof(VorgangView), tabs[0].Type);
        Assert.Equal(new Dictionary<string, int> { { "idtop", 42 } }, tabs[0].Parameter);
        Assert.Equal(new Dictionary<string, int> { { "idsitzung", 103 } }, tabs[1].Parameter);

        // An item without a proceeding shows its Vorlage first, then the Vorlage's attachments.
        vm.Tops[0].OpenDocumentCommand.Execute(null);
        // The composed document lists the Vorlage first, then its attachment.
        Assert.Equal(["Antrag 3/2026", "Lageplan"], opened.Composed.Single().Anlagen.Select(m => m.Name));
    }

    [Fact]
    public async Task LockingTheAgendaForTheFactionHidesItUntilTheMeetingIsReloaded()
    {
        SeedMeeting();
        services.GetRequiredService<IUserSettingsProvider>().Write("fraktionsadmin", true);
        // Every server call succeeds.
        rim.Handler = (m, a) => Task.FromResult(new ResponseModel { Success = true });
        using var vm = new TagesordnungViewModel(services, 7);
        // Locking needs the admin flag and the user's faction 3 matching the meeting's faction.
        Assert.True(vm.CanLockTo);
        Assert.True(vm.TopsVisible);

        await vm.LockToCommand.ExecuteAsync(null);

        // SetTo is the only server call, with true and the meeting id 7.
        Assert.Equal(["SetTo"], rim.Calls.Select(c => c.Name));
        Assert.Equal([true, 7], rim.Calls[0].Args!);
        Assert.False(vm.TopsVisible);
        Assert.Equal(typeof(RimView), tabs.Single().Type);

        // A TerminUpdatedMessage for meeting 7 reloads the view and brings the items back.
        services.GetRequiredService<IMessenger>().Send(new TerminUpdatedMessage(7));
        Assert.True(vm.TopsVisible);
    }

    [Fact]
    public async Task AFailedLockTellsWhyAndKeepsTheAgenda()
    {
        SeedMeeting();
        // The failure reason is the text the message box shows.
        rim.Handler = (m, a) => Task.FromResult(new ResponseModel { Success = false, Code = 500, FailureReason = "gesperrt" });
        using var vm = new TagesordnungViewModel(services, 7);

        await vm.LockToCommand.ExecuteAsync(null);

        Assert.Equal("gesperrt", messageBox.Calls.Single().Args![0]);
        Assert.True(vm.TopsVisible);
        Assert.Empty(tabs);
    }

    [Fact]
    public void UpdatingTheMeetingFlagsItsDocumentsAndQueuesTheAgendaOnlyOnlineAndIdle()
    {
        SeedMeeting();
        using var vm = new TagesordnungViewModel(services, 7);

        // Still offline: the update stops with the no-connection message.
        vm.AktualisierenCommand.Execute(null);
        Assert.Equal("AlertNoConnectionToServerConnectionDisabled", messageBox.Calls.Single().Args![0]);

        // Only the IsOnline getter answers true; any other call gets false.
        online.Handler = (m, a) => m.Name == "get_IsOnline";
        vm.AktualisierenCommand.Execute(null);
        // The second online run finds the GetToTask of the first still queued and shows the wait
        // message instead.
        vm.AktualisierenCommand.Execute(null);

        Assert.Equal("AlertWaitForUpdateRunning", messageBox.Calls.Last().Args![0]);
        Assert.Equal(3, files.Calls.Count(c => c.Name == "DeleteUnrefFilesOfType"));
        using var db = Open();
        // One GetToTask in total, and all five documents of the meeting, the item's Vorlage 74
        // included, are flagged ForceUpdate.
        Assert.Equal([TaskType.GetToTask], db.RichTasks.Select(t => t.Type));
        Assert.Equal([70, 71, 72, 73, 74], db.Medias.Where(m => m.ForceUpdate).Select(m => m.Id).OrderBy(i => i));
    }

    [Theory]
    [InlineData(3, false, false)]
    [InlineData(4, true, false)]
    public void OnlyAnAdminOfTheMeetingsFactionMayLockIt(int idfraktion, bool admin, bool canLock)
    {
        SeedMeeting();
        var settings = services.GetRequiredService<IUserSettingsProvider>();
        settings.Write("idfraktion", idfraktion);
        settings.Write("fraktionsadmin", admin);
        using var vm = new TagesordnungViewModel(services, 7);
        Assert.Equal(canLock, vm.CanLockTo);
    }

    [Fact]
    public async Task SavingAPrivateAndASharedNoteQueuesBothAndShowsOnTheItemBesideEachColleaguesLatestNote()
    {
        SeedMeeting();
        using (var seed = Open())
        {
            // A colleague in the faction changed their shared note on the item once.
            seed.Koerperschaften.AddRange(new Koerperschaft { Id = 11, GesamteBezeichnung = "Ich", IdFraktion = 3 }, new Koerperschaft { Id = 12, GesamteBezeichnung = "Kollegin", IdFraktion = 3 });
            // Two versions of the colleague's shared note on item 42; only neu, the one changed
            // later, should show.
            seed.Annotations.AddRange(
                new Annotation { Typherkunft = 505, Idherkunft = 42, Idfraktion = 3, Erstelltvonid = 12, Anzeigen = true, Notiz = "alt", Erstelltam = new DateTime(2020, 1, 1), Geaendertam = new DateTime(2020, 1, 2) },
                new Annotation { Typherkunft = 505, Idherkunft = 42, Idfraktion = 3, Erstelltvonid = 12, Anzeigen = true, Notiz = "neu", Erstelltam = new DateTime(2020, 1, 1), Geaendertam = new DateTime(2020, 1, 3) });
            seed.SaveChanges();
        }
        using var agenda = new TagesordnungViewModel(services, 7);
        var item = agenda.Tops.Single(t => t.Topnrtext == "2");
        // 505 is the origin type and 42 the origin id the colleague's notes use.
        var dialog = new AnnotationDialogViewModel(services, 505, 42);

        dialog.PrivateNote = "nur für mich";
        // Each unfocus saves the note just edited; offline, each save also queues a commit task.
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);
        dialog.SharedNote = "für die Fraktion";
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);
        dialog.CloseWindowCommand.Execute(null);
        await item.LoadNotizenCommand.ExecuteAsync(null);

        // The user's own shared note comes first, then only the colleague's latest note.
        Assert.Equal(["für die Fraktion", "neu"], dialog.FactionAnnotations.Select(a => a.Notiz));
        using var db = Open();
        // The idrich of each queued CommitAnnotationTask must match the user's two notes, one task
        // per note.
        var queued = db.RichTasks.AsEnumerable().Where(t => t.Type == TaskType.CommitAnnotationTask).Select(t => (string)t.Parameters["idrich"]).ToList();
        Assert.Equal(db.Annotations.Where(a => a.Erstelltvonid == 11).Select(a => a.Idrich).OrderBy(i => i), queued.OrderBy(i => i));
        Assert.Equal(2, queued.Count);
        // The shared note takes the user's faction 3.
        Assert.Equal(3, db.Annotations.Single(a => a.Notiz == "für die Fraktion").Idfraktion);
        Assert.Equal("nur für mich", item.Notiz);
        // The item shows the private text, and its icon combines Note with Channel for the faction
        // note.
        Assert.Equal(NotizIcon.Note | NotizIcon.Channel, item.NotizIcon);
    }

    [Fact]
    public async Task AfterEditingOneNoteEmptyingTheOtherDeletesItAndQueuesTheDelete()
    {
        // No meeting is seeded: notes need only the origin type and id.
        var dialog = new AnnotationDialogViewModel(services, 505, 42);
        dialog.SharedNote = "für die Fraktion";
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);
        dialog.PrivateNote = "weg damit";
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);
        dialog.SharedNote = "für alle";
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);

        dialog.PrivateNote = "  ";
        // A note of blanks counts as empty and deletes the private note.
        await dialog.TextBoxUnfocusedCommand.ExecuteAsync(null);

        using var db = Open();
        Assert.Equal(["für alle"], db.Annotations.Select(a => a.Notiz));
        // Only two commit tasks: saving the already queued shared note again adds no third, and
        // the blank private note adds a delete task.
        Assert.Equal([TaskType.CommitAnnotationTask, TaskType.CommitAnnotationTask, TaskType.DeleteAnnotationTask], db.RichTasks.OrderBy(t => t.Id).Select(t => t.Type));
        // A new dialog reads the database and finds no private note.
        Assert.Equal("", new AnnotationDialogViewModel(services, 505, 42).PrivateNote);
    }

    [Fact]
    public void AStoredDocumentOpensAloneAndAnInvitationShowsItsFirstDocumentUnderItsAgenda()
    {
        SeedMeeting();
        // Two pages, the second holding Haushalt; every stored PDF reads as these bytes.
        StoreFiles(Pdf("Einladung zur Sitzung", "Haushalt 2026"));
        using var agenda = new TagesordnungViewModel(services, 7);
        // The meeting screen hands its documents to the media commands, which open the tabs.
        agenda.OpenDokumentCommand.Execute(agenda.Anlagen[0]);
        agenda.OpenDokumentCommand.Execute(agenda.Dokumente[0]);
        // The real MediaCommands turn the collected media into OpenNewTabMessages, caught in tabs.
        var commands = new MediaCommands(services);
        commands.OpenSingleMediaCommand.Execute(opened.Single[0]);
        commands.OpenComposedMediaCommand.Execute(opened.Composed[0]);

        using var single = new DokumentViewModel(services, (Media)tabs[0].Parameter!);
        // Two pages because every PDF reads as the same two-page file; a media opened alone has no
        // bookmarks.
        Assert.Equal(("Anwesenheitsliste", 2), (single.CurrentMedia!.Name, single.PageCount));
        Assert.Empty(single.Bookmarks);

        using var invitation = new DokumentViewModel(services, (Media)tabs[1].Parameter!);
        Assert.Equal($"Media composed=TO {agenda.Dokumente[0].MediaId} Einladung", tabs[1].Tag);
        Assert.Equal("Einladung", invitation.CurrentMedia!.Name);
        // The bookmarks mirror the composed tree: the two branches, and under item 2 its Vorlage.
        Assert.Equal(["Documents", "Tagesordnungspunkte"], invitation.Bookmarks.Select(b => b.Title));
        Assert.Equal(["Vorlage 12/2026"], invitation.Bookmarks[1].Children.Single(b => b.Title == "2 Haushalt").Children.Select(b => b.Title));
        // The lower-case search text finds the capitalised word on page 2.
        invitation.SearchText = "haushalt";
        invitation.SearchCommand.Execute(null);
        invitation.OpenSearchResultCommand.Execute(invitation.SearchResults.Single());
        Assert.Equal(2, invitation.CurrentPageNumber);
    }

    [Fact]
    public void AProtectedDocumentOpensOnlyWithItsPasswordEvenOneGivenBeforeTheDownloadWhichTheSearchThenUses()
    {
        using (var db = Open())
        {
            // Marked as password protected, while its file is not stored yet.
            db.Medias.Add(new Media { Id = 95, Typ = "D", Name = "Personalsache", Dateiname = "p.pdf", PdfPasswordProtection = true });
            db.SaveChanges();
        }
        var protectedPdf = PdfReader.Open(new MemoryStream(Pdf("Vertraulich")), PdfDocumentOpenMode.Modify);
        // PdfSharp encrypts the one-page PDF with this user password when saving.
        protectedPdf.SecuritySettings.UserPassword = "geheim";
        var stored = new MemoryStream();
        protectedPdf.Save(stored);
        var media = services.GetRequiredService<IMediaProvider>().GetMedia(95, "D");
        // Before the download the password cannot be checked; once the file is there it is refused.
        using (var early = new DokumentViewModel(services, media))
        {
            early.Password = "falsch";
            early.SubmitPasswordCommand.Execute(null);
        }
        StoreFiles(stored.ToArray());
        using var vm = new DokumentViewModel(services, media);
        Assert.Equal(DokumentViewMode.Passwort, vm.ViewMode);
        // The message comes from checking the password given before the download, now that the
        // file exists.
        Assert.Equal("PasswordIncorrectLong", messageBox.Calls.Single().Args![0]);

        vm.Password = "geheim";
        // The right password switches to the document view, and the search then reads the
        // protected file with it.
        vm.SubmitPasswordCommand.Execute(null);
        vm.SearchText = "vertraulich";
        vm.SearchCommand.Execute(null);
        Assert.Equal((DokumentViewMode.Dokument, 1), (vm.ViewMode, vm.PageCount));
        // The search finds the word on the only page.
        Assert.Equal(1, vm.SearchResults.Single().SearchResults.PageNumber);
    }

    [Fact]
    public void AProceedingShowsItsBeratungsfolgeWithTheResolution()
    {
        SeedMeeting();
        StoreFiles(Pdf("Haushalt 2026"));
        using (var db = Open())
        {
            // A doktyp B resolution with one attachment, given to the Rat meeting.
            var beschluss = Doc(81, "Beschluss", 0, "B");
            beschluss.Anlagen = [Doc(82, "Abstimmungsliste")];
            var vorlage = Doc(80, "Vorlage 12/2026", 0, "T");
            // The only non-PDF: StoreFiles answers its reads with zip header bytes.
            vorlage.Anlagen = [new Media { Id = 83, Typ = "D", Name = "Kostenplan", Dateiname = "Kostenplan.xlsx", Existiert = true }];
            // The item's GuidVorgang links it to proceeding v42.
            db.Tops.Single(t => t.Idtop == 42).GuidVorgang = "v42";
            db.Vorgaenge.Add(new Vorgang
            {
                Guid = "v42", Idtop = 42, Betreff = "Haushalt 2026", Federfuehrung = "Kämmerei",
                Vorlage = vorlage,
                Beratungsfolge =
                [
                    new Beratung { Idtermin = 8, Termin = new DateTime(2026, 4, 1), Gremium = "Rat", Abstimmung = "einstimmig", Beschluss = beschluss },
                    new Beratung { Idtermin = 7, Termin = new DateTime(2026, 3, 5), Gremium = "Finanzausschuss", Abstimmung = "vertagt" },
                ],
            });
            db.SaveChanges();
        }
        using var vm = new VorgangViewModel(services, 42, null, null);

        Assert.Equal("Haushalt 2026", vm.Titel);
        Assert.Equal(["Vorlage 12/2026"], vm.Vorlagen.Select(v => v.Name));
        // Sorted by meeting date: the earlier Finanzausschuss meeting comes first although seeded
        // second.
        Assert.Equal(["Finanzausschuss", "Rat"], vm.Beratungsfolge.Select(b => b.Gremium));
        Assert.Null(vm.Beratungsfolge[0].Beschluss);
        Assert.Equal("(Beschlusstext mit einer Anlage)", vm.Beratungsfolge[1].Hint);

        vm.OpenBeschlussCommand.Execute(vm.Beratungsfolge[1]);
        vm.OpenAllCommand.Execute(null);
        Assert.Equal(["Beschluss", "Abstimmungsliste"], opened.Composed[0].Anlagen.Select(m => m.Name));
        // Open all puts the Vorlage with its attachment first, then the resolution with its
        // attachment.
        Assert.Equal(["Vorlage 12/2026", "Kostenplan", "Beschluss", "Abstimmungsliste"], opened.Composed[1].Anlagen.Select(m => m.Name));

        // The agenda item shows the proceeding within its meeting; "open all" is another tab.
        using var agenda = new TagesordnungViewModel(services, 7);
        // Item 2's document becomes Composed[2]; it and Composed[1] open in two tabs whose tags
        // differ.
        agenda.Tops[1].OpenDocumentCommand.Execute(null);
        var commands = new MediaCommands(services);
        commands.OpenComposedMediaCommand.Execute(opened.Composed[2]);
        commands.OpenComposedMediaCommand.Execute(opened.Composed[1]);
        Assert.NotEqual(tabs[0].Tag, tabs[1].Tag);
        // The spreadsheet is no PDF: the tab shows the Vorlage and hands the spreadsheet on to be opened or saved.
        using var item = new DokumentViewModel(services, (Media)tabs[0].Parameter!);
        Assert.Equal(["Vorlage 12/2026", "Kostenplan"], item.Bookmarks.Select(b => b.Title));
        item.OpenBookmarkCommand.Execute(item.Bookmarks[1]);
        // The current document stays the Vorlage; the spreadsheet goes to the single-media
        // command.
        Assert.Equal(("Vorlage 12/2026", "Kostenplan"), (item.CurrentMedia!.Name, opened.Single.Single().Name));
    }

    [Fact]
    public void AFactionItemOpensByItsItsitzungAndTakesNotesInTheDialog()
    {
        using (var db = Open())
        {
            db.Tops.Add(new Top { Iditsitzung = 9, Topnrtext = "F1", Bezeichnung = "Fraktionspunkt", Anlage = Doc(90, "Antrag") });
            db.SaveChanges();
        }
        // Addressed only by Iditsitzung 9, with the idtop and the middle argument null.
        using var vm = new VorgangViewModel(services, null, null, 9);

        Assert.Equal("Fraktionspunkt", vm.Titel);
        Assert.Equal(["Antrag"], vm.Dokumente.Select(m => m.Name));
        vm.OpenNotizenCommand.Execute(null);
        // The notes dialog is asked for origin type 205 and id 9.
        Assert.Contains((205, 9), AnnotationDialog.Shown);
    }

    [Fact]
    public async Task AnUploadedFileIsStoredFiledUnderItsMeetingAndQueuedForTheIndex()
    {
        SeedMeeting();
        string file = Path.Combine(dir, "Bericht.pdf");
        // The chosen file lies in the test folder and is deleted with it.
        File.WriteAllText(file, "%PDF-1.4 Bericht");
        // The dialog confirms and hands back the written file; other members answer null.
        fileDialog.Handler = (m, a) => m.Name == "ShowDialog" ? true : m.Name == "get_File" ? new ChosenFile(file) : null;
        // Every server call answers with file 77 filed under origin 7, type 100.
        rim.Handler = (m, a) => Task.FromResult(new GetAktenModel { Id = 77, Bezeichnung = "Bericht.pdf", Idherkunft = 7, Typherkunft = 100 });
        var updates = new List<AkteUpdateMessage>();
        // Collects the AkteUpdateMessages sent during the upload.
        services.GetRequiredService<IMessenger>().Register<AkteUpdateMessage>(updates, (_, m) => updates.Add(m));

        await new CommonAkteComands(services).UploadAkte(new CommonAkteComands.AkteUploadParameters(7, 100));

        Assert.Equal([7, 100], rim.Calls.Single(c => c.Name == "UploadAkte").Args![..2]);
        // The server's id 77 names the stored RIM document, and the file's bytes are written
        // unchanged.
        Assert.Equal(["RIM", 77, "%PDF-1.4 Bericht"u8.ToArray()], files.Calls.Single(c => c.Name == "WriteDocument").Args!);
        var akte = Assert.Single(services.GetRequiredService<IAkteProvider>().GetTerminAkten());
        Assert.Equal((7, "Bericht.pdf"), (akte.Termin.Id, akte.Media.Name));
        using var db = Open();
        // The upload queues a text index task for the new file.
        Assert.Equal([TaskType.CreateTextindexTask], db.RichTasks.Select(t => t.Type));
        Assert.Equal((7, 100), (updates.Single().IdHerkunft, updates.Single().TypHerkunft));
    }

    private sealed record ChosenFile(string Path) : IDialogFile
    {
        public string GetFullName() => Path;
    }

    private sealed class DbFactory(MeetingsTests t) : IDbContextFactory<RichDbContextBase>
    {
        /// <summary>
        /// Each context opens on this test's folder and key, so providers and test share one file.
        /// </summary>
        public RichDbContextBase CreateDbContext() => t.Open();
    }

    private sealed class KeyStrings : IStringsProvider
    {
        public string GetString(string key) => key;
        /// <summary>
        /// Replaces the placeholder inside the key text itself.
        /// </summary>
        public string GetString(string key, string placeholder, string substitution) => key.Replace(placeholder, substitution);
        public string GetString(string key, Dictionary<string, string> substitutions) => key;
        // The upload limit (MB) is parsed as a number.
        public string GetRimString(string key) => key == "akten.upload.filesize" ? "20" : key;
        public string GetRimString(string key, Dictionary<string, string> properties) => key;
        public bool GetRimBool(string key) => false;
    }

    private sealed class MediaCommandsDouble : IMediaCommands
    {
        public List<Media> Single { get; } = [];
        public List<Media> Composed { get; } = [];
        /// <summary>
        /// Each get builds a new command whose action only appends the media.
        /// </summary>
        public IRelayCommand<Media> OpenSingleMediaCommand => new RelayCommand<Media>(m => Single.Add(m!));
        public IRelayCommand<Media> OpenComposedMediaCommand => new RelayCommand<Media>(m => Composed.Add(m!));
    }
}

/// <summary>Records every call on an interface and answers with the handler (default: default values).</summary>
public class Fake<T> : DispatchProxy where T : class
{
    public T Proxy { get; private set; } = null!;
    public List<(string Name, object?[]? Args)> Calls { get; } = [];
    public Func<MethodInfo, object?[]?, object?> Handler { get; set; } = (m, a) => DefaultOf(m.ReturnType);

    public static Fake<T> Create()
    {
        // DispatchProxy.Create returns an object of a generated Fake<T> subclass that implements
        // T; the cast through object reaches the recording state, and Proxy keeps the same object
        // typed as T.
        var proxy = DispatchProxy.Create<T, Fake<T>>();
        var fake = (Fake<T>)(object)proxy;
        fake.Proxy = proxy;
        return fake;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // Property accessors are recorded under get_ names, which the online handler relies on.
        Calls.Add((method!.Name, args));
        return Handler(method, args);
    }

    /// <summary>
    /// void gives null, Task a completed task and value types their default; Task&lt;TResult&gt;
    /// and other reference types get null, so tests whose path awaits such a method set Handler
    /// first.
    /// </summary>
    private static object? DefaultOf(Type type) =>
        type == typeof(void) ? null
        : type == typeof(Task) ? Task.CompletedTask
        : type.IsValueType ? Activator.CreateInstance(type) : null;
}
