/*
 * Drives RimHttpClient end to end against a LoopbackServer per test. Each test registers canned
 * routes, calls client methods, then checks both the parsed results and the recorded requests:
 * method, path, query, headers and JSON or multipart bodies. Covered are login and token headers,
 * retries and redirects, mapping of errors to exceptions, and the paging helper GetCompleteData,
 * which follows links.next until it runs out. Since and SinceText fix the expected wire format of
 * every date parameter.
 */
using Microsoft.Identity.Client;
using RimHttpClient.Dependencies;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using RimHttpClient.Models.Chat;
using RimHttpClient.Models.News;
using System.Globalization;
using System.Net;
using System.Text;
using Xunit;

namespace RimHttpClientTests;

public class RimHttpClientTests
{
    /// <summary>
    /// Every route sits under this prefix below the server's Url.
    /// </summary>
    private const string WS = "/webservice";
    private static readonly DateTime Since = new(2024, 3, 5, 14, 7, 9);
    /// <summary>
    /// The expected query text for Since: seconds included, no fraction, no zone.
    /// </summary>
    private const string SinceText = "2024-03-05T14:07:09";

    /// <summary>
    /// Only the token value and its expiry matter to the client here; every other field is null or
    /// empty.
    /// </summary>
    private static AuthenticationResult Token(string value, DateTimeOffset expiresOn)
        => new(value, false, null, expiresOn, expiresOn, null, null, null, null, Guid.Empty);

    /// <summary>
    /// Counts its calls and returns the same token for every call, ignoring the client, tenant,
    /// scopes and mode it is given.
    /// </summary>
    private class FakeAzure(AuthenticationResult fresh) : IAzureConnector
    {
        public int Calls;
        public Task<AuthenticationResult?> GetAccessToken(Guid clientId, Guid tenantId, List<string> scopes, AuthenticationMode authenticationMode)
        {
            Calls++;
            return Task.FromResult<AuthenticationResult?>(fresh);
        }
    }

    [Fact]
    public async Task Login_StoresToken_SendsItAsBearer_AndRenewsExpiredOAuthToken()
    {
        using var server = new LoopbackServer()
            .On($"POST {WS}/apps/login", new { success = true, wsToken = "ws-1" })
            .On($"GET {WS}/apps/getUserInformation", new { level = 2 });
        var credentials = new TestCredentials(server.Url);
        var client = server.Client(credentials);

        var login = await client.Login("anna", "pw");
        Assert.True(login.Success);
        Assert.Equal("ws-1", credentials.WsToken);
        Assert.True(client.HasWebserviceToken());
        var call = server.Single($"POST {WS}/apps/login");
        Assert.Equal("anna", (string?)call.Json["username"]);
        Assert.Equal("pw", (string?)call.Json["password"]);
        // No token exists yet, so the login request is expected to go out without an Authorization
        // header.
        Assert.Null(call.Headers["Authorization"]);

        await client.GetUserInformation();
        Assert.Equal("Bearer ws-1", server.Single($"GET {WS}/apps/getUserInformation").Headers["Authorization"]);

        // Expired OAuth token: renewed through the connector, then sent next to the ws token.
        credentials.OAuthAccessToken = Token("old", DateTimeOffset.UtcNow.AddMinutes(-1));
        credentials.OAuthConfig = new OAuthConfig { Scopes = ["api"] };
        var azure = new FakeAzure(Token("fresh", DateTimeOffset.UtcNow.AddHours(1)));
        server.On($"GET {WS}/apps/getServerInformation", new { rimversion = "25.1.0" });
        // The new client shares the credentials, so the ws token from the login is still there and
        // is expected in the custom header next to the OAuth bearer.
        await server.Client(credentials, azure: azure).GetServerInformation();
        Assert.Equal(1, azure.Calls);
        Assert.Equal("fresh", credentials.OAuthAccessToken.AccessToken);
        var info = server.Single($"GET {WS}/apps/getServerInformation");
        Assert.Equal("Bearer fresh", info.Headers["Authorization"]);
        Assert.Equal("Bearer ws-1", info.Headers["ZENVANIA-Authorization"]);
    }

