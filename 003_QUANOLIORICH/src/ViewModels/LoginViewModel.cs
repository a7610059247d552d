/*
 * Backs the login screen. It loads the stored tenants and selects the one marked as selected, or
 * else the first. It also exposes the flags the view binds to for password reset, OAuth, tenant
 * completeness and the legal links. Changing SelectedTenant stores the choice through the tenant
 * provider and recomputes those flags. Login runs off the UI thread: it clears earlier
 * credentials, unprotects the proxy password, applies the tenant's log level, sets credentials by
 * password or OAuth, and then navigates to the login check view through the dispatcher. The other
 * commands navigate to views or open pages in the shell's default browser.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using QUANOLIO_RICH.Adapters;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using QUANOLIO_RICH.Views;
using QUANOLIO_RICH.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.ViewModels;

public partial class LoginViewModel : ObservableObject
{
    private readonly IStringsProvider strings;
    private readonly ITenantProvider tenantsProvider;
    [ObservableProperty]
    private List<TenantModel> tenants = null!;
    [ObservableProperty]
    private TenantModel? selectedTenant = null;
    [ObservableProperty]
    private string password = string.Empty;
    [ObservableProperty]
    private bool hasDataPrivacy;
    [ObservableProperty]
    private bool hasImpressum;
    [ObservableProperty]
    private bool hasAccessibility;
    private readonly IOnlineStatusService onlineStatusService;
    private readonly ICredentialsServiceRich credentialsService;
    private readonly IMessageBoxService messageBoxService;
    private readonly ITenantRimDataService tenantRimDataService;
    private readonly IProtectedDataAdapter protectedDataAdapter;
    private readonly Serilog.ILogger logger;
    private readonly LoggingLevelSwitch logginLevelSwitch;
    private readonly IDataPathService dataPathService;
    private readonly IFileSystem filesystem;
    private readonly IOAuthInteractor oAuthInteractor;
    private readonly IDispatcherService dispatcherService;
    private readonly IGlobalSettingsProvider globalSettingsProvider;
    /// <summary>
    /// Resolves every dependency from the application-wide service provider held by App.
    /// </summary>
    public LoginViewModel() : this(App.ServiceProvider) { }

    public LoginViewModel(IServiceProvider services)
    {
        tenantsProvider = services.GetRequiredService<ITenantProvider>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        strings = services.GetRequiredService<IStringsProvider>();
        logginLevelSwitch = services.GetRequiredService<LoggingLevelSwitch>();
        tenantRimDataService = services.GetRequiredService<ITenantRimDataService>();
        protectedDataAdapter = services.GetRequiredService<IProtectedDataAdapter>();
        logger = services.GetRequiredService<Serilog.ILogger>();
        onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
        oAuthInteractor = services.GetRequiredService<IOAuthInteractor>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        dataPathService = services.GetRequiredService<IDataPathService>();
        filesystem = services.GetRequiredService<IFileSystem>();
        globalSettingsProvider = services.GetRequiredService<IGlobalSettingsProvider>();

        // Assigning the field directly raises no change notification. Assigning SelectedTenant
        // through its property does, and it runs OnSelectedTenantChanged, which stores the
        // selection and fills the HasDataPrivacy, HasImpressum and HasAccessibility flags.
        // SingleOrDefault throws if more than one tenant is marked selected.
        tenants = tenantsProvider.GetTenants();
        SelectedTenant = Tenants.SingleOrDefault(t => t.Selected) ?? Tenants.FirstOrDefault();
        // Keeps logging at Warning until Login applies the selected tenant's own level.
        logginLevelSwitch.MinimumLevel = LogEventLevel.Warning;

        // Ask for S24 webservice usage (only once at program start)
        if (!globalSettingsProvider.GetGlobalSetting(GlobalSetting.USE_S24_WEBSERVICE_ASKED, false))
        {
            // The dialog defaults to No, so only an explicit Yes enables the webservice. The ASKED
            // flag set after it keeps the question from being shown on later starts.
            var useS24Webservice = messageBoxService.ShowMessage(strings.GetString("CommonAppStatisticsMessage"), strings.GetString("Hint"), MessageButton.YesNo, MessageIcon.None, MessageResult.No) == MessageResult.Yes;
            globalSettingsProvider.SetGlobalSetting(GlobalSetting.USE_S24_WEBSERVICE, useS24Webservice);
            globalSettingsProvider.SetGlobalSetting(GlobalSetting.USE_S24_WEBSERVICE_ASKED, true);
        }

        // Written on every construction, not only on the first start.
        globalSettingsProvider.SetGlobalSetting(GlobalSetting.STORE_MIGRATED, true);
    }

    /// <summary>
    /// Looked up on each access through the DevExpress service extension rather than taken from the
    /// dependency container.
    /// </summary>
    private INavigationService NavigationService => this.GetService<INavigationService>();

    public virtual void RaisePropertyChanged(string propertyName) { }

    public bool HasPasswordReset
    {
        get
        {
            // OAuth tenants never offer a password reset.
            if (HasOAuth || SelectedTenant is null)
            {
                return false;
            }

            // A missing key counts as true. A present key is true only when it equals
            // bool.TrueString exactly, so "True" gives true while "true" or "yes" give false.
            return SelectedTenant.Info.TryGetValue("hasPasswordReset", out string? value)
                ? value == bool.TrueString
                : true;
        }
    }

    public bool HasOAuth => SelectedTenant?.OAuthConfig != null;

    /// <summary>
    /// True when no tenant is selected. Otherwise both tenant.aes and tenant.cfg must exist in that
    /// tenant's data folder.
    /// </summary>
    public bool TenantIsComplete =>
        SelectedTenant is null ||
        (filesystem.File.Exists(Path.Combine(dataPathService.TenantDataPath(SelectedTenant.Id), "tenant.aes").ToString()) &&
        filesystem.File.Exists(Path.Combine(dataPathService.TenantDataPath(SelectedTenant.Id), "tenant.cfg").ToString()));

    /// <summary>
    /// Looks only at the plain-text proxy password of the first settings entry.
    /// </summary>
    public bool TenantHasOldProxyPassword =>
        !string.IsNullOrEmpty(SelectedTenant?.Settings.FirstOrDefault()?.Proxypassword);

    [RelayCommand]
    private Task Login()
    {
        // The returned task finishes only when the login itself is done. An error of the login
        // is logged and shown.
        var login = Task.Factory.StartNew(async () =>
        {
            // The body runs on a thread-pool thread, so every UI call goes through the dispatcher.
            // An empty password blocks only non-OAuth tenants.
            if (string.IsNullOrEmpty(Password) && !HasOAuth)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("FormFillPassword")); });
                return;
            }

            // Clears the state of any earlier login before new credentials are set.
            onlineStatusService.Reset();
            credentialsService.ClearCredentials();

            // Only the first settings entry is used. An empty Settings list or a null tenant
            // throws here, and the continuation below reports it.
            var settings = SelectedTenant!.Settings[0];

            // Older DPAPI versions will throw an exception
            string? proxyPassword = string.Empty;
            try 
            {
                // If unprotecting fails, the error is logged and login goes on with an empty proxy
                // password.
                byte[]? pwBytes = settings.Proxypasswordbytes;
                proxyPassword = pwBytes?.Length > 0 ? Encoding.UTF8.GetString(protectedDataAdapter.Unprotect(settings.Proxypasswordbytes!, [], DataProtectionScope.CurrentUser)) : string.Empty;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Proxypasswort konnte nicht entschützt werden.");
            }
            // Enum.Parse throws for a level name it does not know. That faults the task, and the
            // continuation logs the error and shows its message.
            logginLevelSwitch.MinimumLevel = (LogEventLevel)Enum.Parse(typeof(LogEventLevel), settings.Loglevel);

            if (HasOAuth)
            {
                try
                {
                    // The first token becomes the tenant's login, and the second is passed to
                    // SetCredentials in place of a password.
                    var tokens = await oAuthInteractor.PerformOAuthLogin(SelectedTenant!.OAuthConfig!, SelectedTenant!.OAuthConfig!.AuthenticationMode);
                    SelectedTenant.Login = tokens.Item1;
                    credentialsService.SetCredentials(SelectedTenant, tokens.Item2, settings.Timeout, credentialsService.CreateProxy(settings.Proxyhost, settings.Proxyport, settings.Proxyuser, proxyPassword, settings.Proxydomain));
                }
                catch (UiException ex)
                {
                    logger.Error("Fehler bei der Anmeldung per OAuth");
                    dispatcherService.Invoke(() => { messageBoxService.ShowMessage(ex.Message, ex.Title); });
                    return;
                }
            }
            else
            {
                // The typed password and the proxy built from the tenant settings become the
                // session credentials.
                credentialsService.SetCredentials(SelectedTenant!, Password, settings.Timeout, credentialsService.CreateProxy(settings.Proxyhost, settings.Proxyport, settings.Proxyuser, proxyPassword, settings.Proxydomain));
            }

            dispatcherService.Invoke(() => { NavigationService.Navigate(nameof(CheckLoginView), null, this); });
        });
        // StartNew with an async lambda returns a task of a task. Without Unwrap, the continuation
        // would run at the first await rather than when login ends. The continuation runs on every
        // outcome but acts only on a fault, showing the innermost exception's message.
        return login.Unwrap().ContinueWith(t =>
        {
            if (t.Exception is null)
                return;
            logger.Error(t.Exception, "Fehler bei der Anmeldung");
            dispatcherService.Invoke(() => { messageBoxService.ShowMessage(t.Exception.GetBaseException().Message); });
        });
    }

    [RelayCommand]
    private void AddTenant()
    {
        NavigationService.Navigate(nameof(TenantView), null, this);
    }

    [RelayCommand]
    private void EditTenant()
    {
        // Passes the selected tenant, so TenantView opens it for editing.
        NavigationService.Navigate(nameof(TenantView), SelectedTenant!, this);
    }

    [RelayCommand]
    private void SendLogFiles()
    {
        NavigationService.Navigate(nameof(SendLogFilesView), false, this);
    }

    [RelayCommand]
    private void OpenGlobalSettings()
    {
        NavigationService.Navigate(nameof(GlobalSettingsView), null, this);
    }

    [RelayCommand]
    private void OpenManual()
    {
        // Opens the manual in the default browser via shell execute.
        Process.Start(new ProcessStartInfo("https://www.vendor-portal.example/rich/hilfe") { UseShellExecute = true });
    }

    [RelayCommand]
    private void OpenAbout()
    {
        NavigationService.Navigate(nameof(AboutView), null, this);
    }

    [RelayCommand]
    private void OpenAppDataPrivacy()
    {
        Process.Start(new ProcessStartInfo("https://www.vendor-portal.example/rich-datenschutzhinweise") { UseShellExecute = true });
    }

    [RelayCommand]
    private void PasswordForgotten()
    {
        if (SelectedTenant is null)
        {
            return;
        }

        // The answer is taken before the reset page opens and decides whether the local tenant is
        // deleted afterwards.
        var reencrypt = messageBoxService.ShowMessage(strings.GetString("LoginPasswordForgottenReencryptNotice"), strings.GetString("Hint"), MessageButton.YesNo) == MessageResult.Yes;

        // Open RIMline Web Reset
        string page = new S24Version(SelectedTenant.Info["rimVersion"]) >= MinimalRimVersions.NEW_PASSWORD_RESET ? "kennwort-vergessen" : "login";
        // The "rimVersion" info entry is read with the indexer, which throws if the key is absent.
        // From NEW_PASSWORD_RESET on the "kennwort-vergessen" page is opened, and below it
        // "login".
        Process.Start(new ProcessStartInfo(SelectedTenant.Url + "/" + page) { UseShellExecute = true });

        if (reencrypt)
        {
            // Delete locally stored information
            string url = SelectedTenant.Url;
            // Url, name, login and settings are copied before DeleteTenant removes the tenant, so
            // they can seed the new configuration.
            string name = SelectedTenant.Name;
            string login = SelectedTenant.Login;
            // Falls back to a default settings model when the tenant has none.
            var settings = SelectedTenant.Settings.FirstOrDefault() ?? new TenantSettingsModel();
            tenantsProvider.DeleteTenant(SelectedTenant.Id);
            // Reassigning Tenants through the property notifies the view of the reloaded list. The
            // new TenantView then starts from these copied values, including the encrypted proxy
            // password bytes.
            Tenants = tenantsProvider.GetTenants();

            // Create new configuration with old proxy settings
            NavigationService.Navigate(nameof(TenantView), new TenantSkeletonModel(url, name, login, settings.Loglevel, settings.Proxyhost, settings.Proxyport, settings.Proxyuser, settings.Proxypasswordbytes, settings.Proxydomain, settings.Timeout), this);
        }
    }

    [RelayCommand]
    private void OpenDataPrivacy()
    {
        if (SelectedTenant is not null)
        {
            var dict = tenantRimDataService.GetDataprivacy(SelectedTenant.Id);
            // Requires the same two keys that HasDataPrivacy checks, so a missing title or text
            // does nothing.
            if (dict is not null && dict.TryGetValue("datenschutz.title", out string? title) && dict.TryGetValue("datenschutz.text", out string? text))
            {
                // The text is inserted unchanged into a white-background HTML page and shown as a
                // modal dialog.
                new HtmlContentWindow(title, $"<html style=\"background:white;\"><body>{text}</body></html>").ShowDialog();
            }
        }
    }

    [RelayCommand]
    private void OpenImpressum()
    {
        if (SelectedTenant is not null)
        {
            var dict = tenantRimDataService.GetImpressum(SelectedTenant.Id);
            if (dict is not null && dict.TryGetValue("impressum.url", out string? url))
            {
                if (IsHttpOrHttpsRegex().IsMatch(url))
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else
                {
                    messageBoxService.ShowMessage(strings.GetString("LoginImprintLinkInvalid"), strings.GetString("Error"));

                }
            }
        }
    }

    [RelayCommand]
    private void OpenAccessibility()
    {
        if (SelectedTenant is not null)
        {
            var dict = tenantRimDataService.GetAccessibility(SelectedTenant.Id);
            if (dict is not null && dict.TryGetValue("barrierefreiheit.url", out string? url))
            {
                // Uses the same scheme check as the imprint link.
                if (IsHttpOrHttpsRegex().IsMatch(url))
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else
                {
                    messageBoxService.ShowMessage(strings.GetString("LoginAccessibilityLinkInvalid"), strings.GetString("Error"));

                }
            }
        }
    }

    /// <summary>
    /// Called by the generated SelectedTenant setter. A null value leaves the earlier flags
    /// unchanged.
    /// </summary>
    partial void OnSelectedTenantChanged(TenantModel? value)
    {
        if (value is not null)
        {
            tenantsProvider.SetTenantSelected(value.Id);
            tenantsProvider.CurrentTenantId = value.Id;

            var dict = tenantRimDataService.GetDataprivacy(value.Id);
            HasDataPrivacy = dict is not null && dict.ContainsKey("datenschutz.title") && dict.ContainsKey("datenschutz.text");

            dict = tenantRimDataService.GetImpressum(value.Id);
            HasImpressum = dict is not null && dict.ContainsKey("impressum.url");

            dict = tenantRimDataService.GetAccessibility(value.Id);
            HasAccessibility = dict is not null && dict.ContainsKey("barrierefreiheit.url");

            // These computed properties read SelectedTenant but have no fields of their own, so
            // the view must be notified of them explicitly.
            OnPropertyChanged(nameof(HasPasswordReset));
            OnPropertyChanged(nameof(HasOAuth));
            OnPropertyChanged(nameof(TenantIsComplete));
            OnPropertyChanged(nameof(TenantHasOldProxyPassword));
        }
    }

    [GeneratedRegex("^https?://.*")]
    private static partial Regex IsHttpOrHttpsRegex();
}
