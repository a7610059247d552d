/*
 * Backs the form that creates or edits a tenant entry. Setting Parameter picks a load path, which
 * fills the bound fields and sets the tenant field that tells editing from creating. Save
 * normalises the URL and checks the required fields. When editing, it first tries a fast path with
 * no login. Otherwise it optionally signs in by OAuth, verifies the server and login, creates the
 * data folders and, for a new tenant only, a key. It then syncs server properties, protects the
 * proxy password, stores the model and returns to the login view. Parameter must be set before
 * Save, or the form acts as a new tenant.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Adapters;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using RimHttpClient.Models;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// Adds or edits a tenant (the older MandantViewModel/MandantDialog). The navigation parameter is
/// null (new tenant), a TenantModel or a tenant id (edit), or a TenantSkeletonModel (new tenant
/// prefilled with the settings of one deleted after a forgotten password).
/// </summary>
public partial class TenantViewModel : ObservableObject, ISupportParameter
{
    private readonly ITenantInteractor tenantInteractor;
    private readonly ITenantProvider tenantProvider;
    private readonly IOAuthConfigProvider oAuthConfigProvider;
    private readonly IEncryptionService encryptionService;
    private readonly IOAuthInteractor oAuthInteractor;
    private readonly IRimHttpClientFactory rimHttpClientFactory;
    private readonly IDataPathService dataPathService;
    private readonly IProtectedDataAdapter protectedDataAdapter;
    private readonly IStringsProvider strings;
    private readonly IMessageBoxService messageBoxService;
    private readonly IFileSystem filesystem;
    private readonly LoggingLevelSwitch loggingLevelSwitch;
    private readonly ILogger logger;

    private INavigationService NavigationService => this.GetService<INavigationService>();

    /// <summary>
    /// Null while creating; otherwise the stored model being edited, which Save and
    /// SaveWithoutLogin change in place.
    /// </summary>
    private TenantModel? tenant;
    /// <summary>
    /// Read fresh on every load; Save copies its provider, client and scopes into a new tenant's
    /// OAuth config.
    /// </summary>
    private OAuthConfig? defaultOAuthConfig;
    /// <summary>
    /// The unprotected proxy password as loaded, so SaveWithoutLogin can tell whether the user
    /// changed it.
    /// </summary>
    private string proxyPasswordOld = string.Empty;
    private object? parameter;

    [ObservableProperty] private string url = string.Empty;
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private string username = string.Empty;
    [ObservableProperty] private string password = string.Empty;
    [ObservableProperty] private string proxyHost = string.Empty;
    [ObservableProperty] private string proxyPort = string.Empty;
    [ObservableProperty] private string proxyUser = string.Empty;
    [ObservableProperty] private string proxyPassword = string.Empty;
    [ObservableProperty] private string proxyDomain = string.Empty;
    /// <summary>
    /// Default used for a new tenant unless a skeleton or stored settings give another value.
    /// </summary>
    [ObservableProperty] private int timeout = 15;
    /// <summary>
    /// Must name a Serilog LogEventLevel member, because Save parses it with Enum.Parse.
    /// </summary>
    [ObservableProperty] private string loglevel = "Error";
    [ObservableProperty] private AuthenticationMode oAuthAuthenticationMode;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotBusy), nameof(UrlAndUserEnabled))]
    private bool isBusy;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Title), nameof(UrlAndUserEnabled), nameof(CanDelete))]
    private bool editMode;
    [ObservableProperty] private bool oAuthAuthentication;

    public TenantViewModel() : this(App.ServiceProvider) { }

    public TenantViewModel(IServiceProvider services)
    {
        tenantInteractor = services.GetRequiredService<ITenantInteractor>();
        tenantProvider = services.GetRequiredService<ITenantProvider>();
        oAuthConfigProvider = services.GetRequiredService<IOAuthConfigProvider>();
        encryptionService = services.GetRequiredService<IEncryptionService>();
        oAuthInteractor = services.GetRequiredService<IOAuthInteractor>();
        rimHttpClientFactory = services.GetRequiredService<IRimHttpClientFactory>();
        dataPathService = services.GetRequiredService<IDataPathService>();
        protectedDataAdapter = services.GetRequiredService<IProtectedDataAdapter>();
        strings = services.GetRequiredService<IStringsProvider>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        filesystem = services.GetRequiredService<IFileSystem>();
        loggingLevelSwitch = services.GetRequiredService<LoggingLevelSwitch>();
        logger = services.GetRequiredService<ILogger>();
    }

    public virtual void RaisePropertyChanged(string propertyName) { }

    public string Title => EditMode ? strings.GetString("TitleMandantBearbeiten") : strings.GetString("TitleMandantAnlegen");
    public bool IsNotBusy => !IsBusy;
    /// <summary>
    /// URL and username are fixed once a tenant exists; Save keeps the stored Login and Url for an
    /// existing model.
    /// </summary>
    public bool UrlAndUserEnabled => !EditMode && IsNotBusy;
    public bool CanDelete => EditMode;
    /// <summary>
    /// First run: no tenant exists yet, so the app's own privacy notice is offered.
    /// </summary>
    public bool HasNoTenants => tenantProvider.GetTenants().Count == 0;

    /// <summary>
    /// The setter does the loading, so assigning the same value again reloads and overwrites any
    /// edits.
    /// </summary>
    public object? Parameter
    {
        get => parameter;
        set
        {
            parameter = value;
            switch (value)
            {
                case TenantModel model: LoadTenant(model); break;
                // Single throws when no tenant, or more than one, has this id.
                case int id: LoadTenant(tenantProvider.GetTenants().Single(t => t.Id == id)); break;
                case TenantSkeletonModel skeleton: LoadNew(skeleton); break;
                default: LoadNew(null); break;
            }
        }
    }

    private void LoadNew(TenantSkeletonModel? skeleton)
    {
        tenant = null;
        EditMode = false;
        defaultOAuthConfig = oAuthConfigProvider.GetDefaultOAuthConfig();
        // OAuth is offered only when oauth.json yields a config, and used only after the user
        // confirms; a No falls back to username and password.
        OAuthAuthentication = defaultOAuthConfig is not null && messageBoxService.ShowMessage(strings.GetString("LoginOAuthMicrosoftConfigDetected"), strings.GetString("LoginOAuthMicrosoftAuthentication"), MessageButton.YesNo) == MessageResult.Yes;
        // Both operands matter: the dialog is shown only when a default config exists.
        if (OAuthAuthentication)
        {
            // The null-forgiving operator holds because OAuthAuthentication can only be true here
            // when defaultOAuthConfig is not null.
            Url = defaultOAuthConfig!.Url ?? string.Empty;
            Name = defaultOAuthConfig.Description ?? string.Empty;
        }
        // Skeleton values are applied after the OAuth defaults, so a skeleton's URL and name
        // replace those from the config.
        if (skeleton is not null)
        {
            Url = skeleton.Url ?? string.Empty;
            Name = skeleton.Name ?? string.Empty;
            Username = skeleton.Login ?? string.Empty;
            Loglevel = skeleton.Loglevel ?? Loglevel;
            ProxyHost = skeleton.Proxyhost ?? string.Empty;
            ProxyPort = skeleton.Proxyport ?? string.Empty;
            ProxyUser = skeleton.Proxyuser ?? string.Empty;
            ProxyPassword = UnprotectProxyPassword(skeleton.Proxypasswordbytes);
            ProxyDomain = skeleton.Proxydomain ?? string.Empty;
            Timeout = skeleton.Timeout;
        }
        // HasNoTenants is computed from the provider without change notification, so the view is
        // told to re-read it.
        OnPropertyChanged(nameof(HasNoTenants));
    }

    private void LoadTenant(TenantModel model)
    {
        tenant = model;
        EditMode = true;
        defaultOAuthConfig = oAuthConfigProvider.GetDefaultOAuthConfig();
        // OAuth is on exactly when the stored tenant has an OAuth config; no dialog is shown when
        // editing.
        OAuthAuthentication = model.OAuthConfig is not null;
        OAuthAuthenticationMode = model.OAuthConfig?.AuthenticationMode ?? default;

        Url = model.Url ?? string.Empty;
        Name = model.Name ?? string.Empty;
        Username = model.Login ?? string.Empty;

        // Only the first settings entry is read, and the model must have at least one.
        var settings = model.Settings![0];
        ProxyHost = settings.Proxyhost ?? string.Empty;
        ProxyPort = settings.Proxyport ?? string.Empty;
        ProxyUser = settings.Proxyuser ?? string.Empty;
        // LoadTenant never sets Password, so a full save without OAuth asks for it again.
        proxyPasswordOld = UnprotectProxyPassword(settings.Proxypasswordbytes);
        ProxyPassword = proxyPasswordOld;
        ProxyDomain = settings.Proxydomain ?? string.Empty;
        Timeout = settings.Timeout;
        Loglevel = settings.Loglevel ?? Loglevel;
        OnPropertyChanged(nameof(HasNoTenants));
    }

    /// <summary>
    /// A stored proxy password is DPAPI-protected for the current Windows user; if that fails only
    /// an error is logged and the field stays empty.
    /// </summary>
    private string UnprotectProxyPassword(byte[]? bytes)
    {
        try
        {
            // Null or empty bytes give an empty string without calling Unprotect; the entropy
            // argument is an empty array.
            return bytes is { Length: > 0 } ? Encoding.UTF8.GetString(protectedDataAdapter.Unprotect(bytes, [], DataProtectionScope.CurrentUser)) : string.Empty;
        }
        catch (Exception e)
        {
            logger.Error(e, "Proxypasswort konnte nicht entschützt werden.");
            return string.Empty;
        }
    }

    /// <summary>
    /// With tenants present, cancelling just returns to the login view and nothing is saved.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        // Without any tenant the app cannot continue, so cancelling asks whether to quit;
        // declining leaves the form open.
        if (HasNoTenants)
        {
            if (messageBoxService.ShowMessage(strings.GetString("AlertCloseAddTenantDialog"), strings.GetString("Achtung"), MessageButton.YesNo) == MessageResult.Yes)
            {
                // Ends the process with exit code 0 straight away; no navigation follows.
                Environment.Exit(0);
            }
        }
        else
        {
            NavigationService.Navigate("LoginView", null, this);
        }
    }

    [RelayCommand]
    private void Delete()
    {
        // Does nothing while creating, because tenant is null then.
        if (tenant is not null && messageBoxService.ShowMessage(strings.GetString("AlertResetDataConfirm"), strings.GetString("MandantLoeschen"), MessageButton.YesNo) == MessageResult.Yes)
        {
            tenantInteractor.DeleteTenant(tenant.Id);
            // After the last tenant is deleted the form is opened again, since the login view
            // needs a tenant.
            NavigationService.Navigate(HasNoTenants ? "TenantView" : "LoginView", null, this);
        }
    }

    [RelayCommand]
    private void DataPrivacyApp()
    {
        // Opens the app's privacy notice through the shell, so the default browser handles it.
        Process.Start(new ProcessStartInfo("https://www.vendor-portal.example/app-privacy-notice") { UseShellExecute = true });
    }

    [RelayCommand]
    private async Task Save()
    {
        // Url normalisieren: "/" am Ende entfernen, "/webservice/apps" entfernen
        string urlSave = Url.TrimEnd('/');
        // Example: "server/webservice/apps/" loses the trailing slash and then the suffix, leaving
        // "server". A URL of just "/" becomes empty and fails the next check.
        if (urlSave.EndsWith("/webservice/apps"))
        {
            urlSave = urlSave[..^"/webservice/apps".Length];
        }

        if (urlSave == string.Empty)
        {
            messageBoxService.ShowMessage(strings.GetString("FormFillServerAddress"));
            return;
        }
        // Fast path for edits only; when it saves nothing, the full path below runs, including the
        // connection test and login.
        if (tenant is not null && SaveWithoutLogin())
        {
            NavigationService.Navigate("LoginView", null, this);
            return;
        }

        // With OAuth the account fills username and password below.
        if (!OAuthAuthentication && Username == string.Empty)
        {
            messageBoxService.ShowMessage(strings.GetString("FormFillUsername"));
            return;
        }
        if (!OAuthAuthentication && Password == string.Empty)
        {
            messageBoxService.ShowMessage(strings.GetString("FormFillPassword"));
            return;
        }

        try
        {
            IsBusy = true;
            // The global log level switch changes before the server is contacted, so the
            // verification calls are logged at the chosen level.
            loggingLevelSwitch.MinimumLevel = Enum.Parse<LogEventLevel>(Loglevel);

            // Holds the clear proxy password for VerifyUrl; it is swapped for protected bytes
            // before storing.
            var settings = new TenantSettingsModel
            {
                Proxyhost = ProxyHost,
                Proxyport = ProxyPort,
                Proxyuser = ProxyUser,
                Proxypassword = ProxyPassword,
                Proxydomain = ProxyDomain,
                Timeout = Timeout,
                Loglevel = Loglevel,
            };

            VerifyUrlContainer verified;
            try
            {
                // An existing tenant's own OAuth config takes precedence over the default from
                // oauth.json.
                var oAuthConfig = tenant?.OAuthConfig ?? defaultOAuthConfig;
                if (OAuthAuthentication)
                {
                    // The account's name is the login, its home identifier takes the place of the
                    // password (also for the tenant key).
                    var tokens = await oAuthInteractor.PerformOAuthLogin(oAuthConfig!, OAuthAuthenticationMode);
                    Username = tokens.Item1;
                    Password = tokens.Item2;
                }
                // Runs after the OAuth login, so CheckLogin gets the account values that replaced
                // Username and Password.
                verified = await tenantInteractor.VerifyUrl(urlSave, settings);
                await tenantInteractor.CheckLogin(Username, Password);
            }
            catch (UiException e)
            {
                // Only UiException is shown to the user here; the finally block still clears
                // IsBusy.
                messageBoxService.ShowMessage(e.Message, e.Title);
                return;
            }

            // An empty name is replaced by the license name the server reports.
            if (string.IsNullOrEmpty(Name))
            {
                Name = verified.Serverinformation.Lizenzname;
            }

            // An edited tenant keeps its id; a new one gets a fresh id from the provider.
            int id = tenant?.Id ?? tenantProvider.GetNewTenantId();
            // Must precede key creation, which writes into TenantDataPath(id).
            tenantInteractor.CreateDataPaths(id);
            // The key file is generated only for a new tenant; its password is the login password.
            if (tenant is null)
            {
                try
                {
                    // The worker-thread lambda reads this local copy, taken on the UI thread,
                    // instead of the observable property.
                    string password = Password;
                    await Task.Run(() => encryptionService.CreateTenantKey(dataPathService.TenantDataPath(id), password));
                }
                catch (Exception e)
                {
                    logger.Error(e, "Fehler beim Generieren des Keys.");
                    try
                    {
                        // A tenant folder without a key is removed again.
                        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                        filesystem.Directory.Delete(dataPathService.TenantPath(id), recursive: true);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Fehler beim Löschen des Verzeichnisses.");
                    }
                    messageBoxService.ShowMessage(strings.GetString("EncryptionErrorTenantCreationRestart"), strings.GetString("Error"));
                    return;
                }
            }

            // Servers from DATAPROTECTION_2022 on give imprint, accessibility and privacy texts as
            // properties; if fetching them fails the tenant is saved all the same.
            if (new S24Version(verified.Serverinformation.RimVersion) >= MinimalRimVersions.DATAPROTECTION_2022)
            {
                Dictionary<string, string>? properties = null;
                try
                {
                    properties = await rimHttpClientFactory.CreateRimHttpClient().GetProperties();
                }
                catch (Exception e)
                {
                    logger.Information(e, "Fehler beim Abrufen der Properties");
                }
                if (properties is not null)
                {
                    // Rim data is synced first, then the privacy texts are awaited; both apply
                    // only when properties were fetched.
                    tenantInteractor.SyncTenantRimData(properties, id);
                    await tenantInteractor.SyncTenantDataprivacyData(verified.Serverinformation, properties, id);
                }
            }

            byte[]? proxyPasswordBytes = null;
            try
            {
                // An empty proxy password is stored as an empty array. If Protect fails the bytes
                // stay null and the error is only logged.
                proxyPasswordBytes = !string.IsNullOrEmpty(ProxyPassword) ? protectedDataAdapter.Protect(Encoding.UTF8.GetBytes(ProxyPassword), [], DataProtectionScope.CurrentUser) : [];
            }
            catch (Exception e)
            {
                logger.Error(e, "Proxypasswort konnte nicht geschützt werden.");
            }
            // Only the protected bytes are stored, not the clear password.
            settings.Proxypassword = null;
            // Clearing the clear-text field first means only the protected form reaches
            // SaveTenant.
            settings.Proxypasswordbytes = proxyPasswordBytes;

            OAuthConfig? newOAuthConfig = null;
            if (OAuthAuthentication)
            {
                // An edited tenant keeps its existing OAuth config object; only its authentication
                // mode is taken from the form.
                newOAuthConfig = tenant?.OAuthConfig ?? new OAuthConfig
                {
                    Provider = defaultOAuthConfig!.Provider,
                    AppProxy = defaultOAuthConfig.AppProxy,
                    ClientId = defaultOAuthConfig.ClientId,
                    TenantId = defaultOAuthConfig.TenantId,
                    Scopes = defaultOAuthConfig.Scopes,
                };
                newOAuthConfig.AuthenticationMode = OAuthAuthenticationMode;
            }

            try
            {
                // The server version is kept from the start, as the password reset link needs it.
                var model = tenant ?? new TenantModel { Id = id, Login = Username, Url = verified.Url, Info = new() { ["rimVersion"] = verified.Serverinformation.RimVersion }, TermineAb = verified.Serverinformation.TermineAb ?? DateTime.Now.AddMonths(-6) };
                model.Name = Name;
                // Selected is set on every save, new or edited.
                model.Selected = true;
                // The settings list is replaced with a single entry, dropping any other entries.
                model.Settings = [settings];
                model.OAuthConfig = newOAuthConfig;
                tenantProvider.SaveTenant(model);
            }
            catch (Exception e)
            {
                // The localized error text is directly followed by the exception message.
                messageBoxService.ShowMessage($"{strings.GetString("SavingTenantError")}{e.Message}");
                return;
            }
            NavigationService.Navigate("LoginView", null, this);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Fast path for editing: a pure rename or a pure log-level change is saved straight away,
    /// with no connection test or login. Any change to proxy, timeout or OAuth mode forces the
    /// full path.
    /// </summary>
    private bool SaveWithoutLogin()
    {
        // Precondition: Save calls this only when tenant is not null.
        var settings = tenant!.Settings![0];
        bool proxyChanged = ProxyDomain != (settings.Proxydomain ?? string.Empty) ||
                            ProxyUser != (settings.Proxyuser ?? string.Empty) ||
                            ProxyHost != (settings.Proxyhost ?? string.Empty) ||
                            ProxyPort != (settings.Proxyport ?? string.Empty) ||
                            Timeout != settings.Timeout ||
                            ProxyPassword != proxyPasswordOld;
        // A change of OAuth mode counts only when OAuth is on and the stored tenant has a config.
        if (OAuthAuthentication && tenant.OAuthConfig is not null)
        {
            proxyChanged = proxyChanged || tenant.OAuthConfig.AuthenticationMode != OAuthAuthenticationMode;
        }
        // Example: a changed port together with a new name returns false, and the full save then
        // stores both.
        if (proxyChanged)
        {
            return false;
        }
        // If both changed, both are saved.
        bool changed = false;
        if (Name != tenant.Name)
        {
            tenant.Name = Name;
            changed = true;
        }
        if (Loglevel != settings.Loglevel)
        {
            settings.Loglevel = Loglevel;
            changed = true;
        }
        if (changed)
        {
            tenantProvider.SaveTenant(tenant);
        }
        // With nothing changed the result is false, so Save goes on to the full path.
        return changed;
    }
}