    [Fact]
    public async Task Login_RetriesTimedOutAttempts_FollowsMovedBase_ThenGivesUpWithHttpRequestException()
    {
        using var server = new LoopbackServer();
        int attempts = 0;
        // The first attempt is held 3 seconds against a 1-second timeout; the retry gets a 301.
        // Interlocked because each request is handled on its own task.
        server.On($"POST {WS}/apps/login", _ => Interlocked.Increment(ref attempts) == 1
                ? new Reply(200, "{}", DelayMs: 3000)
                : new Reply(301, "", Location: server.Url + "/moved/webservice/apps/login"))
            .On($"POST /moved{WS}/apps/login", new { success = true, wsToken = "ws-2" });
        var credentials = new TestCredentials(server.Url);

        var login = await server.Client(credentials, timeout: 1).Login("anna", "pw");
        Assert.Equal("ws-2", login.WebserviceToken);
        Assert.Equal(2, attempts);
        // The client is expected to rebase RimUrl from the Location: dropping
        // "/webservice/apps/login" from Url + "/moved/webservice/apps/login" leaves Url +
        // "/moved".
        Assert.Equal(server.Url + "/moved", credentials.RimUrl);

        // Every one of the four attempts times out.
        using var slow = new LoopbackServer().On($"POST {WS}/apps/login", _ => new Reply(200, "{}", DelayMs: 3000));
        await Assert.ThrowsAsync<HttpRequestException>(() => slow.Client(timeout: 1).Login("anna", "pw"));
        // With every attempt held 3 seconds against a 1-second timeout, the client is expected to
        // make exactly four requests before throwing.
        Assert.Equal(4, slow.Calls.Count);
    }

    [Fact]
    public async Task ServerErrors_BecomeRimException_UnreachableServer_HttpRequestException()
    {
        using var server = new LoopbackServer()
            .On($"GET {WS}/apps/getServerInformation", new { success = false, failureReason = "Lizenz abgelaufen" }, 500)
            .On($"GET {WS}/apps/getFraktionen", new { success = false, error = "Keine Rechte", code = 403 });
        var client = server.Client();

        // A 500 with a JSON failure body is expected to keep both the status and the parsed
        // failureReason.
        var withModel = await Assert.ThrowsAsync<RimException>(() => client.GetServerInformation());
        Assert.Equal(HttpStatusCode.InternalServerError, withModel.StatusCode);
        Assert.Equal("Lizenz abgelaufen", withModel.ResponseModel!.GetMessage());

        // getGremien has no route, so the server answers 404 with HTML and no response model can
        // be parsed.
        var withoutModel = await Assert.ThrowsAsync<RimException>(() => client.GetGremien());
        Assert.Equal(HttpStatusCode.NotFound, withoutModel.StatusCode);
        Assert.Null(withoutModel.ResponseModel);
        Assert.Equal("Not Found", withoutModel.ReasonPhrase);

        // 200 with an error object where a list is expected.
        var wrongShape = await Assert.ThrowsAsync<RimException>(() => client.GetFraktionen());
        Assert.Equal("Keine Rechte", wrongShape.ResponseModel!.GetMessage());

        // FreePort releases its port and nothing listens there, so the connection is refused.
        var refused = new RimHttpClient.RimHttpClient(new TestCredentials($"http://127.0.0.1:{LoopbackServer.FreePort()}"), 5, "RimTests/1.0", null);
        await Assert.ThrowsAsync<HttpRequestException>(() => refused.GetServerInformation());
    }

