/*
 * Stands in for a RIM server during tests. Handlers are keyed by "METHOD path" and registered with
 * the chainable On; a background loop accepts each request and passes it to a task of its own.
 * That task records the request in Calls before routing it, so unrouted or timed-out requests are
 * counted too. Client builds a RimHttpClient aimed at Url, and tests assert on the recorded calls,
 * usually through Single.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RimHttpClient.Dependencies;
using RimHttpClient.Models;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RimHttpClientTests;

/// <summary>
/// Text decodes the body as UTF-8, and Json parses it again on every access, throwing when the body
/// is not JSON.
/// </summary>
public record Call(string Method, string Path, NameValueCollection Query, NameValueCollection Headers, byte[] Body)
{
    public string Text => Encoding.UTF8.GetString(Body);
    public JToken Json => JToken.Parse(Text);
}

/// <summary>
/// Bytes, when set, is sent instead of Body; DelayMs holds the response back and Location sets the
/// redirect header.
/// </summary>
public record Reply(int Status, string Body, int DelayMs = 0, string? Location = null, byte[]? Bytes = null);

/// <summary>
/// HttpListener on 127.0.0.1 that answers "METHOD /path" routes and records every call;
/// unknown routes get 404 with an HTML body.
/// </summary>
public sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener listener;
    /// <summary>
    /// Concurrent because tests may add routes while handler tasks are reading them.
    /// </summary>
    private readonly ConcurrentDictionary<string, Func<Call, Reply>> routes = new();
    public ConcurrentQueue<Call> Calls { get; } = new();
    public string Url { get; }

    public LoopbackServer()
    {
        // The free port may be taken by someone else before the listener binds it: try another.
        for (int attempt = 1; ; attempt++)
        {
            Url = $"http://127.0.0.1:{FreePort()}";
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            try { listener.Start(); break; }
            catch (HttpListenerException) when (attempt < 5) { listener.Close(); }
        }
        // The accept loop runs in the background and stops once Dispose closes the listener.
        _ = Task.Run(Loop);
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port; stopping the probe releases it for the caller.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Registering a route again replaces its handler.
    /// </summary>
    public LoopbackServer On(string route, Func<Call, Reply> handler) { routes[route] = handler; return this; }
    /// <summary>
    /// The object is serialized once at registration, so every call to the route gets the same
    /// JSON.
    /// </summary>
    public LoopbackServer On(string route, object json, int status = 200) => On(route, _ => new Reply(status, JsonConvert.SerializeObject(json)));

    /// <summary>
    /// The query string is not part of the match; throws unless exactly one recorded call matches.
    /// </summary>
    public Call Single(string route) => Calls.Single(c => $"{c.Method} {c.Path}" == route);

    public RimHttpClient.RimHttpClient Client(TestCredentials? credentials = null, int timeout = 5, IAzureConnector? azure = null)
        => new(credentials ?? new TestCredentials(Url), timeout, "RimTests/1.0", azure);

    private async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once the listener is closed, which ends the loop.
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    private async Task Handle(HttpListenerContext ctx)
    {
        try
        {
            using var body = new MemoryStream();
            await ctx.Request.InputStream.CopyToAsync(body);
            var call = new Call(ctx.Request.HttpMethod, ctx.Request.Url!.AbsolutePath, ctx.Request.QueryString, ctx.Request.Headers, body.ToArray());
            Calls.Enqueue(call);
            var reply = routes.TryGetValue($"{call.Method} {call.Path}", out var handler) ? handler(call) : new Reply(404, "<html>nicht gefunden</html>");
            // The delay comes after the call is recorded, so attempts the client abandons still
            // show up in Calls.
            if (reply.DelayMs > 0) await Task.Delay(reply.DelayMs);
            ctx.Response.StatusCode = reply.Status;
            if (reply.Location != null) ctx.Response.RedirectLocation = reply.Location;
            var bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Body);
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
        }
        catch { /* client gave up (timeout test) */ }
    }

    public void Dispose() => listener.Close();
}

/// <summary>
/// Login and password are fixed; WsToken and the OAuth fields start null and are filled in by the
/// client under test.
/// </summary>
public class TestCredentials(string rimUrl) : ICredentialsService
{
    public string RimUrl { get; set; } = rimUrl;
    public string WsToken { get; set; } = null!;
    public string Login => "ratsmitglied";
    public string Password => "geheim";
    public IWebProxy Proxy { get; set; } = new WebProxy();
    public AuthenticationResult OAuthAccessToken { get; set; } = null!;
    public OAuthConfig OAuthConfig { get; set; } = null!;
}
