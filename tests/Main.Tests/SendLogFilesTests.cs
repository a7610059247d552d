/*
 * Sends the feedback form with log files through SendLogFilesViewModel against a loopback HTTP
 * server, then checks the JSON it posted and what the screen did afterwards. A temporary folder
 * serves as every data and log path and holds logs of tenants 1 and 2, a program log and a plain
 * text file, with tenant 1 current. Navigation completes a task when the view model goes back,
 * which is how the success test knows the send has finished; the failure test waits for the first
 * message box instead. Messages come back as their keys, so assertions name keys.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient;
using RimHttpClientTests;
using System.IO.Abstractions;
using System.Reflection;
using System.Text;
using Xunit;

namespace Main.Tests;

public sealed class SendLogFilesTests : IDisposable
{
    private readonly string logs = Directory.CreateTempSubdirectory("mainlogs").FullName;
    private readonly LoopbackServer server = new();
    private readonly Navigation navigation = new();
    private readonly List<string> shown = [];
    private readonly SendLogFilesViewModel viewModel;

    private sealed class Tenants : ITenantProvider
    {
        public int LastTenantId => 2;
        /// <summary>
        /// Tenant 1 is current; tenant 2's log must stay out of the upload, and the members the
        /// send never uses throw.
        /// </summary>
        public int CurrentTenantId { get; set; } = 1;
        public List<TenantModel> GetTenants() => [new() { Id = 1, Login = "anna" }, new() { Id = 2, Login = "bert" }];
        public void SaveTenant(TenantModel tenant) => throw new NotSupportedException();
        public void SetTenantSelected(int id) => throw new NotSupportedException();
        public void DeleteTenant(int id) => throw new NotSupportedException();
        public int GetNewTenantId() => throw new NotSupportedException();
    }

    /// <summary>
    /// Every path resolves to the one temp folder, whatever the tenant.
    /// </summary>
    private sealed class Paths(string logs) : IDataPathService
    {
        public string AppDataPath => logs;
        public string AppConfigPath => logs;
        public string AppTenantsPath => logs;
        public string AppLogsPath => logs;
        public string TenantPath(int tenantId) => logs;
        public string TenantDataPath(int tenantId) => logs;
        public string TenantDocsPath(int tenantId) => logs;
    }

    private sealed class Navigation : INavigationService
    {
        public TaskCompletionSource WentBack { get; } = new();
        public void Navigate(string viewType, object param, object parentViewModel, bool saveToJournal) { }
        /// <summary>
        /// TrySetResult lets a second GoBack pass without throwing; the tests await or inspect this
        /// task instead of polling.
        /// </summary>
        public void GoBack() => WentBack.TrySetResult();
    }

    public SendLogFilesTests()
    {
        // Logs named per tenant, a program log and a file that is no log, so the test can see
        // which ones get picked.
        File.WriteAllText(Path.Combine(logs, "tenant_001_20261213.log"), "Mandant eins");
        File.WriteAllText(Path.Combine(logs, "tenant_002_20261213.log"), "Mandant zwei");
        File.WriteAllText(Path.Combine(logs, "winrich_20261213.log"), "Programm");
        File.WriteAllText(Path.Combine(logs, "notizen.txt"), "kein Protokoll");

        var services = new ServiceCollection()
            .AddSingleton<ITenantProvider>(new Tenants())
            .AddSingleton<IDataPathService>(new Paths(logs))
            .AddSingleton<IFileSystem>(new FileSystem())
            .AddSingleton<IMessageBoxService>(new Boxes(shown))
            .AddSingleton<IStringsProvider>(new Strings())
            .AddSingleton(DispatchProxy.Create<IS24HttpClient, Unused>())
            .AddSingleton<IRimHttpClient>(server.Client())
            .AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None)
            .AddSingleton<IDispatcherService>(new Dispatcher())
            .BuildServiceProvider();
        viewModel = new SendLogFilesViewModel(services) { Name = "Anna", Email = "anna@example.org", Message = "Fehler beim Öffnen" };
        // Registers the recorder as this view model's navigation service; Dispose unregisters it.
        ViewModelServiceRegistry.Register(navigation, viewModel);
    }

    public void Dispose()
    {
        ViewModelServiceRegistry.Unregister(navigation);
        server.Dispose();
        Directory.Delete(logs, true);
    }

    [Fact]
    public async Task SendingToTheAdministrationPacksTheCurrentTenantsAndTheProgramsLogsAndPostsThem()
    {
        server.On("POST /webservice/apps/feedback", new { });
        viewModel.Parameter = true;

        await viewModel.SendCommand.ExecuteAsync(null);
        // The post and the return may finish after ExecuteAsync has returned; WaitAsync gives up
        // with a TimeoutException after 20 seconds.
        await navigation.WentBack.Task.WaitAsync(TimeSpan.FromSeconds(20));

        var sent = server.Single("POST /webservice/apps/feedback").Json;
        Assert.Equal("anna@example.org", (string?)sent["Email"]);
        // UserNames carries the current tenant's login.
        Assert.Equal("anna", (string?)sent["UserNames"]);
        // logfiles is an array of name and Base64 content pairs; decoding the content as UTF-8
        // gives back the texts written in the constructor.
        var files = sent["logfiles"]!.ToDictionary(f => (string)f["name"]!, f => Encoding.UTF8.GetString(Convert.FromBase64String((string)f["content"]!)));
        // Only tenant 1's log and the program log are sent: tenant 2 is not current and
        // notizen.txt is not a log.
        Assert.Equal(new Dictionary<string, string> { ["tenant_001_20261213.log"] = "Mandant eins", ["winrich_20261213.log"] = "Programm" }, files);
        Assert.Equal(["FeedbackSendenErfolg"], shown);
    }

    [Fact]
    public async Task AFailedPostKeepsTheScreenOpenAndSaysSo()
    {
        server.On("POST /webservice/apps/feedback", _ => new Reply(500, "{\"success\":false,\"msg\":\"kaputt\"}"));
        viewModel.Parameter = true;

        await viewModel.SendCommand.ExecuteAsync(null);
        // Up to 200 waits of 100 ms for the first message box.
        for (int i = 0; i < 200 && shown.Count == 0; i++) await Task.Delay(100);

        Assert.Equal(["FeedbackSendenFehlerAdministration"], shown);
        // The screen stays open because GoBack was never called.
        Assert.False(navigation.WentBack.Task.IsCompleted);
    }
}
