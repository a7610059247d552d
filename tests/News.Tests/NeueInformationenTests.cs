/*
 * Tests for NeueInformationenViewModel and the new-information provider against a seeded local
 * database and a server that answers the set-new-items route with an empty array. Each test builds
 * the view model over the environment's services with IMediaCommands swapped for a recorder, then
 * runs LoadNewInformationsCommand before acting. The tests check grouping and header texts, the
 * read and unfiled counts, and that filing a document posts it. They also check that opening a
 * document records it and marks it read locally and on the server, or only locally with a change
 * message once the server is gone.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using Xunit;

namespace News.Tests;

public class NeueInformationenTests
{
    /// <summary>
    /// Tests read the posted body back through Single with this route.
    /// </summary>
    private const string SetRoute = "POST /webservice/apps/setNewItems";

    /// <summary>
    /// Each read of OpenSingleMediaCommand builds a new command, but every one adds to the same
    /// Opened list; the composed command throws, so any test that reaches it fails.
    /// </summary>
    private sealed class OpenedMedia : IMediaCommands
    {
        public List<Media> Opened { get; } = [];
        public IRelayCommand<Media> OpenSingleMediaCommand => new RelayCommand<Media>(m => Opened.Add(m!));
        public IRelayCommand<Media> OpenComposedMediaCommand => throw new NotSupportedException();
    }

    /// <summary>
    /// Meeting 1 has an invitation (E), a protocol (N) and an already filed invitation; meeting 2
    /// is later and has a second invitation.
    /// </summary>
    private static TestEnvironment Seeded()
    {
        var env = new TestEnvironment("25.1.0");
        using var db = env.Db();
        db.Termine.AddRange(new Termin { Id = 1, GesamteUebersicht = "Rat", Beginn = new DateTime(2026, 3, 1) },
                            new Termin { Id = 2, GesamteUebersicht = "Bauausschuss", Beginn = new DateTime(2026, 4, 1) });
        db.Medias.AddRange(new Media { Id = 100, Typ = "D", Doktyp = "E", Idherkunft = 1, Name = "Einladung Rat" },
                           new Media { Id = 101, Typ = "D", Doktyp = "N", Idherkunft = 1, Name = "Niederschrift Rat" },
                           new Media { Id = 102, Typ = "D", Doktyp = "E", Idherkunft = 1, Name = "Abgelegt" },
                           new Media { Id = 103, Typ = "D", Doktyp = "E", Idherkunft = 2, Name = "Einladung Bau" });
        // Ids match the media above. Item 101 is read and 102 is filed, so three items are unread
        // and two are neither read nor filed, which matches the counts 3 and 2 asserted later.
        db.NewInformationItems.AddRange(new NewInformationItem { Id = 100, Typ = "D", Doktyp = "E" },
                                        new NewInformationItem { Id = 101, Typ = "D", Doktyp = "N", Gelesen = true },
                                        new NewInformationItem { Id = 102, Typ = "D", Doktyp = "E", Ablage = true },
                                        new NewInformationItem { Id = 103, Typ = "D", Doktyp = "E" });
        db.SaveChanges();
        // An empty array as the reply lets every post to the route succeed.
        env.Server.On(SetRoute, Array.Empty<object>());
        return env;
    }

    [Fact]
    public async Task MeetingItems_AreGroupedNewestMeetingFirst_AndFilingSendsThemToTheServer()
    {
        var opened = new OpenedMedia();
        using var env = Seeded();
        var vm = new NeueInformationenViewModel(new WithMediaCommands(env.Services, opened));
        await vm.LoadNewInformationsCommand.ExecuteAsync(null);

        // Media 103 belongs to the April meeting, so it comes before 100 from March; filed 102 is
        // not listed, and 101 has Doktyp N, so it goes to Niederschriften instead.
        Assert.Equal(["Einladung Bau", "Einladung Rat"], vm.Einladungen.Select(e => e.Name));
        // The meeting text is built from GesamteUebersicht plus the start date in dd.MM.yyyy form.
        Assert.Equal("Rat (01.03.2026)", vm.Einladungen[1].Termin);
        Assert.Equal(["Niederschrift Rat"], vm.Niederschriften.Select(n => n.Name));
        Assert.Empty(vm.Vorlagen);
        Assert.Equal("2 EINLADUNGEN SORTIERTNACHTERMIN", vm.EinladungenHeaderText);
        Assert.Equal("1 NIEDERSCHRIFT", vm.NiederschriftenHeaderText);
        Assert.Equal(3, env.Get<INewInformationProvider>().GetNewInformationCount(false));
        Assert.Equal(2, env.Get<INewInformationProvider>().GetNewInformationCount(true));

        // Index 1 is "Einladung Rat", media 100, after the newest-first sort.
        vm.Einladungen[1].Ablage = true;
        vm.RemoveCommand.Execute(null);
        // Remove reloads the lists in the background.
        for (int i = 0; i < 100 && vm.Einladungen.Count != 1; i++) await Task.Delay(100);

        Assert.Equal(["Einladung Bau"], vm.Einladungen.Select(e => e.Name));
        // Single checks that there is exactly one call on the route and exactly one item in
        // newItems.
        var sent = env.Server.Single(SetRoute).Json["newItems"]!.Single();
        Assert.Equal(100, (int)sent["id"]!);
        Assert.True((bool)sent["ablage"]!);
    }

    [Fact]
    public async Task OpeningAnUnreadDocument_OpensItAndMarksItRead()
    {
        var opened = new OpenedMedia();
        using var env = Seeded();
        var vm = new NeueInformationenViewModel(new WithMediaCommands(env.Services, opened));
        await vm.LoadNewInformationsCommand.ExecuteAsync(null);
        // No reload on the change message, which would still run when the database is removed.
        vm.Dispose();

        // Index 0 is "Einladung Bau", media 103.
        await vm.Einladungen[0].OpenDocumentCommand.ExecuteAsync(null);

        Assert.Equal(103, opened.Opened.Single().Id);
        using var db = env.Db();
        Assert.True(db.NewInformationItems.Single(n => n.Id == 103).Gelesen);
        // In this body gelesen is the string "1", while the filing test reads ablage as a boolean.
        Assert.Equal("1", (string)env.Server.Single(SetRoute).Json["newItems"]![0]!["gelesen"]!);
    }

    [Fact]
    public async Task OpeningADocumentOffline_MarksItReadHere_AndRefreshesTheLists()
    {
        using var env = Seeded();
        var vm = new NeueInformationenViewModel(new WithMediaCommands(env.Services, new OpenedMedia()));
        await vm.LoadNewInformationsCommand.ExecuteAsync(null);
        vm.Dispose();
        bool changed = false;
        // Any NeueInformationenChangedMessage sets the flag, with this test instance as the
        // recipient.
        env.Get<IMessenger>().Register<NeueInformationenChangedMessage>(this, (r, m) => changed = true);
        // Disposing the server makes the post fail; the read flag must still be stored locally and
        // the message still sent.
        env.Server.Dispose();

        await vm.Einladungen[0].OpenDocumentCommand.ExecuteAsync(null);

        using var db = env.Db();
        Assert.True(db.NewInformationItems.Single(n => n.Id == 103).Gelesen);
        Assert.True(changed);
    }

    /// <summary>The program's MediaCommands opens tabs (WPF); here it records what was opened.</summary>
    private sealed class WithMediaCommands(IServiceProvider inner, IMediaCommands commands) : IServiceProvider
    {
        /// <summary>
        /// Only IMediaCommands goes to the recorder; every other service request goes on to the
        /// environment.
        /// </summary>
        public object? GetService(Type serviceType) => serviceType == typeof(IMediaCommands) ? commands : inner.GetService(serviceType);
    }
}