    [Fact]
    public async Task MeetingsTopsVorgaengeAndMedia()
    {
        using var server = new LoopbackServer()
            .On($"GET {WS}/apps/getTermine", new[] { new { id = 7, beginn = "2024-03-12T18:00:00", gremium = "Rat" } })
            .On($"GET {WS}/apps/getTops", new[] { new { idTermin = 7, tops = new[] { new { } } } })
            .On($"POST {WS}/apps/getVorgang", new[] { new { idTop = 11, betreff = "Haushalt" } })
            .On($"GET {WS}/apps/getMedia", _ => new Reply(200, "%PDF-1.7"));
        var client = server.Client();

        var termin = Assert.Single(await client.GetTermine(Since));
        Assert.Equal(("Rat", new DateTime(2024, 3, 12, 18, 0, 0)), (termin.Gremium, termin.Beginn));
        var query = server.Single($"GET {WS}/apps/getTermine").Query;
        // With no faction given, GetTermine is expected to send idFraktion=-1.
        Assert.Equal((SinceText, "-1"), (query["dateFrom"], query["idFraktion"]));

        var tops = Assert.Single(await client.GetTops(7));
        Assert.Single(tops.Tops!);
        Assert.Equal("7", server.Single($"GET {WS}/apps/getTops").Query["idTermin"]);

        var vorgang = Assert.Single(await client.GetVorgang([11, 12], [5]));
        Assert.Equal("Haushalt", vorgang.Betreff);
        // Formatting.None gives the compact JSON form, so the ids must arrive as a plain array.
        Assert.Equal("[11,12]", server.Single($"POST {WS}/apps/getVorgang").Json["idTops"]!.ToString(Newtonsoft.Json.Formatting.None));

        // The media route returns raw bytes rather than JSON, and GetMedia hands them back
        // unchanged.
        Assert.Equal("%PDF-1.7", Encoding.UTF8.GetString(await client.GetMedia("sitzung", 7, "einladung")));
        var media = server.Single($"GET {WS}/apps/getMedia").Query;
        Assert.Equal(("sitzung", "7", "einladung"), (media["typ"], media["id"], media["doktyp"]));
    }

    [Fact]
    public async Task News_IncrementalReadStateAndMultiCategoryPages()
    {
        using var server = new LoopbackServer();
        server.On($"GET {WS}/apps/news", new
            {
                data = new { categories = new[] { new { id = 1, bezeichnung = "Presse", elemente = new[] { new { id = 9, betreff = "Neu", gelesen = true } } } }, deleted = new[] { 4 } },
                serverDateTime = "2024-03-06T08:00:00"
            })
            .On($"PATCH {WS}/apps/news", new[] { new { id = 9, updated = true } })
            .On($"GET {WS}/apps/news/items", call => call.Query["lastSeenId"] == null
                ? new Reply(200, $"{{\"data\":[{{\"id\":1,\"kategorieIds\":[1,2]}}],\"links\":{{\"next\":\"{server.Url}{WS}/apps/news/items?lastSeenId=1\"}}}}")
                : new Reply(200, "{\"data\":[{\"id\":2,\"kategorieIds\":[1]}],\"links\":{\"next\":null}}"));
        var client = server.Client();

        var news = await client.GetNewsIncremental(Since);
        Assert.Equal(SinceText, server.Single($"GET {WS}/apps/news").Query["dateFrom"]);
        var item = Assert.Single(Assert.Single(news.Data.Categories).Elemente!);
        Assert.True(item.Gelesen);
        Assert.Equal([4], news.Data.Deleted);
        Assert.Equal(new DateTime(2024, 3, 6, 8, 0, 0), news.ServerDateTime);

        var updated = await client.SetNews([new NewsItemUpdate { Id = 9, Gelesen = true }]);
        Assert.True(Assert.Single(updated).Updated);
        // The PATCH body is a JSON array of updates, and the flag must serialize under the
        // lowercase name gelesen.
        Assert.Equal(true, (bool?)server.Single($"PATCH {WS}/apps/news").Json[0]!["gelesen"]);

        var page = await client.GetNewsMultiCategory(Since);
        // GetCompleteData fetches each next page through the client and concatenates the data:
        // page [1] plus page [2] gives [1, 2].
        var all = await page.GetCompleteData(client);
        Assert.Equal([1, 2], all.Select(n => n.Id));
        Assert.Equal([1, 2], all[0].KategorieIds);
    }

