/*
 * Seeds a migrated temporary database with favourites, notes, groups and files of user 42 and of
 * another user, then builds the settings view model over real settings and database providers, a
 * loopback HTTP server and message boxes that record their text. Dependencies the delete path
 * never touches are DispatchProxy objects that throw on any call, so a new call into one fails the
 * test by its method name. Run waits for the server's message to reach a message box before
 * asserting, because the commands finish their work in the background. The last two tests instead
 * check what holds as soon as the command's own task ends.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient;
using RimHttpClientTests;
using System.Reflection;
using Xunit;

namespace Main.Tests;

/// <summary>
/// The settings screen's "delete" commands: the server is asked first, then the local rows of
/// that kind (and only the user's own ones) go.
/// </summary>
public sealed class DeletePrivateDataTests : IDisposable
{
    /// <summary>
    /// The current user's id: seeded rows owned by 42 are the ones the commands may delete, while
    /// rows of user 43 must stay.
    /// </summary>
    private const int Me = 42;
    private readonly TempDatabase database = new();
    private readonly LoopbackServer server = new();
    private readonly List<string> shown = [];
    private readonly SettingsViewModel viewModel;
    private readonly IUserSettingsProvider userSettings;

    public DeletePrivateDataTests()
    {
        using (var db = database.CreateDbContext())
        {
            db.FavoritesCollections.Add(new FavoritesCollection { Id = 1, Name = "Haushalt", IdOwner = Me });
            db.FavoritesItems.Add(new FavoritesItem { Id = 1, IdCollection = 1, TypHerkunft = 1, IdHerkunft = 7 });
            // Four notes: 1 and 2 are the user's private ones (no faction, or faction -1), 3 is
            // the user's faction note and 4 belongs to user 43, so deleting notes must leave 3 and
            // 4.
            db.Annotations.AddRange(
                new Annotation { Idherkunft = 1, Erstelltvonid = Me, Idfraktion = null },
                new Annotation { Idherkunft = 2, Erstelltvonid = Me, Idfraktion = -1 },
                new Annotation { Idherkunft = 3, Erstelltvonid = Me, Idfraktion = 5 },
                new Annotation { Idherkunft = 4, Erstelltvonid = 43, Idfraktion = null });
            // Group 1 has faction -1 and group 2 faction 5; deleting groups must leave only group
            // 2.
            db.Gruppen.AddRange(new Gruppe { Id = 1, Name = "Eigene", IdFraktion = -1 }, new Gruppe { Id = 2, Name = "Fraktion", IdFraktion = 5 });
            // Deleting files removes only media 1, the user's RIM file: media 2 has another owner
            // and media 3 has type D, so [2, 3] remain.
            db.Medias.AddRange(
                new Media { MediaId = 1, Id = 1, Typ = "RIM", IdBesitzer = Me },
                new Media { MediaId = 2, Id = 2, Typ = "RIM", IdBesitzer = 43 },
                new Media { MediaId = 3, Id = 3, Typ = "D", IdBesitzer = Me });
            db.SaveChanges();
        }

        var services = new ServiceCollection()
            .AddSingleton<IDbContextFactory<RichDbContextBase>>(database)
            .AddSingleton<ZendeNoSettingsProvider>(new MemorySettings())
            .AddSingleton<IUserSettingsProvider, UserSettingsProvider>()
            .AddSingleton<IStringsProvider>(new Strings())
            .AddSingleton<IMessageBoxService>(new Boxes(shown))
            .AddSingleton(DispatchProxy.Create<IAkteProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<IGruppenProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<IFavoritenProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<ITenantProvider, Unused>())
            .AddSingleton<IOnlineStatusService>(new Online())
            .AddSingleton(DispatchProxy.Create<ITenantRimDataService, Unused>())
            .AddSingleton(DispatchProxy.Create<ZendeNoTaskProvider, Unused>())
            .AddSingleton<IRimHttpClient>(server.Client())
            .AddSingleton(DispatchProxy.Create<IUpdateInteractor, Unused>())
            .AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None)
            .AddSingleton(DispatchProxy.Create<IDocumentsProvider, Unused>())
            .AddSingleton<IDispatcherService>(new Dispatcher())
            .AddSingleton<IMessenger>(new WeakReferenceMessenger())
            .BuildServiceProvider();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        // Written before the view model is built; the ownership checks in the assertions depend on
        // this id matching IdOwner, Erstelltvonid and IdBesitzer 42.
        userSettings.Write("userid", Me);
        viewModel = new SettingsViewModel(services);
    }

    public void Dispose()
    {
        server.Dispose();
        database.Dispose();
    }

    private async Task Run(Func<Task> command, bool success)
    {
        // Every call of Run registers the same reply and only success varies; dateFavorites is the
        // value the favourites test expects back under persDatenGeloeschtAmFavorites.
        server.On("POST /webservice/apps/deletePrivateData", new { success, msg = "Antwort", dateFavorites = "2026-12-01T10:00:00", dateAnnotations = "2026-12-01T10:00:00", dateGroups = "2026-12-01T10:00:00", dateAkten = "2026-12-01T10:00:00" });
        await command();
        // The command hands its work to the thread pool; the server's message is its last step.
        for (int i = 0; i < 200 && !shown.Contains("Antwort"); i++) await Task.Delay(50);
        Assert.Contains("Antwort", shown);
    }

    private List<int> Ids<T>(Func<RichDbContextBase, IQueryable<T>> set, Func<T, int> id)
    {
        using var db = database.CreateDbContext();
        // A fresh context per call reads only what the command committed; ids are projected in
        // memory and sorted ascending, so the assertions compare fixed lists.
        return set(db).AsEnumerable().Select(id).Order().ToList();
    }

    [Fact]
    public async Task DeletingFavouritesEmptiesBothFavouriteTables()
    {
        await Run(() => viewModel.DeleteFavoritenCommand.ExecuteAsync(null), success: true);

        // The request body names only the kind of data being deleted.
        Assert.Equal("{\"favorites\":true}", server.Single("POST /webservice/apps/deletePrivateData").Text);
        Assert.Empty(Ids(db => db.FavoritesItems, f => f.Id));
        Assert.Empty(Ids(db => db.FavoritesCollections, f => f.Id));
        // The stored date is the server's dateFavorites text read back as a DateTime.
        Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), userSettings.ReadDateTime("persDatenGeloeschtAmFavorites"));
    }

    [Fact]
    public async Task DeletingNotesRemovesOnlyOwnPrivateNotes()
    {
        await Run(() => viewModel.DeleteNotizenCommand.ExecuteAsync(null), success: true);
        Assert.Equal([3, 4], Ids(db => db.Annotations, a => a.Idherkunft));
    }

    [Fact]
    public async Task DeletingGroupsRemovesOnlyOwnGroups()
    {
        await Run(() => viewModel.DeleteGruppenCommand.ExecuteAsync(null), success: true);
        Assert.Equal([2], Ids(db => db.Gruppen, g => g.Id));
    }

    [Fact]
    public async Task DeletingFilesRemovesOnlyOwnFiles()
    {
        await Run(() => viewModel.DeleteAktenCommand.ExecuteAsync(null), success: true);
        Assert.Equal([2, 3], Ids(db => db.Medias, m => m.MediaId));
    }

    [Fact]
    public async Task WhenTheServerRefusesNothingLocalIsDeleted()
    {
        await Run(() => viewModel.DeleteFavoritenCommand.ExecuteAsync(null), success: false);
        // With success false the local item stays and the deletion date is never written, which
        // reads back as default(DateTime).
        Assert.Equal([1], Ids(db => db.FavoritesItems, f => f.Id));
        Assert.Equal(default, userSettings.ReadDateTime("persDatenGeloeschtAmFavorites"));
    }

    [Fact]
    public async Task TheCommandEndsOnlyAfterTheServerAnswerIsShown()
    {
        // This reply carries no date fields and arrives after 300 ms; there is no polling here, so
        // the message must already be shown when ExecuteAsync returns.
        server.On("POST /webservice/apps/deletePrivateData", _ => new Reply(200, "{\"success\":true,\"msg\":\"Antwort\"}", DelayMs: 300));
        await viewModel.DeleteNotizenCommand.ExecuteAsync(null);
        Assert.Contains("Antwort", shown);
        Assert.Equal([3, 4], Ids(db => db.Annotations, a => a.Idherkunft));
    }

    [Fact]
    public async Task WhenTheServerFailsTheCommandEndsQuietlyAndNothingLocalIsDeleted()
    {
        // On HTTP 500 the command must return without throwing and both favourites tables keep
        // their rows; no message is asserted.
        server.On("POST /webservice/apps/deletePrivateData", new { success = false }, 500);
        await viewModel.DeleteFavoritenCommand.ExecuteAsync(null);
        Assert.Equal([1], Ids(db => db.FavoritesItems, f => f.Id));
        Assert.Equal([1], Ids(db => db.FavoritesCollections, f => f.Id));
    }
}
