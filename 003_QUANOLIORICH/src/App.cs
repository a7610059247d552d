/*
 * Sets up the application when it starts: it prepares SQLCipher, builds the dependency injection
 * container, creates the data folders and deletes temporary files on exit. The static
 * ServiceProvider is the only route to services, and it is usable only after OnStartup has
 * assigned it. ConfigureServices registers each service as a shared singleton or as a transient
 * that is built fresh on each request. The Serilog logger it registers chooses its log file per
 * tenant each time an event is written.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using FontAwesome6.Fonts;
using Isopoh.Cryptography.Argon2;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using RimHttpClient;
using QUANOLIO_RICH.Adapters;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.Cache;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.DocumentComposer;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.HttpClients;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using Velopack;

namespace QUANOLIO_RICH
{
    public partial class App : Application
    {
        private const string SQLCIPHER_LICENSE = "YOUR_SQLCIPHER_LICENSE_KEY";

        public static string AppName => "winRICH";
        /// <summary>
        /// A null assembly version becomes an empty string before it is passed to S24Version.
        /// </summary>
        public static string AppVersion => new S24Version(Application.ResourceAssembly.GetName().Version?.ToString() ?? string.Empty).ToString();
        /// <summary>
        /// Both user agents are fixed once the type initializes; the version is the raw assembly
        /// version, not the S24Version form used by AppVersion.
        /// </summary>
        public static readonly string UserAgent = $"{AppName}/{Application.ResourceAssembly.GetName().Version}";
        public static readonly string RimUserAgent = $"{AppName}/{Application.ResourceAssembly.GetName().Version} (Subtype:RimWebView)";

        /// <summary>
        /// Stays null until OnStartup builds the container.
        /// </summary>
        private static IServiceProvider? serviceProvider;

        /// <summary>
        /// Throws rather than returning null, so any access before OnStartup, or after a startup
        /// that failed before the container was built, fails loudly.
        /// </summary>
        public static IServiceProvider ServiceProvider => serviceProvider ?? throw new InvalidOperationException("ServiceProvider is not initialized.");

        public App()
        {
            // Runs first so Velopack can handle its install and update hooks before any font,
            // window or service is created.
            VelopackApp.Build().Run();

            // Fonts load from a folder next to the executing assembly, so the folder must ship
            // beside the binary.
            FontAwesomeFonts.LoadAllStyles(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Ressources/Fonts/"));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Initializes the SQLite native provider; this must happen before any SqliteConnection
            // is created.
            SQLitePCL.Batteries_V2.Init();

            using (var connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = $"PRAGMA cipher_license = '{SQLCIPHER_LICENSE}';";
                command.ExecuteNonQuery();
            }

            // The container is built before the directories are created, because the paths come
            // from IDataPathService and the file system comes from the container.
            var services = new ServiceCollection();
            ConfigureServices(services);
            serviceProvider = services.BuildServiceProvider();

            var fileSystem = ServiceProvider.GetRequiredService<IFileSystem>();
            var dataPathService = ServiceProvider.GetRequiredService<IDataPathService>();
            // CreateDirectory succeeds if the folder already exists, so this is safe to repeat on
            // every start; the log folder has to exist before the file sinks write into it.
            fileSystem.Directory.CreateDirectory(dataPathService.AppConfigPath);
            fileSystem.Directory.CreateDirectory(dataPathService.AppTenantsPath);
            fileSystem.Directory.CreateDirectory(dataPathService.AppLogsPath);

            // Runs last, so the Startup event only fires after services and folders are ready.
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Temporary files are deleted before WPF finishes shutting down.
            var tempFileService = ServiceProvider.GetRequiredService<ITempFileService>();
            tempFileService.DeleteTempFiles();
            base.OnExit(e);
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            // One shared level switch starting at Information; changing its MinimumLevel at
            // runtime adjusts the logger below without rebuilding it.
            services.AddSingleton(new LoggingLevelSwitch { MinimumLevel = LogEventLevel.Information });

            services.AddSingleton<IProtectedDataAdapter, ProtectedDataAdapter>();
            services.AddSingleton<IDataPathService, DataPathService>();

            // Transient services are built anew on each resolve, so they keep no state between
            // uses; singletons further down are shared for the whole run.
            services.AddTransient<IVorgangDocumentComposer, VorgangDocumentComposer>();
            services.AddTransient<IBeschlussComposer, BeschlussComposer>();
            services.AddTransient<ITopDocumentComposer, TopDocumentComposer>();
            services.AddTransient<ITODocumentsComposer, TODocumentsComposer>();
            services.AddTransient<IProtokollComposer, ProtokollComposer>();


            services.AddTransient<IMediaCommands, MediaCommands>();

            services.AddTransient<IRimMenuProvider, RimMenuProvider>();
            services.AddTransient<INotizIconProvider, NotizIconProvider>();
            services.AddTransient<INewsProvider, NewsProvider>();
            services.AddTransient<IAnnotationProvider, AnnotationProvider>();
            services.AddTransient<IGruppenProvider, GruppenProvider>();
            services.AddTransient<IKoerperschaftenProvider, KoerperschaftenProvider>();
            services.AddTransient<IChatProvider, ChatProvider>();
            services.AddTransient<IAkteProvider, AkteProvider>();
            services.AddTransient<INewInformationProvider, NewInformationProvider>();
            services.AddTransient<IMediaProvider, MediaProvider>();
            services.AddTransient<IRechercheProvider, RechercheProvider>();
            services.AddTransient<IFavoritenProvider, FavoritenProvider>();
            services.AddTransient<IVorgangProvider, VorgangProvider>();
            services.AddTransient<IFraktionProvider, FraktionProvider>();
            services.AddTransient<IGremienProvider, GremienProvider>();
            services.AddTransient<ITermineProvider, TermineProvider>();
            services.AddTransient<IUpdateInteractor, UpdateInteractor>();
            services.AddTransient<ICheckLoginInteractor, CheckLoginInteractor>();
            services.AddTransient<IOAuthInteractor, OAuthInteractor>();
            services.AddTransient<ITenantInteractor, TenantInteractor>();
            services.AddTransient<ZendeNoSettingsProvider, RichSettingsProvider>();
            services.AddTransient<ZendeNoTaskProvider, RichTaskProvider>();
            services.AddTransient<IFavoritenWebserviceUpdater, FavoritenWebserviceUpdater>();
            services.AddTransient<IChatWebserviceUpdater, ChatWebserviceUpdater>();
            services.AddTransient<IDocsServiceWorker, DocsServiceWorker>();
            services.AddTransient<IDataServiceWorker, DataServiceWorker>();
            services.AddTransient<IUserSettingsProvider, UserSettingsProvider>();
            services.AddTransient<IRimHttpClientFactory, RimHttpClientFactory>();

            // Consumers ask for a context factory and create short-lived contexts from it, instead
            // of injecting a single long-lived DbContext.
            services.AddDbContextFactory<RichDbContextBase, RichDbContextFactory>();
            services.AddTransient<IRimHttpClient, RimHttpClientRich>();
            services.AddTransient<ITenantRimDataService, TenantRimDataService>();

            services.AddSingleton<IOnlineStatusService, OnlineStatusService>();
            services.AddSingleton<IDocumentsProvider, DocumentsProvider>();
            services.AddTransient<ISaveFileDialogService, SaveFileDialogService>();
            services.AddTransient<IOpenFileDialogService, OpenFileDialogService>();
            services.AddSingleton<ITempFileService, TempFileService>();
            services.AddSingleton<IStoreMigrationService, StoreMigrationService>();
            services.AddSingleton<IPdfPasswordCache, PdfPasswordCache>();
            services.AddSingleton<IMessageBoxService, Services.RichMessageBoxService>();
            services.AddSingleton<IMainWindowService, MainWindowService>();
            services.AddSingleton<IEncryptionService, EncryptionService>();
            services.AddSingleton<IAzureConnectorRich, AzureConnector>();
            services.AddSingleton<ICredentialsServiceRich, CredentialsServiceRich>();
            services.AddSingleton<ITenantProvider, TenantProvider>();
            services.AddSingleton<IStringsProvider, StringsProvider>();
            // One client and handler are created eagerly and shared for the app's lifetime,
            // carrying the UserAgent built above.
            services.AddSingleton<IS24HttpClient>(new S24HttpClient(new HttpClientHandler(), UserAgent));
            services.AddSingleton<IDispatcherService, DispatcherService>();
            services.AddSingleton<IUpdateService, UpdateService>();
            services.AddSingleton<IGlobalSettingsProvider, GlobalSettingsProvider>();
            services.AddSingleton<IOAuthConfigProvider, OAuthConfigProvider>();

            services.AddSingleton<IMessenger, WeakReferenceMessenger>();
            services.AddSingleton<IFileSystem, FileSystem>();

            // Built lazily on first resolve, so it can pull the level switch, credentials and
            // paths from the same container.
            services.AddSingleton<ILogger>(s =>
            {
                // The Map key is read from the current tenant for each event, so one logger writes
                // to different files as the tenant changes.
                return new LoggerConfiguration()
                    .MinimumLevel.ControlledBy(s.GetRequiredService<LoggingLevelSwitch>())
                    .WriteTo.Map(
                        p => s.GetRequiredService<ICredentialsServiceRich>().GetCurrentTenantId(),
                        (tenantId, writeTo) =>
                        {
                            // With no tenant, output goes to winrich_.log; for tenant id 7 it goes
                            // to tenant_7_.log, and daily rolling adds the date after the
                            // underscore.
                            var filePath = string.IsNullOrEmpty(tenantId)
                                ? Path.Combine(s.GetRequiredService<IDataPathService>().AppLogsPath, "winrich_.log")
                                : Path.Combine(s.GetRequiredService<IDataPathService>().AppLogsPath, $"tenant_{tenantId}_.log");
                            // Files are removed once there are more than 31 of them or once they
                            // are older than 14 days, whichever comes first; each file is capped
                            // at 1024*1024*1024 bytes, which is 1 GiB.
                            writeTo.File(
                                filePath,
                                rollingInterval: RollingInterval.Day,
                                retainedFileCountLimit: 31,
                                retainedFileTimeLimit: TimeSpan.FromDays(14),
                                fileSizeLimitBytes: 1024 * 1024 * 1024);
                        },
                        1,
                        LogEventLevel.Verbose)
                    .CreateLogger();
            });
        }
    }
}
