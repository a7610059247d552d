/*
 * Tests for the news provider and NewsUebersichtViewModel against a seeded local database and a
 * fake server, with the server version string passed to TestEnvironment. Marking an item read must
 * store the flag locally and PATCH it to the news route. At 23.4.0 the flag stays local with no
 * call at all. With a failing server the call is made and the flag is still kept locally. The
 * overview tests check category nesting, empty-category filtering and archive splitting per
 * version, and that toggling read rebuilds the category list.
 */
using QUANOLIO_RICH;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using RimHttpClientTests;
using Xunit;

namespace News.Tests;

public class NewsTests
{
    private const string NewsRoute = "PATCH /webservice/apps/news";

    /// <summary>
    /// All times are relative to DateTime.Now: valid from yesterday to 30 days ahead, status 5,
    /// archived 10 days ahead unless archivierenAb is given, for example Now minus one day for an
    /// already archived item.
    /// </summary>
    private static NewsItem Item(int id, string betreff, int status = 5, DateTime? archivierenAb = null) => new()
    {
        Id = id, Betreff = betreff, IdStatus = status, Erstelltam = DateTime.Now,
        GueltigVon = DateTime.Now.AddDays(-1), GueltigBis = DateTime.Now.AddDays(30),
        ArchivierenAb = archivierenAb ?? DateTime.Now.AddDays(10)
    };

    /// <summary>
    /// News items reach the database through each category's News collection; no separate item set
    /// is filled.
    /// </summary>
    private static void Seed(TestEnvironment env, params NewsKategorie[] kategorien)
    {
        using var db = env.Db();
        db.NewsKategorien.AddRange(kategorien);
        db.SaveChanges();
    }

    [Fact]
    public async Task NewsMarkedRead_IsStoredAndSentToTheServer()
    {
        using var env = new TestEnvironment("24.1.0");
        // The reply echoes the item and flag being sent.
        env.Server.On(NewsRoute, new[] { new { id = 3, gelesen = true } });
        Seed(env, new NewsKategorie { Id = 1, Typ = "NW", Bezeichnung = "Rat", News = [Item(3, "Sitzung")] });

        await env.Get<INewsProvider>().SetGelesen(3, true);

        using (var db = env.Db()) Assert.True(db.NewsItems.Single(n => n.Id == 3).Gelesen);
        var body = env.Server.Single(NewsRoute).Json;
        Assert.Equal(3, (int)body[0]!["id"]!);
        Assert.True((bool)body[0]!["gelesen"]!);
        // The only NW item is now read, so no unread items remain in that type.
        Assert.Equal(0, env.Get<INewsProvider>().GetUnreadCount("NW"));
    }

    [Fact]
    public async Task ReadStatus_StaysLocal_BeforeIncrementalNews_AndWhenTheServerFails()
    {
        using var old = new TestEnvironment("23.4.0");
        Seed(old, new NewsKategorie { Id = 1, Typ = "NW", Bezeichnung = "Rat", News = [Item(3, "Sitzung")] });
        await old.Get<INewsProvider>().SetGelesen(3, true);
        // At 23.4.0 the flag is stored without any server call.
        Assert.Empty(old.Server.Calls);

        using var env = new TestEnvironment("25.1.0");
        // A 500 with an HTML body; the local flag must survive it.
        env.Server.On(NewsRoute, _ => new Reply(500, "<html>Fehler</html>"));
        Seed(env, new NewsKategorie { Id = 1, Typ = "NW", Bezeichnung = "Rat", News = [Item(3, "Sitzung")] });
        await env.Get<INewsProvider>().SetGelesen(3, true);
        Assert.NotEmpty(env.Server.Calls);
        using var db = env.Db();
        Assert.True(db.NewsItems.Single(n => n.Id == 3).Gelesen);
    }

    /// <summary>
    /// Parent, its sub-category (nested below it) and a news item in both; an empty category is
    /// left out; from 25.1.0 a passed ArchivierenAb moves an item to the archive.
    /// </summary>
    [Theory]
    [InlineData("24.1.0", new[] { "0 Rat: Abgelaufen, Haushalt", "1 Ausschuss: Haushalt" }, new string[0])]
    [InlineData("25.1.0", new[] { "0 Rat: Haushalt", "1 Ausschuss: Haushalt" }, new[] { "0 Rat: Abgelaufen" })]
    public void Overview_ListsNestedCategories_AndArchiveAsTheServerVersionSays(string rimversion, string[] current, string[] archive)
    {
        using var env = new TestEnvironment(rimversion);
        var haushalt = Item(1, "Haushalt");
        // Sortierung 2 against Abgelaufen's 1 puts Haushalt second in the 24.1.0 line "Abgelaufen,
        // Haushalt".
        haushalt.Sortierung = 2;
        var abgelaufen = Item(2, "Abgelaufen", archivierenAb: DateTime.Now.AddDays(-1));
        abgelaufen.Sortierung = 1;
        var rat = new NewsKategorie { Id = 10, Typ = "NW", Bezeichnung = "Rat", News = [haushalt, abgelaufen] };
        // Haushalt sits in both Rat and its child Ausschuss. Leer holds only a status-9 item, so
        // it is missing from the current list and appears only in the archive. The DL category
        // Formulare never shows with false, while the toggle test passes true and sees a DL
        // category.
        Seed(env, rat,
            new NewsKategorie { Id = 11, Typ = "NW", Bezeichnung = "Ausschuss", Parent = rat, News = [haushalt] },
            new NewsKategorie { Id = 12, Typ = "NW", Bezeichnung = "Leer", News = [Item(4, "Gesperrt", status: 9)] },
            new NewsKategorie { Id = 20, Typ = "DL", Bezeichnung = "Formulare", News = [Item(5, "Antrag")] });
        // The view model takes its services from this static property, so it must be set before
        // construction.
        App.ServiceProvider = env.Services;

        using var vm = new NewsUebersichtViewModel(false);
        Assert.Equal(current, Lines(vm));
        Assert.False(vm.HasNoItems);
        vm.ShowArchive = true;
        // The archive lists the version's archived lines first, then Leer with its status-9 item.
        Assert.Equal([.. archive, "0 Leer: Gesperrt"], Lines(vm));
    }

    private static IEnumerable<string> Lines(NewsUebersichtViewModel vm)
        => vm.Kategorien.Select(k => $"{k.Level} {k.Name}: {string.Join(", ", k.News.Select(n => n.Betreff))}").ToList();

    [Fact]
    public async Task TogglingReadInTheOverview_ReloadsTheList()
    {
        using var env = new TestEnvironment("24.1.0");
        env.Server.On(NewsRoute, new[] { new { id = 1, gelesen = true } });
        Seed(env, new NewsKategorie { Id = 10, Typ = "DL", Bezeichnung = "Formulare", News = [Item(1, "Antrag")] });
        App.ServiceProvider = env.Services;
        using var vm = new NewsUebersichtViewModel(true);
        Assert.False(vm.Kategorien.Single().Gelesen);

        // The news item itself is the command parameter.
        await vm.ToggleGelesenCommand.ExecuteAsync(vm.Kategorien.Single().News.Single());

        // The category's Gelesen turns true only because the list was rebuilt after the toggle.
        Assert.True(vm.Kategorien.Single().Gelesen);
    }
}
