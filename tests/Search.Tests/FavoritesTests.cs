/*
 * Drives the favourites view model against a loopback server and a migrated temp database.
 * Collections are created over POST and deleted over DELETE, and an item's filing is saved over
 * PATCH. Each test checks the view model, the server calls, the stored rows and the
 * FavoriteChangeMessage notices gathered in changes. Filing always files the key 200/100, which
 * matches the Top seeded in the constructor, so a collection tab can name the item. Ids come from
 * nextId, so the first collection a test adds gets id 1 and the second gets id 2.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient.Models;
using RimHttpClientTests;
using Xunit;

namespace Search.Tests;

public sealed class FavoritesTests : IDisposable
{
    private const string WS = "/webservice";
    private readonly Fixture fx = new();
    /// <summary>
    /// The messenger registration at the end of the constructor fills this list;
    /// StrongReferenceMessenger runs handlers on the sending thread.
    /// </summary>
    private readonly List<FavoriteChangeMessage> changes = [];
    /// <summary>
    /// The POST handler pre-increments this, so collection ids start at 1 in each test.
    /// </summary>
    private int nextId;

    public FavoritesTests()
    {
        using (var db = fx.Db())
        {
            // Idsitzung 100 matches the IdHerkunft that Filing uses, which is how the collection
            // tab later finds the name Haushalt 2025.
            db.Tops.Add(new Top { Idsitzung = 100, Bezeichnung = "Haushalt 2025" });
            db.SaveChanges();
        }
        // The server numbers new collections and answers a filing with one item per collection.
        fx.Server
            .On($"POST {WS}/favorites/collections", c => Json(new { id = ++nextId, name = (string)c.Json["name"]! }))
            .On($"PATCH {WS}/favorites/items", c => Json(c.Json["idCollections"]!.Select(id => new
            {
                id = 100 + (int)id, idCollection = (int)id, typHerkunft = (int)c.Json["typHerkunft"]!, idHerkunft = (int)c.Json["idHerkunft"]!
            })))
            .On($"DELETE {WS}/favorites/collections/2", new { id = 2, name = "Bau", geloeschtAm = DateTime.Now });
        // Every FavoriteChangeMessage sent during a test lands in changes, which the tests count
        // or expect to stay empty.
        fx.Get<IMessenger>().Register<FavoriteChangeMessage>(changes, (_, m) => changes.Add(m));
    }

    public void Dispose() => fx.Dispose();

    /// <summary>
    /// Serialises the body with Json.NET into a 200 reply, the shape that the route handlers
    /// return.
    /// </summary>
    private static Reply Json(object body) => new(200, Newtonsoft.Json.JsonConvert.SerializeObject(body));

    /// <summary>
    /// A null third argument opens a filing for one item; the tab later in the test passes a null
    /// item and a collection id instead.
    /// </summary>
    private FavoritenViewModel Filing() => new(fx.Services, new FavoritesItemModel { TypHerkunft = 200, IdHerkunft = 100 }, null);

    private async Task AddCollection(FavoritenViewModel vm, string name)
    {
        vm.NewCollectionName = name;
        await vm.AddCollectionCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Reads the rows through a fresh context, so the assertions see what was saved rather than the
    /// view model's state.
    /// </summary>
    private int[] StoredCollectionsOfItem()
    {
        using var db = fx.Db();
        return [.. db.FavoritesItems.Where(i => i.TypHerkunft == 200 && i.IdHerkunft == 100).Select(i => i.IdCollection)];
    }

    [Fact]
    public async Task AddMoveAndDeleteReachServerAndDatabase()
    {
        var vm = Filing();
        await AddCollection(vm, "Haushalt");
        await AddCollection(vm, "Bau");
        // Collections come back sorted by name, so index 0 is Bau (id 2) and index 1 is Haushalt
        // (id 1), even though they were added in the other order.
        Assert.Equal(["Bau", "Haushalt"], vm.Collections.Select(c => c.CollectionName));

        vm.Collections[1].IsChecked = true;
        await vm.SaveItemCommand.ExecuteAsync(null);
        Assert.Equal([1], StoredCollectionsOfItem());

        vm.Collections[1].IsChecked = false;
        vm.Collections[0].IsChecked = true;
        await vm.SaveItemCommand.ExecuteAsync(null);
        Assert.Equal([2], StoredCollectionsOfItem());
        // Each PATCH carries the whole set of ticked collections, first [1] and then [2] after the
        // swap, and the stored rows follow that set.
        Assert.Equal([JArray.FromObject(new[] { 1 }), JArray.FromObject(new[] { 2 })],
            fx.Server.Calls.Where(c => c.Method == "PATCH").Select(c => c.Json["idCollections"]), JToken.EqualityComparer);
        // One notice per save for the filed item.
        Assert.Equal(2, changes.Count(m => m.TypHerkunft == 200 && m.IdHerkunft == 100));

        // A new tab on the collection shows the item under its agenda item's name.
        var tab = new FavoritenViewModel(fx.Services, null, 2);
        Assert.Equal("Haushalt 2025", Assert.Single(tab.Items).Name);

        // The tab was opened on collection 2, and the server's DELETE route for 2 answers with a
        // deletion time.
        await tab.DeleteCollectionCommand.ExecuteAsync(tab.SelectedCollection);
        fx.Server.Single($"DELETE {WS}/favorites/collections/2");
        Assert.Equal(["Haushalt"], tab.Collections.Select(c => c.CollectionName));
        Assert.Null(tab.SelectedCollection);
        using var db = fx.Db();
        Assert.Equal(["Haushalt"], db.FavoritesCollections.Select(c => c.Name));
    }

    [Fact]
    public async Task ATakenNameIsRefusedBeforeTheServer()
    {
        var vm = Filing();
        await AddCollection(vm, "Haushalt");
        await AddCollection(vm, "Haushalt");

        // The second, identical name is stopped in the view model: only one POST reaches the
        // server, and the message box proxy records the key FavoritesNameTaken, because the
        // strings proxy returns keys unchanged.
        Assert.Single(fx.Server.Calls, c => c.Method == "POST");
        Assert.Equal(["FavoritesNameTaken"], fx.Shown);
        Assert.Single(vm.Collections);
    }

    [Fact]
    public async Task AServerRefusalShowsItsReasonAndChangesNothing()
    {
        var vm = Filing();
        await AddCollection(vm, "Haushalt");
        // This 403 refusal answers the save below in place of the constructor's PATCH route.
        fx.Server.On($"PATCH {WS}/favorites/items", new { success = false, failureReason = "Keine Rechte" }, 403);

        vm.Collections[0].IsChecked = true;
        await vm.SaveItemCommand.ExecuteAsync(null);

        // The server's failureReason is shown as it is, and neither the database nor the change
        // notices see the refused filing.
        Assert.Equal(["Keine Rechte"], fx.Shown);
        Assert.Empty(StoredCollectionsOfItem());
        Assert.Empty(changes);
    }
}
