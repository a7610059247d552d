/*
 * Drives the login view models end to end, from saving a new tenant through login, tenant deletion
 * and the second-factor steps, against a LoopbackServer that answers the webservice routes.
 * XDG_CONFIG_HOME points at a temp folder, so the app folder and tenant files land there. Real
 * providers and services run; only the message box, navigation, dispatcher and texts come from the
 * recording classes, which the asserts read along with the tenant provider and the files on disk.
 * ServerKnowsUser and SecondFactor prepare server routes and view models, and Navigating hooks a
 * view model to the recording navigation before its commands run.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH;
using QUANOLIO_RICH.Adapters;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient;
using RimHttpClient.Models;
using RimHttpClientTests;
using Serilog;
using Serilog.Core;
using Xunit;

namespace LoginTests;

/// <summary>
/// From a new tenant to a passed second factor, against a loopback server and a temp app folder.
/// </summary>
public sealed class LoginFlowTests : IDisposable
{
    /// <summary>
    /// Prefix of every route the loopback server answers.
    /// </summary>
    private const string WS = "/webservice";
    private readonly string home = Directory.CreateTempSubdirectory("rich-login-").FullName;
    private readonly LoopbackServer server = new();
    private readonly TestMessageBox messages = new();
    private readonly TestNavigation navigation = new();
    private readonly ServiceProvider services;

    public LoginFlowTests()
    {
        // The app folder lies below ApplicationData, which is XDG_CONFIG_HOME here.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        var sc = new ServiceCollection();
        // Shared instances: the same LoggingLevelSwitch and logger for every service that asks.
        sc.AddSingleton(new LoggingLevelSwitch());
        sc.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        sc.AddSingleton<IFileSystem, FileSystem>();
        sc.AddSingleton<IMessenger, WeakReferenceMessenger>();
        sc.AddSingleton<IDataPathService, DataPathService>();
        sc.AddSingleton<ICredentialsServiceRich, CredentialsServiceRich>();
        sc.AddSingleton<IEncryptionService, EncryptionService>();
        sc.AddSingleton<ITenantProvider, TenantProvider>();
        sc.AddSingleton<IOAuthConfigProvider, OAuthConfigProvider>();
        sc.AddSingleton<IAzureConnectorRich, AzureConnector>();
        sc.AddSingleton<IGlobalSettingsProvider, GlobalSettingsProvider>();
        sc.AddSingleton<IOnlineStatusService, OnlineStatusService>();
        sc.AddSingleton<IProtectedDataAdapter, ProtectedDataAdapter>();
        sc.AddSingleton<IStringsProvider, TestStrings>();
        // The field instance is registered so the tests can read what was shown.
        sc.AddSingleton<IMessageBoxService>(messages);
        sc.AddSingleton<IDispatcherService, TestDispatcher>();
        sc.AddTransient<IOAuthInteractor, OAuthInteractor>();
        sc.AddTransient<ITenantInteractor, TenantInteractor>();
        sc.AddTransient<ITenantRimDataService, TenantRimDataService>();
        sc.AddTransient<IRimHttpClientFactory, RimHttpClientFactory>();
        // Each IRimHttpClient comes from the factory on resolution, being transient.
        sc.AddTransient(s => s.GetRequiredService<IRimHttpClientFactory>().CreateRimHttpClient());
        services = sc.BuildServiceProvider();
    }

    public void Dispose()
    {
        // Server stopped and container disposed before the folder is deleted, so nothing still
        // writes into it.
        server.Dispose();
        services.Dispose();
        Directory.Delete(home, recursive: true);
    }

    private T Get<T>() where T : notnull => services.GetRequiredService<T>();

    private T Navigating<T>(T viewModel) where T : class
    {
        // DevExpress attaches the recording navigation to the view model, so its Navigate calls
        // land in Visited.
        ViewModelServiceRegistry.Register(navigation, viewModel);
        return viewModel;
    }

    /// <summary>
    /// Login answers success with a token only when the posted password matches; otherwise
    /// failureCode 100 with the reason text that the wrong-password test expects word for word.
    /// </summary>
    private void ServerKnowsUser(string password = "geheim") => server
        .On($"GET {WS}/apps/getServerInformation", new { rimversion = "25.1.0", lizenzname = "Stadt Musterstadt" })
        .On($"POST {WS}/apps/login", call => (string?)call.Json["password"] == password
            ? new Reply(200, "{\"success\":true,\"wsToken\":\"ws-1\"}")
            : new Reply(200, "{\"success\":false,\"failureCode\":100,\"failureReason\":\"Benutzername oder Kennwort falsch\"}"))
        .On($"GET {WS}/apps/properties", new Dictionary<string, string> { ["seite.impressum.url"] = "https://musterstadt.example/impressum" });

    private async Task<TenantViewModel> SaveNewTenant(string password)
    {
        var vm = Navigating(new TenantViewModel(services) { Parameter = null });
        // The URL is given with "/webservice/apps/" appended, yet the saved tenant's Url must
        // equal server.Url, so the suffix is expected to be removed.
        vm.Url = server.Url + "/webservice/apps/";
        vm.Username = "ratsmitglied";
        vm.Password = password;
        await vm.SaveCommand.ExecuteAsync(null);
        return vm;
    }

    [Fact]
    public async Task NewTenant_IsSavedWithItsFoldersKeyAndImprint()
    {
        ServerKnowsUser();

        await SaveNewTenant("geheim");

        Assert.Empty(messages.Messages);
        Assert.Equal("LoginView", navigation.Visited.Single().View);
        var tenant = Assert.Single(Get<ITenantProvider>().GetTenants());
        // The tenant name is the lizenzname from getServerInformation, and the only tenant is
        // saved as selected.
        Assert.Equal(("Stadt Musterstadt", server.Url, "ratsmitglied", true), (tenant.Name, tenant.Url, tenant.Login, tenant.Selected));
        var paths = Get<IDataPathService>();
        Assert.StartsWith(home, paths.TenantPath(tenant.Id));
        Assert.True(Directory.Exists(paths.TenantDocsPath(tenant.Id)));
        // The server property "seite.impressum.url" is expected under the key "impressum.url".
        Assert.Equal("https://musterstadt.example/impressum", Get<ITenantRimDataService>().GetImpressum(tenant.Id)["impressum.url"]);
        // The tenant key opens with the login password.
        Get<IEncryptionService>().ReadTenantKey(paths.TenantDataPath(tenant.Id), "geheim");
        // Reading the tenant key with the password sets a 32-byte EncryptionKey.
        Assert.Equal(32, Get<ICredentialsServiceRich>().EncryptionKey.Length);
    }

    [Fact]
    public async Task Login_StoresTheCredentialsThatOpenTheTenantKey()
    {
        ServerKnowsUser();
        await SaveNewTenant("geheim");
        navigation.Visited.Clear();

        var login = Navigating(new LoginViewModel(services)) ;
        login.Password = "geheim";
        await login.LoginCommand.ExecuteAsync(null);
        // Login navigates after the command returns, so the test polls for up to 400 × 50 ms, 20
        // seconds.
        for (int i = 0; i < 400 && navigation.Visited.Count == 0; i++)
            await Task.Delay(50);

        Assert.Equal("CheckLoginView", navigation.Visited.Single().View);
        var credentials = Get<ICredentialsServiceRich>();
        var tenant = login.SelectedTenant!;
        // The current tenant id is formatted with three digits, so tenant 1 gives "001".
        Assert.Equal((server.Url, "ratsmitglied", "geheim", tenant.Id.ToString("d3")), (credentials.RimUrl, credentials.Login, credentials.Password, credentials.GetCurrentTenantId()));
        Get<IEncryptionService>().ReadTenantKey(Get<IDataPathService>().TenantDataPath(tenant.Id), credentials.Password);
        Assert.Equal(32, credentials.EncryptionKey.Length);
    }

    [Fact]
    public async Task DeleteTenant_RemovesItsFolderAndOnlyItsOwnLogFiles()
    {
        ServerKnowsUser();
        await SaveNewTenant("geheim");
        var paths = Get<IDataPathService>();
        Directory.CreateDirectory(paths.AppLogsPath);
        // Both log names contain "01"; deleting tenant 1 must remove only the file tagged 001 and
        // keep the 010 one.
        foreach (var log in new[] { "tenant_001_20261213.log", "tenant_010_20261213.log" })
            File.WriteAllText(Path.Combine(paths.AppLogsPath, log), "");

        Get<ITenantInteractor>().DeleteTenant(1);

        Assert.False(Directory.Exists(paths.TenantPath(1)));
        Assert.Equal(["tenant_010_20261213.log"], Directory.GetFiles(paths.AppLogsPath).Select(Path.GetFileName));
    }

    [Fact]
    public async Task DeleteTenant_LeavesOnlyTheLastRemainingTenantSelected()
    {
        ServerKnowsUser();
        // Three saves give tenants 1, 2 and 3; after deleting 2 only tenant 3 may stay selected,
        // although the login view model picked tenant 1.
        for (int i = 0; i < 3; i++)
            await SaveNewTenant("geheim");
        var login = new LoginViewModel(services);
        login.SelectedTenant = login.Tenants.Single(t => t.Id == 1);

        Get<ITenantInteractor>().DeleteTenant(2);

        Assert.Equal([3], Get<ITenantProvider>().GetTenants().Where(t => t.Selected).Select(t => t.Id));
    }

    [Fact]
    public async Task Login_WithAnUnknownLogLevel_ShowsTheErrorAndStaysOnTheLogin()
    {
        ServerKnowsUser();
        await SaveNewTenant("geheim");
        var tenants = Get<ITenantProvider>();
        var tenant = tenants.GetTenants().Single();
        // An unknown log level saved in the tenant's first settings entry must stop the login with
        // a message naming it.
        tenant.Settings![0].Loglevel = "Laut";
        tenants.SaveTenant(tenant);
        navigation.Visited.Clear();

        var login = Navigating(new LoginViewModel(services));
        // Earlier messages are cleared so Single sees only what the login command shows.
        messages.Messages.Clear();
        login.Password = "geheim";
        await login.LoginCommand.ExecuteAsync(null);

        Assert.Contains("Laut", messages.Messages.Single());
        Assert.Empty(navigation.Visited);
    }

    [Fact]
    public async Task WrongPassword_ShowsTheServerReasonAndCreatesNothing()
    {
        ServerKnowsUser();

        await SaveNewTenant("falsch");

        Assert.Equal("Benutzername oder Kennwort falsch", messages.Messages.Single());
        Assert.Empty(navigation.Visited);
        Assert.Empty(Get<ITenantProvider>().GetTenants());
        Assert.Empty(Directory.GetDirectories(Get<IDataPathService>().AppTenantsPath));
    }

    [Fact]
    public async Task ServerError_IsShownAndNoLoginIsTried()
    {
        // A 500 with an HTML body; the message expected is the status phrase, and the login route
        // must never be called.
        server.On($"GET {WS}/apps/getServerInformation", _ => new Reply(500, "<html>Wartung</html>"));

        await SaveNewTenant("geheim");

        Assert.Equal("Internal Server Error", messages.Messages.Single());
        Assert.DoesNotContain(server.Calls, c => c.Path.EndsWith("/login"));
        Assert.Empty(Get<ITenantProvider>().GetTenants());
    }

    /// <summary>
    /// RimUrl sends the view model's calls to the loopback server; the tuple carries the
    /// second-factor status and secret, the server information with the licence name, empty user
    /// information and the given properties.
    /// </summary>
    private SecondFactorViewModel SecondFactor(int status, Dictionary<string, string> properties, string licence = "Musterstadt")
    {
        Get<ICredentialsServiceRich>().RimUrl = server.Url;
        return Navigating(new SecondFactorViewModel(services)
        {
            Parameter = Tuple.Create(new LoginModel { SecondFactorStatus = status, SecondFactorSecret = "JBSWY3DP" },
                new GetServerInformationModel { Lizenzname = licence }, new GetUserInformationModel(), (Dictionary<string, string>?)properties),
        });
    }

    [Fact]
    public async Task TotpCode_OnlyTheRightCodeLeadsToTheUpdate()
    {
        // Validation succeeds only for code "123456" with type "totp".
        server.On($"POST {WS}/apps/validateSecondFactor", call => new Reply(200, (string?)call.Json["code"] == "123456" && (string?)call.Json["type"] == "totp" ? "{\"success\":true}" : "{\"success\":false}"));
        var vm = SecondFactor(1, new() { ["availability.auth.totp"] = "true" });
        await vm.StartCommand.ExecuteAsync(null);

        vm.Code = "000000";
        await vm.CheckCodeCommand.ExecuteAsync(null);
        // TestStrings returns keys, so the shown message is the text key itself.
        Assert.Equal("TotpAuthenticatorInputCodeInvalidMessage", messages.Messages.Single());
        Assert.Empty(navigation.Visited);

        vm.Code = "123456";
        await vm.CheckCodeCommand.ExecuteAsync(null);
        var (view, param) = navigation.Visited.Single();
        Assert.Equal("UpdateView", view);
        // UpdateView receives server information, user information and properties; the licence
        // name passes through unchanged.
        Assert.Equal("Musterstadt", ((Tuple<GetServerInformationModel, GetUserInformationModel, Dictionary<string, string>?>)param!).Item1.Lizenzname);
    }

    [Fact]
    public async Task TotpSetup_ShowsQrCodeThenBackupCodesBeforeGoingOn()
    {
        server.On($"GET {WS}/apps/getStrings", new[] { new { key = "timebasedonetimepassword.description", value = "Scannen Sie den Code." } })
            .On($"GET {WS}/apps/generateQrCode", new { image = Convert.ToBase64String([0x89, 0x50, 0x4E, 0x47]), type = "png" })
            .On($"POST {WS}/apps/validateSecondFactor", new { success = true })
            .On($"GET {WS}/apps/generateBackupCodes", new { codes = new[] { "1111-2222", "3333-4444" } });
        // Status 0 starts the setup with QR code; the licence name holds a space, an umlaut and an
        // ampersand to check escaping.
        var vm = SecondFactor(0, new() { ["availability.auth.totp"] = "true" }, "Stadt Müllheim & Land");

        await vm.StartCommand.ExecuteAsync(null);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, vm.QrCode);
        Assert.Equal("JBSWY3DP", vm.Secret);
        // The data parameter is Base64 of a string ending in the secret and the issuer; the issuer
        // is percent-encoded as UTF-8, space to %20, ü to %C3%BC and & to %26.
        Assert.EndsWith("?secret=JBSWY3DP&issuer=Stadt%20M%C3%BCllheim%20%26%20Land", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(server.Single($"GET {WS}/apps/generateQrCode").Query["data"]!)));

        vm.Code = "123456";
        await vm.CheckCodeCommand.ExecuteAsync(null);
        Assert.Equal("totp", (string?)server.Single($"POST {WS}/apps/validateSecondFactor").Json["type"]);
        // Backup codes are joined with CRLF, and the view stays until Continue is pressed.
        Assert.Equal("1111-2222\r\n3333-4444", vm.BackupCodes);
        Assert.Empty(navigation.Visited);

        vm.ContinueCommand.Execute(null);
        Assert.Equal("UpdateView", navigation.Visited.Single().View);
    }

    [Fact]
    public async Task EmailCode_TooManyTriesEndsTheLogin()
    {
        server.On($"POST {WS}/apps/sendSecondFactorEmail", new { success = true })
            .On($"POST {WS}/apps/validateSecondFactor", new { success = false, triesExceeded = true });
        var vm = SecondFactor(1, new() { ["availability.auth.email"] = "true", ["auth.email.tries.form.description"] = "Zu viele Versuche" });

        await vm.StartCommand.ExecuteAsync(null);
        // The first send asks the server not to force a new code.
        Assert.Equal("false", server.Single($"POST {WS}/apps/sendSecondFactorEmail").Json["forceNew"]!.ToString().ToLower());
        vm.Code = "4711";
        await vm.CheckCodeCommand.ExecuteAsync(null);

        // With triesExceeded the message is the value of property
        // "auth.email.tries.form.description", and the flow returns to LoginView.
        Assert.Equal("Zu viele Versuche", messages.Messages.Single());
        Assert.Equal("LoginView", navigation.Visited.Single().View);
    }
}
