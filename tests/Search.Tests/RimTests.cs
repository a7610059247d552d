/*
 * Checks how the menu entries in the server's user information reach the menu provider and the RIM
 * view model. SyncMenu answers getUserInformation with the given key/value entries and passes the
 * parsed answer to UpdateInteractor. The provider then serves a headline, public functions and
 * private functions from what was stored, and a second sync replaces what the first one stored.
 * The session test also answers createSession and checks the cookie built from that answer.
 */
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient;
using Xunit;

namespace Search.Tests;

/// <summary>
/// The menu the server sends with the user information, as the update stores it, lists the RIM
/// functions; one of them opens signed in with a new session.
/// </summary>
public sealed class RimTests : IDisposable
{
    private const string WS = "/webservice";
    private readonly Fixture fx = new();

    public void Dispose() => fx.Dispose();

    private async Task SyncMenu(params (string key, string value)[] menu)
    {
        // Registered before the request, so the call below receives this menu; the id and name
        // stay fixed and only the entries vary.
        fx.Server.On($"GET {WS}/apps/getUserInformation", new { id = 7, gesamteBezeichnung = "Erika Muster", menuitems = menu.Select(m => new { m.key, m.value }) });
        new UpdateInteractor(fx.Services).SynchronizeUserInformation(await fx.Get<IRimHttpClient>().GetUserInformation());
    }

    /// <summary>
    /// Sorting makes the assertions independent of the order in which the provider returns
    /// functions.
    /// </summary>
    private static string[] Keys(List<Tuple<string, string>> functions) => [.. functions.Select(f => f.Item1).Order()];

    [Fact]
    public async Task TheMenuListsTheFunctionsTheServerEnables()
    {
        // index supplies the headline, persoenlichesmenue appears in neither list, and the other
        // six entries split three public and three private.
        await SyncMenu(("index", "Informationen"), ("aemter", "Ämter"), ("recherche", "Recherche"), ("vorlagen/100/neu", "Vorlage"),
            ("persoenlichesmenue", "Persönlich"), ("kennwort", "Kennwort ändern"), ("vorlagen/2500/neu", "Meine Vorlage"), ("workflow", "Workflow"));
        var menu = fx.Get<IRimMenuProvider>();

        Assert.True(menu.HasPublicFunctions());
        Assert.Equal("Informationen", menu.GetHeadlinePublicFunctions());
        Assert.Equal(["aemter", "recherche", "vorlagen/100/neu"], Keys(menu.GetPublicFunctions()));
        Assert.Equal(["kennwort", "vorlagen/2500/neu", "workflow"], Keys(menu.GetPrivateFunctions()));
        // No entry here yields faction functions.
        Assert.False(menu.HasFactionFunctions());
        Assert.Empty(menu.GetFactionFunctions());

        // A later answer without the personal menu takes its entries away.
        await SyncMenu(("index", "Informationen"), ("aemter", "Ämter"));
        Assert.False(menu.HasPrivateFunctions());
        Assert.Empty(menu.GetPrivateFunctions());
        Assert.Equal(["aemter"], Keys(menu.GetPublicFunctions()));
    }

    [Fact]
    public async Task AFunctionOpensUnderItsMenuNameWithANewSession()
    {
        await SyncMenu(("persoenlichesmenue", "Persönlich"), ("vorlagen/2500/neu", "Meine Vorlage"));
        fx.Server.On($"POST {WS}/apps/createSession", new { sessionId = "s-42", sessionName = "RIMSESSION" });

        var vm = new RimViewModel(fx.Services, "vorlagen/2500/neu");
        // Asks the server for a session through createSession and builds a cookie from its answer.
        var cookie = await vm.CreateSessionCookie();

        Assert.Equal("Meine Vorlage", vm.Title);
        // The URL is the server URL plus the function key and a trailing slash; an empty key gives
        // the server root.
        Assert.Equal(new Uri(fx.Server.Url + "/vorlagen/2500/neu/"), vm.Url);
        // The cookie takes sessionName as its name, sessionId as its value and the loopback host
        // as its domain.
        Assert.Equal(("RIMSESSION", "s-42", "127.0.0.1"), (cookie.Name, cookie.Value, cookie.Domain));
        Assert.Equal(new Uri(fx.Server.Url + "/"), new RimViewModel(fx.Services, string.Empty).Url);
    }

}
