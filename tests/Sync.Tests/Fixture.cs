/*
 * Wires the program's sync services over a loopback server and a temp folder. A Paths layout
 * rooted at the folder gives tenant 0 a data folder, where the migrated SQLite database lives, and
 * the credentials point the HTTP client at the server. A Serilog logger writes into LogSink, so
 * tests can assert that nothing at warning level or above was logged. Record and SentOf capture
 * messenger traffic under a lock, RunQueued runs queued tasks in the test's own flow, and Until
 * polls for results of background loops. SettingsStub and EmptyProxy fill interfaces whose data
 * the sync does not need.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using RimHttpClient;
using RimHttpClientTests;
using Serilog;
using Serilog.Events;
using System.Reflection;
using System.Security.Cryptography;

namespace Sync.Tests
{
    /// <summary>
    /// The program's services over a loopback server and a temp tenant folder whose database the
    /// program's migrations create. Services the sync does not reach are empty proxies.
    /// </summary>
    public sealed class Fixture : IDisposable
    {
        public const string WS = "/webservice";
        public readonly string Root = Directory.CreateTempSubdirectory("rich-sync").FullName;
        public readonly LoopbackServer Server = new();
        public readonly CredentialsServiceRich Credentials = new() { EncryptionKey = RandomNumberGenerator.GetBytes(32) };
        public readonly ServiceProvider Services;
        /// <summary>
        /// Receives every message type passed to Record, possibly from background threads; read it
        /// through SentOf.
        /// </summary>
        public readonly List<object> Sent = [];
        public readonly LogSink Log = new();

        public Fixture()
        {
            SQLitePCL.Batteries_V2.Init();
            Credentials.RimUrl = Server.Url;
            var paths = new Paths(Root);
            // SQLite does not create missing folders, so tenant 0's data folder must exist before
            // the database is opened there.
            Directory.CreateDirectory(paths.TenantDataPath(0));
            // The database key is drawn separately from the credentials' encryption key.
            var db = new DbFactory(paths.TenantDataPath(0), RandomNumberGenerator.GetBytes(32));
            using (var context = db.CreateDbContext()) context.Database.Migrate();

            Services = new ServiceCollection()
                .AddSingleton<ICredentialsServiceRich>(Credentials)
                .AddSingleton<IRimHttpClient>(new RimHttpClient.RimHttpClient(Credentials, 5, "SyncTests/1.0", null))
                .AddSingleton<IDbContextFactory<RichDbContextBase>>(db)
                .AddSingleton<ILogger>(new LoggerConfiguration().WriteTo.Sink(Log).CreateLogger())
                .AddSingleton<IMessenger>(new StrongReferenceMessenger())
                .AddSingleton<IFileSystem, FileSystem>()
                .AddSingleton<IDataPathService>(paths)
                .AddSingleton<IEncryptionService, EncryptionService>()
                .AddSingleton<IDocumentsProvider, DocumentsProvider>()
                .AddSingleton<IOnlineStatusService, OnlineStatusService>()
                .AddTransient<ZendeNoTaskProvider, RichTaskProvider>()
                .AddTransient<IUserSettingsProvider, UserSettingsProvider>()
                .AddTransient<IChatProvider, ChatProvider>()
                .AddSingleton<ZendeNoSettingsProvider>(new SettingsStub())
                .AddSingleton(Empty<ITenantProvider>()).AddSingleton(Empty<IStringsProvider>())
                .AddSingleton(Empty<ITermineProvider>()).AddSingleton(Empty<IVorgangProvider>())
                .AddSingleton(Empty<IMediaProvider>()).AddSingleton(Empty<IKoerperschaftenProvider>())
                .AddTransient<IUpdateInteractor, UpdateInteractor>().AddSingleton(Empty<DevExpress.Mvvm.IMessageBoxService>())
                .AddSingleton(Empty<DevExpress.Mvvm.IDispatcherService>())
                .BuildServiceProvider();
        }

        public T Get<T>() where T : notnull => Services.GetRequiredService<T>();
        public RichDbContextBase Db() => Get<IDbContextFactory<RichDbContextBase>>().CreateDbContext();
        /// <summary>
        /// Both providers are transient, so each access resolves a new instance.
        /// </summary>
        public IUserSettingsProvider Settings => Get<IUserSettingsProvider>();
        public ZendeNoTaskProvider Tasks => Get<ZendeNoTaskProvider>();

        public async Task RunQueued(QUANOLIO_RICH.BackgroundServices.Tasks.TaskType type)
        {
            // Runs the tasks of one type one after another without cancellation; GetTasks is
            // called once per RunQueued, which is why tests call it again for later tasks.
            foreach (var task in Tasks.GetTasks(type)) await task.Run(CancellationToken.None);
        }

        /// <summary>
        /// The list itself is the recipient, and the lock covers handlers running on other threads;
        /// StrongReferenceMessenger rejects a second registration of one recipient for the same
        /// message type, so call this once per M.
        /// </summary>
        public void Record<M>() where M : class => Get<IMessenger>().Register<M>(Sent, (_, m) => { lock (Sent) Sent.Add(m); });
        /// <summary>
        /// Returns a copy taken under the lock, in arrival order.
        /// </summary>
        public List<M> SentOf<M>() { lock (Sent) return Sent.OfType<M>().ToList(); }

        /// <summary>Checks every 100 ms, for at most 20 s.</summary>
        public static async Task Until(Func<bool> condition)
        {
            // 200 tries at 100 ms each give the 20 s bound.
            for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(100);
            // The condition is checked once more after the loop, so one met during the last delay
            // still passes.
            Assert.True(condition(), "Bedingung nicht erreicht");
        }

        public void Dispose()
        {
            Services.Dispose();
            Server.Dispose();
            // Pooled connections could hold the database file open and make the delete below fail;
            // a folder still in use is left behind.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Each call creates a new EmptyProxy object that implements T.
        /// </summary>
        private static T Empty<T>() where T : class => DispatchProxy.Create<T, EmptyProxy>();
    }

    public class EmptyProxy : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? m, object?[]? args)
            => m!.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
    }

    /// <summary>Settings table stand-in: meetings from 2024 on.</summary>
    public sealed class SettingsStub : ZendeNoSettingsProvider
    {
        /// <summary>
        /// Defaults stays empty, the setters keep nothing, and every getter answers a constant.
        /// </summary>
        public Dictionary<RichSettingKey, object> Defaults { get; } = [];
        public int GetInt(RichSettingKey key) => 0;
        public bool GetBoolean(RichSettingKey key) => false;
        /// <summary>
        /// Every key reads as the same date.
        /// </summary>
        public string GetValue(RichSettingKey key) => "2024-01-01";
        public void SetInt(RichSettingKey key, int value) { }
        public void SetBoolean(RichSettingKey key, bool value) { }
        public void SetValue(RichSettingKey key, string value) { }
    }

    public sealed class LogSink : Serilog.Core.ILogEventSink
    {
        private readonly List<LogEvent> events = [];
        /// <summary>
        /// Locked because loggers on background loops may emit at the same time as a test reads the
        /// events.
        /// </summary>
        public void Emit(LogEvent e) { lock (events) events.Add(e); }
        /// <summary>
        /// Warnings count along with errors; each entry is the rendered message followed by the
        /// exception text, if any.
        /// </summary>
        public string[] Errors() { lock (events) return events.Where(e => e.Level >= LogEventLevel.Warning).Select(e => e.RenderMessage() + " " + e.Exception).ToArray(); }
    }

    public sealed class DbFactory(string path, byte[] key) : IDbContextFactory<RichDbContextBase>
    {
        /// <summary>
        /// A new context per call over the tenant data folder and one fixed key.
        /// </summary>
        public RichDbContextBase CreateDbContext() => new RichDbContext(path, key);
    }

    public sealed class Paths(string root) : IDataPathService
    {
        public string AppDataPath => root;
        public string AppConfigPath => Path.Combine(root, "config");
        public string AppTenantsPath => Path.Combine(root, "tenants");
        public string AppLogsPath => Path.Combine(root, "log");
        public string TenantPath(int tenantId) => Path.Combine(AppTenantsPath, tenantId.ToString());
        /// <summary>
        /// Tenant 0's data path is where the fixture creates the database.
        /// </summary>
        public string TenantDataPath(int tenantId) => Path.Combine(TenantPath(tenantId), "data");
        public string TenantDocsPath(int tenantId) => Path.Combine(TenantPath(tenantId), "docs");
    }
}

// IDocumentsProvider has a using of the (WPF) icon library.
namespace FontAwesome6 { internal static class Unused { } }
