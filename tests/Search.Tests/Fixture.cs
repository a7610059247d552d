/*
 * Builds a dependency-injection container of the program's real providers for each test class
 * instance. The credentials point the HTTP client at the loopback server, so view models make real
 * HTTP calls to the routes that the tests register. Interfaces needed only as collaborators are
 * DispatchProxy subclasses created by Proxy. The message box proxy shares the fixture's Shown
 * list, so a test reads every text the program showed. Dispose releases the container, the server
 * and the SQLite pools before deleting the folder.
 */
using System.Reflection;
using System.Security.Cryptography;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using RimHttpClient;
using RimHttpClientTests;

namespace Search.Tests;

/// <summary>
/// The program's providers over a temp database made by its migrations and a loopback server.
/// Message boxes answer Yes; services the tests do not reach are empty proxies.
/// </summary>
public sealed class Fixture : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory gives each fixture its own new folder, so no two test instances share
    /// a database.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("rich-search").FullName;
    public readonly LoopbackServer Server = new();
    public readonly ServiceProvider Services;
    /// <summary>
    /// The Answer proxy is given this same list at creation.
    /// </summary>
    public readonly List<string> Shown = [];

    public Fixture()
    {
        // Initialises the bundled SQLite native provider before the migration below opens a
        // connection.
        SQLitePCL.Batteries_V2.Init();
        // One random 32-byte key per fixture, handed to every context that the factory creates.
        var db = new DbFactory(dir, RandomNumberGenerator.GetBytes(32));
        // Creates the schema from the program's migrations before any provider touches the
        // database.
        using (var context = db.CreateDbContext()) context.Database.Migrate();
        var credentials = new CredentialsServiceRich { RimUrl = Server.Url };
        // Transient providers are built anew on each resolution, over the shared singletons.
        Services = new ServiceCollection()
            .AddSingleton<IDbContextFactory<RichDbContextBase>>(db)
            .AddSingleton<ICredentialsServiceRich>(credentials)
            .AddSingleton<IRimHttpClient>(new RimHttpClient.RimHttpClient(credentials, 5, "SearchTests/1.0", null))
            .AddSingleton<IMessenger>(new StrongReferenceMessenger())
            .AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None)
            .AddTransient<IUserSettingsProvider, UserSettingsProvider>()
            .AddTransient<IGremienProvider, GremienProvider>()
            .AddTransient<IRechercheProvider, RechercheProvider>()
            .AddTransient<IFavoritenProvider, FavoritenProvider>()
            .AddTransient<IRimMenuProvider, RimMenuProvider>()
            .AddSingleton(Proxy<IStringsProvider, Strings>())
            .AddSingleton(Proxy<IMessageBoxService, Answer>(p => p.Shown = Shown))
            .AddSingleton(Proxy<IDispatcherService, Inline>())
            .AddSingleton(Proxy<IChatProvider, Empty>()).AddSingleton(Proxy<IMediaCommands, Empty>())
            .AddSingleton(Proxy<IMediaProvider, Empty>()).AddSingleton(Proxy<ZendeNoTaskProvider, Empty>())
            .AddSingleton(Proxy<ZendeNoSettingsProvider, Empty>()).AddSingleton(Proxy<IDocumentsProvider, Empty>())
            .BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();
    /// <summary>
    /// Each call opens a new context, which the caller disposes.
    /// </summary>
    public RichDbContextBase Db() => Get<IDbContextFactory<RichDbContextBase>>().CreateDbContext();

    public void Dispose()
    {
        Services.Dispose();
        Server.Dispose();
        // Pooled SQLite connections could keep the database file open and make the delete below
        // fail.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        // A folder that is still in use is left behind rather than failing the test.
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    private static T Proxy<T, P>(Action<P>? setup = null) where T : class where P : DispatchProxy
    {
        // The created object derives from P and implements T, which is why the setup can cast it
        // to P.
        T proxy = DispatchProxy.Create<T, P>();
        // The cast goes through object because T and P are unrelated generic parameters.
        setup?.Invoke((P)(object)proxy);
        return proxy;
    }
}

public class Empty : DispatchProxy
{
    /// <summary>
    /// Returns the default of a value return type, such as 0 or false, and null for reference types
    /// and void.
    /// </summary>
    protected override object? Invoke(MethodInfo? m, object?[]? args)
        => m!.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
}

/// <summary>Every text is its key; the one format string the notes use keeps its placeholders.</summary>
public class Strings : DispatchProxy
{
    /// <summary>
    /// Returning the key lets tests assert on keys such as FavoritesNameTaken, and on the word vom
    /// in note subjects.
    /// </summary>
    protected override object? Invoke(MethodInfo? m, object?[]? args)
        => args![0] is "RechercheAnnotationTypDatumFormat" ? "{0} vom {1}" : args[0];
}

public class Answer : DispatchProxy
{
    public List<string> Shown = [];
    /// <summary>
    /// Records the first argument of every call as the shown text and answers Yes to every call.
    /// </summary>
    protected override object? Invoke(MethodInfo? m, object?[]? args) { Shown.Add((string)args![0]!); return MessageResult.Yes; }
}

public class Inline : DispatchProxy
{
    /// <summary>
    /// Runs the given action on the calling thread, so dispatched work is finished before the
    /// dispatch call returns.
    /// </summary>
    protected override object? Invoke(MethodInfo? m, object?[]? args) { ((Action)args![0]!)(); return Task.CompletedTask; }
}

public sealed class DbFactory(string path, byte[] key) : IDbContextFactory<RichDbContextBase>
{
    /// <summary>
    /// A new context per call over the same folder and key.
    /// </summary>
    public RichDbContextBase CreateDbContext() => new RichDbContext(path, key);
}