    [Fact]
    public async Task Akten_UploadSendsMultipart()
    {
        using var server = new LoopbackServer()
            .On($"POST {WS}/akte/uploadFiles", new { id = 42, bezeichnung = "Prüfbericht.pdf", idherkunft = 7, typherkunft = 100 });
        var client = server.Client();

        var akte = await client.UploadAkte(7, 100, "Prüfbericht.pdf", new MemoryStream(Encoding.UTF8.GetBytes("PDFDATA")));
        Assert.Equal(42, akte.Id);
        var call = server.Single($"POST {WS}/akte/uploadFiles");
        Assert.StartsWith("multipart/form-data", call.Headers["Content-Type"]);
        Assert.Contains("filename=\"Prüfbericht.pdf\"", call.Text);
        Assert.Contains("PDFDATA", call.Text);
        Assert.Matches("name=\"?idherkunft\"?\r\n(.*\r\n)*?\r\n7\r\n", call.Text);
        Assert.Matches("name=\"?typherkunft\"?\r\n(.*\r\n)*?\r\n100\r\n", call.Text);
    }

    [Fact]
    public async Task Chat_PagesPostPatchAndDelete()
    {
        using var server = new LoopbackServer();
        // The second page's links has no next member at all, so the walk must also stop when next
        // is absent, not only when it is null.
        server.On($"GET {WS}/chat/channels", call => call.Query["lastSeenId"] == null
                ? new Reply(200, $"{{\"data\":[{{\"id\":1,\"name\":\"Rat\"}}],\"links\":{{\"next\":\"{server.Url}{WS}/chat/channels?lastSeenId=1\"}}}}")
                : new Reply(200, "{\"data\":[{\"id\":2,\"name\":\"AG\"}],\"links\":{}}"))
            .On($"POST {WS}/chat/messages", new { id = 5, idChannel = 1, text = "Hallo" })
            .On($"PATCH {WS}/chat/channels/1", new { id = 1, name = "Neu" })
            .On($"DELETE {WS}/chat/channels/1-8", _ => new Reply(204, ""));
        var client = server.Client();

        var channels = await (await client.GetChannels(Since)).GetCompleteData(client);
        Assert.Equal(["Rat", "AG"], channels.Select(c => c.Name));
        var first = server.Calls.First(c => c.Path == $"{WS}/chat/channels");
        // includeDeleted arrives as "True", the capitalized text of the bool.
        Assert.Equal((SinceText, "True"), (first.Query["dateFrom"], first.Query["includeDeleted"]));

        // Under a culture with another calendar the date is still sent as a Gregorian one.
        var culture = CultureInfo.CurrentCulture;
        // Under th-TH's Buddhist calendar, culture-sensitive formatting would print 2024 as 2567,
        // so the expected SinceText proves the client formats invariantly.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        // The finally restores the culture even if the call throws, so later tests are unaffected.
        try { await client.GetChannels(Since); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(SinceText, server.Calls.Last(c => c.Path == $"{WS}/chat/channels").Query["dateFrom"]);

        var message = await client.PostMessage(new { idChannel = 1, text = "Hallo" });
        Assert.Equal(5, message.Id);
        Assert.Equal("Hallo", (string?)server.Single($"POST {WS}/chat/messages").Json["text"]);

        await client.PatchChannel(new PatchChannelParameter { Id = 1, Name = "Neu" });
        // The channel id goes into the path only; the body is expected to carry just the name.
        Assert.Equal("{\"name\":\"Neu\"}", server.Single($"PATCH {WS}/chat/channels/1").Text);

        // Channel and member ids are joined into the path as 1-8; the 204 has an empty body the
        // client must accept.
        await client.DeleteMember(1, 8);
        Assert.Single(server.Calls, c => c.Method == "DELETE");
    }

    [Fact]
    public async Task Chat_NextPageMovedToAnotherBaseIsFetchedFromThere()
    {
        using var server = new LoopbackServer();
        // The next page answers with a 301 to /moved, and the page found there ends the walk with
        // an empty links object.
        server.On($"GET {WS}/chat/messages", call => call.Query["lastSeenId"] == null
                ? new Reply(200, $"{{\"data\":[{{\"id\":1}}],\"links\":{{\"next\":\"{server.Url}{WS}/chat/messages?lastSeenId=1\"}}}}")
                : new Reply(301, "", Location: $"{server.Url}/moved{WS}/chat/messages?lastSeenId=1"))
            .On($"GET /moved{WS}/chat/messages", new { data = new[] { new { id = 2 } }, links = new { } });
        var client = server.Client();

        // The wait is bounded so a walk that loops or hangs on the redirect fails the test instead
        // of blocking it.
        var messages = await (await client.GetMessages(Since)).GetCompleteData(client).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal([1, 2], messages.Select(m => m.Id));
    }

    [Fact]
    public async Task Favourites_CollectionsItemsRenameAndDeletePrivateData()
    {
        using var server = new LoopbackServer()
            .On($"GET {WS}/favorites/collections", new { data = new[] { new { id = 3, name = "Haushalt" } }, links = new { }, serverDateTime = "2024-03-06T08:00:00" })
            .On($"GET {WS}/favorites/items", new { data = new[] { new { id = 30, idCollection = 3, typHerkunft = 505, idHerkunft = 77 } }, links = new { } })
            .On($"PATCH {WS}/favorites/collections/3", new { id = 3, name = "Finanzen", geaendertAm = "2024-03-07T09:00:00" })
            .On($"POST {WS}/apps/deletePrivateData", new { success = true, dateFavorites = "2024-03-07T10:00:00", msg = "gelöscht" });
        var client = server.Client();

        var collections = await client.GetFavoriteCollections(Since);
        Assert.Equal("Haushalt", Assert.Single(collections.Data).Name);
        Assert.Equal(new DateTime(2024, 3, 6, 8, 0, 0), collections.ServerDateTime);
        Assert.Equal(SinceText, server.Single($"GET {WS}/favorites/collections").Query["dateFrom"]);

        var item = Assert.Single(await (await client.GetFavoriteItems(Since)).GetCompleteData(client));
        Assert.Equal((3, 505, 77), (item.IdCollection, item.TypHerkunft, item.IdHerkunft));

        var renamed = await client.PatchFavoriteCollection(3, "Finanzen");
        Assert.Equal(("Finanzen", new DateTime(2024, 3, 7, 9, 0, 0)), (renamed.Name, renamed.GeaendertAm));

        var deleted = await client.DeletePrivateData("favoriten");
        Assert.Equal((true, "gelöscht"), (deleted.Success, deleted.Msg));
        Assert.Equal(new DateTime(2024, 3, 7, 10, 0, 0), deleted.DateFavorites);
        // The key "favoriten" is expected to become a JSON body with favorites set to true.
        Assert.Equal(true, (bool?)server.Single($"POST {WS}/apps/deletePrivateData").Json["favorites"]);

        // Each key maps to its own body field; "notizen" becomes "annotations".
        foreach (var (key, field) in new[] { ("akten", "akten"), ("gruppen", "gruppen"), ("notizen", "annotations") })
        {
            await client.DeletePrivateData(key);
            Assert.Equal(true, (bool?)server.Calls.Last(c => c.Path == $"{WS}/apps/deletePrivateData").Json[field]);
        }
    }

    [Fact]
    public async Task Feedback_PostsInformation()
    {
        // The 204 has no body, so SendFeedback must complete without parsing a response.
        using var server = new LoopbackServer().On($"POST {WS}/apps/feedback", _ => new Reply(204, ""));

        await server.Client().SendFeedback(new { mediaId = 12, feedback = "Seite 3 fehlt" });
        Assert.Equal("Seite 3 fehlt", (string?)server.Single($"POST {WS}/apps/feedback").Json["feedback"]);
    }
}
