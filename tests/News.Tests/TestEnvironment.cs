/*
 * Creates a migrated database in a fresh temp folder, then builds a service container. The
 * container holds singletons for the database factory, the loopback HTTP client, logging,
 * messaging and the test doubles below, plus a transient registration per provider, so each Get of
 * a provider returns a new instance over the same singletons. The constructor ends by writing
 * three user settings, which only works once the container exists. Tests read Shown and flip
 * Online to steer and observe the providers, and Dispose removes everything the constructor
 * created.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using RimHttpClient;
using RimHttpClientTests;
using Serilog;

namespace News.Tests;

/// <summary>
/// A tenant database in a temp folder built by the program's migrations, a loopback RIM server and
/// the program's providers wired as App.ConfigureServices wires them.
/// </summary>
public sealed class TestEnvironment : IDisposable
{
    /// <summary>
    /// Fixed 32-byte key, so every Db() call opens the folder's database with the same key the
    /// migration used.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    private readonly string dir = Directory.CreateTempSubdirectory("richnews").FullName;
    public LoopbackServer Server { get; } = new();
    public ServiceProvider Services { get; }
    public Connection Online { get; } = new();
    /// <summary>Texts of the message boxes shown; each is answered with Yes.</summary>
    public List<string> Shown { get; } = [];

    public TestEnvironment(string rimversion)
    {
        // The migration runs on a context of its own that is disposed before any provider can open
        // the database.
        using (var db = Db()) db.Database.Migrate();
        var services = new ServiceCollection();
        // Every context a provider asks for comes from env.Db(), so providers and tests see the
        // same database.
        services.AddSingleton<IDbContextFactory<RichDbContextBase>>(new Factory(this));
        // The client's default credentials point at this server's Url with a 5-second timeout.
        services.AddSingleton<IRimHttpClient>(Server.Client());
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services.AddSingleton<IMessenger>(new WeakReferenceMessenger());
        services.AddSingleton<IStringsProvider, KeyStrings>();
        // Dispatched work runs synchronously on the calling thread, so UI updates have happened by
        // the time a provider call returns.
        services.AddSingleton<IDispatcherService, InlineDispatcher>();
        services.AddSingleton<IOnlineStatusService>(Online);
        // The box double appends to the same list that Shown exposes, so tests can read every text
        // shown.
        services.AddSingleton<IMessageBoxService>(new Boxes(Shown));
        services.AddSingleton<ZendeNoSettingsProvider, NoSettings>();
        services.AddTransient<IUserSettingsProvider, UserSettingsProvider>();
        services.AddTransient<ZendeNoTaskProvider, RichTaskProvider>();
        services.AddTransient<INewsProvider, NewsProvider>();
        services.AddTransient<INewInformationProvider, NewInformationProvider>();
        services.AddTransient<IChatProvider, ChatProvider>();
        services.AddTransient<ITermineProvider, TermineProvider>();
        services.AddTransient<IVorgangProvider, VorgangProvider>();
        services.AddTransient<IMediaProvider, MediaProvider>();
        services.AddTransient<IKoerperschaftenProvider, KoerperschaftenProvider>();
        services.AddTransient<IGremienProvider, GremienProvider>();
        services.AddTransient<IFraktionProvider, FraktionProvider>();
        Services = services.BuildServiceProvider();
        // The settings provider is transient, but its writes go to the shared database, so later
        // resolutions read these values.
        var settings = Get<IUserSettingsProvider>();
        settings.Write("rimversion", rimversion);
        settings.Write("Chat", true);
        settings.Write("userid", 5);
    }

    /// <summary>
    /// GetRequiredService throws InvalidOperationException for a type that is not registered,
    /// rather than returning null.
    /// </summary>
    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Each call returns a new context that the caller owns and must dispose.
    /// </summary>
    public RichDbContext Db() => new(dir, Key);

    /// <summary>
    /// The order matters: the container goes first so no provider still holds a context, and
    /// cleared SQLite pools release their open file handles so the folder delete can succeed.
    /// </summary>
    public void Dispose()
    {
        Services.Dispose();
        Server.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }

    private sealed class Factory(TestEnvironment env) : IDbContextFactory<RichDbContextBase>
    {
        /// <summary>
        /// Ownership of the returned context passes to the caller, as the factory contract expects.
        /// </summary>
        public RichDbContextBase CreateDbContext() => env.Db();
    }

    /// <summary>The program's StringsProvider reads WPF resources; here a key reads as itself.</summary>
    private sealed class KeyStrings : IStringsProvider
    {
        /// <summary>
        /// Placeholders and substitutions are ignored, so a formatted string also comes back as its
        /// bare key and tests compare against keys.
        /// </summary>
        public string GetString(string key) => key;
        public string GetString(string key, string placeholder, string substitution) => key;
        public string GetString(string key, Dictionary<string, string> substitutions) => key;
        public string GetRimString(string key) => key;
        public string GetRimString(string key, Dictionary<string, string> properties) => key;
        /// <summary>
        /// Every RIM flag reads as false.
        /// </summary>
        public bool GetRimBool(string key) => false;
    }

    /// <summary>Online until the test says otherwise.</summary>
    public sealed class Connection : IOnlineStatusService
    {
        /// <summary>
        /// Settable so a test can go offline mid-run; forced offline mode is always off and Reset
        /// and EnableForceOfflineMode do nothing.
        /// </summary>
        public bool IsOnline { get; set; } = true;
        public bool ForceOfflineMode => false;
        public void Reset() { }
        public void EnableForceOfflineMode() { }
    }

    private sealed class Boxes(List<string> shown) : IMessageBoxService
    {
        /// <summary>
        /// Caption, buttons, icon and default result are ignored; only the text is recorded, and
        /// the answer is Yes for every box.
        /// </summary>
        public MessageResult Show(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            shown.Add(text);
            return MessageResult.Yes;
        }
    }

    private sealed class InlineDispatcher : IDispatcherService
    {
        /// <summary>
        /// The action runs before the completed task is returned, so an exception from it reaches
        /// the caller directly instead of faulting the task.
        /// </summary>
        public Task BeginInvoke(Action action) { action(); return Task.CompletedTask; }
        public void Invoke(Action action) => action();
    }

    /// <summary>Only constructed (TermineProvider takes it); RichSettingsProvider needs the tenant list.</summary>
    private sealed class NoSettings : ZendeNoSettingsProvider
    {
        /// <summary>
        /// Defaults is empty and every getter and setter throws NotSupportedException, so any test
        /// path that reads or writes these settings fails immediately.
        /// </summary>
        public Dictionary<RichSettingKey, object> Defaults { get; } = [];
        public int GetInt(RichSettingKey key) => throw new NotSupportedException();
        public bool GetBoolean(RichSettingKey key) => throw new NotSupportedException();
        public string GetValue(RichSettingKey key) => throw new NotSupportedException();
        public void SetInt(RichSettingKey key, int value) => throw new NotSupportedException();
        public void SetBoolean(RichSettingKey key, bool value) => throw new NotSupportedException();
        public void SetValue(RichSettingKey key, string value) => throw new NotSupportedException();
    }
}
