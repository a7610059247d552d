/*
 * Backs the dialog that creates a new tenant or edits an existing one, and which constructor runs
 * decides the mode: the one-argument constructor fills defaults from settings or from an
 * oauth.json config, and the two-argument one copies the given tenant and its first settings
 * entry. Save checks the form, then either applies a quick name-only or log-level-only edit, or
 * starts a background pass. That pass builds a proxy, configures the HTTP clients, may fetch an
 * OAuth token, tests the server and the login, prepares folder, key file and database, syncs
 * server data and adds or edits the tenant. IsBusy wraps that pass and drives the enabled and busy
 * bindings, and results leave through the CloseWindow and ExitApplication events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using LibData.classes.Adapters;
using LibData.classes.tools;
using LibData.Tools;
using LibData.Tools.Crypt;
using static LibData.Tools.Logging;
using LibData.classes.tools.models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.Services;
using QUANOLIO_RICH.classes.utils;
using Microsoft.Identity.Client;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using LibData.zendeNo;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Text;

namespace QUANOLIO_RICH.ViewModels
{
    public class MandantViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance. The first constructor offers the privacy link
        /// only while this is false, and a successful Save sets it back to true. Its initial value
        /// is true.
        /// </summary>
        public static bool AppDataprivacyHasBeenShown = true;

        #region abstract Properties

        private IStringsAdapter Strings => Dependencies.StringsAdapter;
        private ISCAdapter SettingsClass => Dependencies.SCAdapter;
        private ITenantsAdapter TenantsAdapter => Dependencies.TenantsAdapter;
        private IMessageBoxService MessageBoxService => Dependencies.MessageBoxService;
        private IRimHttpClient RimClient => Dependencies.RimHttpClient;
        private ILoggingAdapter LoggingAdapter => Dependencies.LoggingAdapter;
        private IApplicationDispatcherAdapter Dispatcher => Dependencies.ApplicationDispatcher;
        private IFileSystem Filesystem => Dependencies.Filesystem;
        private IDialogsProvider DialogsProvider => Dependencies.DialogsProvider;
        private QUANOLIO_RICH.classes.Adapters.IProcessStartAdapter Process => Dependencies.ProcessStartAdapter;
        private IProtectedDataAdapter ProtectedDataAdapter => Dependencies.ProtectedDataAdapter;

        #endregion

        #region private Properties

        /// <summary>
        /// Default of 15, which both constructors overwrite from settings or from the tenant.
        /// </summary>
        private int _Timeout = 15;
        private readonly bool EditMode;
        private string _Loglevel = "Error";

        #endregion

        #region public Properties
        
        #region abstract Properties

        public string Title => EditMode ? Strings.GetString("TitleMandantBearbeiten") : Strings.GetString("TitleMandantAnlegen");
        /// <summary>
        /// The kebab menu shows only while no tenant exists yet, that is, while the first tenant is
        /// being created.
        /// </summary>
        public Visibility KebabMenuVisibility => TenantsAdapter.Tenants.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// With OAuth the login comes from the token, so the user and password fields are hidden
        /// and the OAuth panel is shown instead.
        /// </summary>
        public Visibility UserDataVisibility => OAuthAuthentication ? Visibility.Collapsed : Visibility.Visible;
        public Visibility OAuthVisibility => OAuthAuthentication ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Null in create mode and set in edit mode. Delete, Save and DeleteButtonVisible branch on
        /// whether it is null.
        /// </summary>
        private readonly TenantModel Tenant;
        private readonly OAuthConfig DefaultOAuthConfig;
        /// <summary>
        /// Fixed at construction. In create mode it is the user's answer to the OAuth prompt, and
        /// in edit mode it comes from the stored tenant.
        /// </summary>
        private readonly bool OAuthAuthentication;
        #region Url
        private string _Url;
        public string Url { get => _Url; set => SetProperty(ref _Url, value); }
        /// <summary>
        /// In edit mode Url and user stay locked, which is why Save's change detection never
        /// compares them.
        /// </summary>
        public bool UrlAndUserEnabled => !EditMode && IsNotBusy;

        #endregion

        #region Name
        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        #endregion

        #region Username
        private string _Username;
        public string Username { get => _Username; set => SetProperty(ref _Username, value); }
        #endregion

        #region Password
        private string _Password;
        public string Password { get => _Password; set => SetProperty(ref _Password, value); }
        #endregion

        #region OAuthAuthenticationMode
        private AuthenticationMode _OAuthAuthenticationMode;
        public AuthenticationMode OAuthAuthenticationMode { get => _OAuthAuthenticationMode; set => SetProperty(ref _OAuthAuthenticationMode, value); }
        /// <summary>
        /// Maps a numeric index to the enum value with the same number. For example, index 1
        /// becomes the member whose value is 1, via Enum.Parse of the string "1".
        /// </summary>
        public byte OAuthAuthenticationModeIndex { get { return (byte)OAuthAuthenticationMode; } set { OAuthAuthenticationMode = (AuthenticationMode)Enum.Parse(typeof(AuthenticationMode), value.ToString()); } }
        #endregion

        #region ProxyHost
        private string _ProxyHost;
        public string ProxyHost { get => _ProxyHost; set => SetProperty(ref _ProxyHost, value); }
        #endregion

        #region ProxyPort
        private string _ProxyPort;
        public string ProxyPort { get => _ProxyPort; set => SetProperty(ref _ProxyPort, value); }
        #endregion

        #region ProxyUser
        private string _ProxyUser;
        public string ProxyUser { get => _ProxyUser; set => SetProperty(ref _ProxyUser, value); }
        #endregion

        #region ProxyPassword
        /// <summary>
        /// The decrypted proxy password as loaded in edit mode. Save compares against it to tell
        /// whether the password was changed.
        /// </summary>
        private readonly string ProxyPasswordOld;
        private string _ProxyPassword;
        public string ProxyPassword { get => _ProxyPassword; set => SetProperty(ref _ProxyPassword, value); }
        #endregion

        #region ProxyDomaine
        private string _ProxyDomaine;
        public string ProxyDomain { get => _ProxyDomaine; set => SetProperty(ref _ProxyDomaine, value); }
        #endregion

        #region Timeout
        public int Timeout { get { return _Timeout; } set { SetProperty(ref _Timeout, value); } }
        /// <summary>
        /// Accepts any value Convert.ToInt32 can read, for example "30" becomes 30. Text that is
        /// not a number throws.
        /// </summary>
        public object TimeoutRaw { get { return Timeout; } set { Timeout = Convert.ToInt32(value); } }
        #endregion

        #region Loglevel
        public string Loglevel { get { return _Loglevel; } set { SetProperty(ref _Loglevel, value); } }
        #endregion

        #region busy
        private bool _IsBusy;
        /// <summary>
        /// Only the derived properties are notified, because IsBusy itself is private and not
        /// bound.
        /// </summary>
        private bool IsBusy { get => _IsBusy; set { _IsBusy = value; OnPropertyChanged(nameof(IsNotBusy)); OnPropertyChanged(nameof(UrlAndUserEnabled)); OnPropertyChanged(nameof(BusyAnimationVisible)); } }
        public bool IsNotBusy => !IsBusy;
        public Visibility BusyAnimationVisible => IsBusy ? Visibility.Visible : Visibility.Collapsed;
        #endregion
        /// <summary>
        /// Tenant is set only by the edit constructor, so the delete button appears only when
        /// editing.
        /// </summary>
        public Visibility DeleteButtonVisible => Tenant != null ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// True when the dialog is opened with no tenants, so closing it has nothing to return to.
        /// </summary>
        public bool ExitOnClose { get; private set; }
        #endregion

        #region Commands
        private RelayCommand _CancelCmd;
        public RelayCommand CancelCmd
        {
            get
            {
                return _CancelCmd;
            }
            set
            {
                SetProperty(ref _CancelCmd, value);
            }
        }

        private RelayCommand _DeleteCmd;
        public RelayCommand DeleteCmd
        {
            get
            {
                return _DeleteCmd;
            }
            set
            {
                SetProperty(ref _DeleteCmd, value);
            }
        }

        private AsyncRelayCommand _SaveCmd;
        public AsyncRelayCommand SaveCmd
        {
            get
            {
                return _SaveCmd;
            }
            set
            {
                SetProperty(ref _SaveCmd, value);
            }
        }

        private RelayCommand _DataPrivacyAppCmd;
        public RelayCommand DataPrivacyAppCmd
        {
            get
            {
                return _DataPrivacyAppCmd;
            }
            set
            {
                SetProperty(ref _DataPrivacyAppCmd, value);
            }
        }
        #endregion
        #endregion

        #region events
        public event EventHandler CloseWindow;
        public event EventHandler ExitApplication;
        #endregion

        #region public Methods

        /// <summary>
        /// Create mode. The two prompts run synchronously in the constructor, so the dialog may ask
        /// the user questions before it is shown.
        /// </summary>
        public MandantViewModel(IDependencyContainerRich dependencies) : base(dependencies)
        {
            CancelCmd = new RelayCommand(Cancel);
            DeleteCmd = new RelayCommand(Delete);
            SaveCmd = new AsyncRelayCommand(Save);
            DataPrivacyAppCmd = new RelayCommand(DataPrivacyApp);

            EditMode = false;

            // Short-circuits: with the flag true, no message box appears at all.
            if (!AppDataprivacyHasBeenShown && MessageBoxService.ShowMessage(Strings.GetString("DataPrivacyAppLinkQuestion"), Strings.GetString("DataPrivacy"), MessageButton.YesNo) == MessageResult.Yes)
            {
                AppDataprivacyHasBeenShown = true;
                Process.Start("https://www.vendor-portal.example/app-privacy-notice");
            }

            DefaultOAuthConfig = GetDefaultOAuthConfig();
            // The OAuth question is asked only when oauth.json yielded a config. Answering No
            // keeps the password login.
            OAuthAuthentication = DefaultOAuthConfig is not null && MessageBoxService.ShowMessage(Strings.GetString("LoginOAuthMicrosoftConfigDetected"), Strings.GetString("LoginOAuthMicrosoftAuthentication"), MessageButton.YesNo) == MessageResult.Yes;
            
            if (OAuthAuthentication)
            {
                Url = DefaultOAuthConfig.Url;
                Name = DefaultOAuthConfig.Description;
            }
            else
            {
                Url = SettingsClass.StandardUrl;
                Name = SettingsClass.StandardBezeichnung;
            }
            ProxyHost = SettingsClass.StandardProxyHost;
            ProxyPort = SettingsClass.StandardProxyPort;
            ProxyDomain = SettingsClass.StandardProxyDomain;
            Timeout = SettingsClass.StandardTimeout;
            Loglevel = SettingsClass.StandardLogLevel;
            // Exiting on close only applies when this would be the first tenant.
            ExitOnClose = TenantsAdapter.Tenants.Count == 0;
        }

        /// <summary>
        /// Edit mode. All proxy, timeout and log-level values come from Settings[0], the tenant's
        /// first settings entry.
        /// </summary>
        public MandantViewModel(IDependencyContainerRich dependencies, TenantModel tenant) : base(dependencies)
        {
            CancelCmd = new RelayCommand(Cancel);
            DeleteCmd = new RelayCommand(Delete);
            SaveCmd = new AsyncRelayCommand(Save);
            DataPrivacyAppCmd = new RelayCommand(DataPrivacyApp);
            
            EditMode = true;
            Tenant = tenant;
            DefaultOAuthConfig = GetDefaultOAuthConfig();
            // No prompt here: OAuth use follows the stored tenant. DefaultOAuthConfig is still
            // loaded, because Save falls back to it when the tenant has no OAuthConfig of its own.
            OAuthAuthentication = Tenant.HasOAuthConfig();
            
            // oAuth
            OAuthAuthenticationMode = Tenant.OAuthConfig?.AuthenticationMode ?? default;

            // Hauptdaten
            Url = Tenant.Url;
            Name = Tenant.Name;
            Username = Tenant.Login;

            // Proxieinstellungen
            ProxyHost = Tenant.Settings[0].Proxyhost;
            ProxyPort = Tenant.Settings[0].Proxyport;
            ProxyUser = Tenant.Settings[0].Proxyuser;
            try
            {
                // The stored bytes are protected for the current Windows user. A null or empty
                // array means no password and gives the empty string, the same form Save writes
                // when the password is empty.
                ProxyPasswordOld = Tenant.Settings[0].Proxypasswordbytes is not null && Tenant.Settings[0].Proxypasswordbytes.Length != 0 ? Encoding.UTF8.GetString(ProtectedDataAdapter.Unprotect(Tenant.Settings[0].Proxypasswordbytes, null, DataProtectionScope.CurrentUser)) : string.Empty;
                ProxyPassword = ProxyPasswordOld;
            }
            catch
            {
                // If unprotecting fails, ProxyPasswordOld and ProxyPassword both stay null, and
                // Save's comparisons treat null like the empty string.
                LoggingAdapter.Error("Proxypasswort konnte nicht entschützt werden.");
            }
            ProxyDomain = Tenant.Settings[0].Proxydomain;

            // Timeout
            Timeout = Tenant.Settings[0].Timeout;

            // LogLevel
            Loglevel = Tenant.Settings[0].Loglevel;

            TenantsList.SelectedTenant.DetectEncryptionMode();

            ExitOnClose = false;
        }
        #endregion

        #region private Methofs
        /// <summary>
        /// Returns whatever JsonConfig.ReadOAuthConfig yields for oauth.json in the config data
        /// path. The callers treat null as "no OAuth configuration present".
        /// </summary>
        private OAuthConfig GetDefaultOAuthConfig()
        {
            var jsonConfig = new JsonConfig(Filesystem);
            return jsonConfig.ReadOAuthConfig(Path.Combine(SettingsClass.DataPathConfig, "oauth.json"));
        }

        private void Cancel()
        {
            // With no tenant saved yet there is nowhere to go back to, so cancelling asks and then
            // exits the whole application. Answering No leaves the dialog open.
            if (TenantsAdapter.Tenants.Count == 0)
            {
                if (MessageBoxService.ShowMessage(Strings.GetString("AlertCloseAddTenantDialog"), Strings.GetString("Achtung"), 
                    MessageButton.YesNo) == MessageResult.Yes)
                {
                    ExitApplication?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                CloseWindow?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Delete()
        {
            if (MessageBoxService.ShowMessage(Strings.GetString("AlertResetDataConfirm"), Strings.GetString("MandantLoeschen"), MessageButton.YesNo) == MessageResult.Yes)
            {
                // Removes the tenant by its position in the tenants list, then closes the dialog.
                // The button is only visible in edit mode.
                TenantsAdapter.RemoveTenant(TenantsAdapter.Tenants.IndexOf(Tenant));
                CloseWindow?.Invoke(this, EventArgs.Empty);
            }
        }

        private void DataPrivacyApp()
        {
            Process.Start("https://www.vendor-portal.example/app-privacy-notice");
        }

        /// <summary>
        /// Runs on the UI thread up to the fast paths. Every early exit returns a finished task so
        /// that the async command completes.
        /// </summary>
        private Task Save()
        {
            string urlSave = Url;

            // Url normalisieren: "/" am Ende entfernen, "/webservice/apps" entfernen
            if (urlSave.EndsWith("/"))
            {
                urlSave = urlSave.TrimEnd('/');
            }
            if (urlSave.EndsWith("/webservice/apps"))
            {
                // The number 16 is the length of "/webservice/apps", so only that suffix is cut
                // off.
                urlSave = urlSave.Substring(0, urlSave.Length - 16);
            }

            // Only the empty string is rejected here. In OAuth create mode Username and Password
            // are still null, so they pass these checks and get filled later from the token.
            if (urlSave == "")
            {
                Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(Strings.GetString("FormFillServerAddress")));
                return Task.Run(() => { });
            }
            
            if (Username == "")
            {
                Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(Strings.GetString("FormFillUsername")));
                return Task.Run(() => { });
            }
            
            if (Password == "")
            {
                Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(Strings.GetString("FormFillPassword")));
                return Task.Run(() => { });
            }

            // Edit mode: find out whether a light update is enough or a full reconnect and re-save
            // is needed.
            if (Tenant is not null)
            {
                var settings = Tenant.Settings[0];
                
                // Proxy-Einstellungen haben sich geändert
                bool proxyChanged = ProxyDomain != settings.Proxydomain ||
                                    ProxyUser != settings.Proxyuser ||
                                    ProxyHost != settings.Proxyhost ||
                                    ProxyPort != settings.Proxyport ||
                                    Timeout != settings.Timeout;

                // In OAuth mode a changed authentication mode counts like a proxy change, so it
                // forces the full path.
                if (OAuthAuthentication && Tenant.OAuthConfig is not null)
                {
                    proxyChanged = proxyChanged || Tenant.OAuthConfig.AuthenticationMode != OAuthAuthenticationMode;
                }
                
                // Name geändert (nur wenn Proxy nicht geändert)
                bool nameChanged = (Name != Tenant.Name) && !proxyChanged;
                
                // Loglevel geändert (nur wenn Proxy nicht geändert)
                bool logLevelChanged = (Loglevel != settings.Loglevel) && !proxyChanged && (ProxyPassword ?? string.Empty) == (ProxyPasswordOld ?? string.Empty);

                // Proxy-Passwort spezielle Logik
                if (!string.IsNullOrEmpty(ProxyPasswordOld) && !string.IsNullOrEmpty(ProxyPassword))
                {
                    // When both the old and the new proxy password are set, a rename only takes
                    // the quick path if the password is unchanged.
                    nameChanged = nameChanged && (ProxyPassword == ProxyPasswordOld);
                }
                else if (string.IsNullOrEmpty(settings.Proxypassword) && !string.IsNullOrEmpty(ProxyPassword))
                {
                    // Compares the new password with settings.Proxypassword, not with the
                    // decrypted ProxyPasswordOld. When that property is empty and a new password
                    // was entered, the quick rename path is skipped.
                    nameChanged = false;
                }

                // The rename path wins over the log-level path. Example: only Name edited means
                // EditTenant(Id, Name) runs and the dialog closes with no network call.
                if (nameChanged)
                {
                    TenantsAdapter.EditTenant(Tenant.Id, Name);
                    CloseWindow?.Invoke(this, EventArgs.Empty);
                    return Task.Run(() => { });
                }
                else if (logLevelChanged)
                {
                    // Changes the existing first settings entry in place, then passes it on as a
                    // one-item list.
                    settings.Loglevel = Loglevel;
                    TenantsAdapter.EditTenant(Tenant.Id, new() { settings });
                    CloseWindow?.Invoke(this, EventArgs.Empty);
                    return Task.Run(() => { });
                }
            }
            
            // StartNew with an async lambda returns the outer task, which completes when the
            // lambda reaches its first await rather than at its end. IsBusy, reset in finally,
            // covers the whole run.
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    IsBusy = true;
                    // Applied before connecting, so everything logged during the test uses the
                    // chosen level.
                    LoggingAdapter.SetLevel(Loglevel);
                    // The proxy is built from the current form values, so a connection test always
                    // uses the edited settings.
                    IWebProxy proxy = Dependencies.RimHttpClientProvider.CreateProxy(ProxyDomain, ProxyHost, ProxyUser, ProxyPassword, ProxyPort);

                    // The pattern matches if the text has "http:" or "https:", a slash or a dot. A
                    // bare word with none of these, such as "mytown", gets the fixed domain suffix
                    // appended.
                    if (!Regex.IsMatch(urlSave, "https?:|/|\\."))
                    {
                        urlSave = urlSave + ".council-portal.example";
                    }

                    // Utils.AddHttpsToUrl changes urlSave by reference before the client is set up
                    // with it.
                    Utils.AddHttpsToUrl(ref urlSave);
                    // The same proxy goes to both client providers, so every client uses one proxy
                    // setup.
                    Dependencies.S24ClientProvider.SetProxy(proxy);
                    Dependencies.RimHttpClientProvider.SetupClient(urlSave, Timeout, proxy);

                    if (OAuthAuthentication)
                    {
                        try
                        {
                            // The token request is dispatched to the UI thread and its inner task
                            // is awaited.
                            await Application.Current.Dispatcher.Invoke(async () =>
                            {
                                // Edit mode prefers the tenant's stored OAuth settings. Create
                                // mode, or a tenant without its own config, uses oauth.json.
                                var tokenConfig = Tenant?.OAuthConfig ?? DefaultOAuthConfig;
                                var result = await AzureConnector.GetAccessToken(tokenConfig.ClientId, tokenConfig.TenantId, tokenConfig.Scopes, OAuthAuthenticationMode) as AuthenticationResult;
                                // Der RimHttpClient nutzt einen eigenen AccessToken
                                RimClient.OAuthAccessToken = result;
                                // Die Webviews nutzen den AzureConnector Token
                                RimWebviewHttpClient.OAuthAccessToken = result;
                                // The later login test and the key-file hash use these
                                // token-derived values as username and password.
                                Username = AzureConnector.AccessToken.Account.Username;
                                Password = result.Account.HomeAccountId.Identifier;
                            });
                        }
                        catch (Exception e)
                        {
                            // On a token failure the pass stops after the message. The finally
                            // block still clears IsBusy.
                            LoggingAdapter.LogException("(Azure) Fehler beim Auslesen des AccessToken", LogLevel.Error, e);
                            Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(e.Message, Strings.GetString("LoginOAuthMicrosoftAuthentication")));
                            return;
                        }
                    }

                    // Declared outside the try blocks because the login, naming and sync steps
                    // below all read it.
                    RimHttpClient.Models.GetServerInformationModel getServerInformationModel;
                    try
                    {
                        // Any failure here causes one retry after the URL is rewritten by
                        // Utils.SwitchProtocols and the client is rebuilt with it. Only an error
                        // on that second call is reported.
                        getServerInformationModel = await RimClient.GetServerInformation();
                    }
                    catch
                    {
                        Utils.SwitchProtocols(ref urlSave);
                        Dependencies.RimHttpClientProvider.SetupClient(urlSave, Timeout, proxy);
                        try
                        {
                            getServerInformationModel = await RimClient.GetServerInformation();
                        }
                        catch (Exception ex)
                        {
                            LoggingAdapter.LogException("Fehler bei Testen der Verbindung", LogLevel.Error, ex);
                            Dispatcher.RunAsync(() =>
                            {
                                if (ex is RimException rimEx)
                                {
                                    // A RimException shows the numeric HTTP status and reason. Any
                                    // other error shows its message.
                                    MessageBoxService.ShowMessage($"{Strings.GetString("AlertNoConnectionToServerAddress")} {(int)rimEx.StatusCode} {rimEx.ReasonPhrase}");
                                }
                                else
                                {
                                    MessageBoxService.ShowMessage($"{Strings.GetString("AlertNoConnectionToServerAddress")} {ex.Message}");
                                }
                            });
                            // No tenant data has been written yet when this return happens.
                            return;
                        }
                    }
                    

                    // Anmeldung testen
                    if (await IsLoginCorrect())
                    {
                        // Name automatisch füllen falls leer
                        if (string.IsNullOrEmpty(Name))
                        {
                            // The server's license name is used only when the user left the name
                            // empty.
                            Name = getServerInformationModel.Lizenzname;
                        }

                        // Pfad bestimmen
                        if (Tenant is null)
                        {
                            // A new tenant's folder name comes from the last existing tenant via
                            // GetPath(true).
                            var lastTenant = TenantsAdapter.Tenants.LastOrDefault();
                            if (lastTenant is not null)
                            {
                                string path = lastTenant.GetPath(true);
                                SettingsClass.ClientPath = Path.Combine(SettingsClass.DataPathTenants, path);
                            }
                            else
                            {
                                // Used only when no tenant exists yet, so the first tenant gets
                                // the folder "001".
                                SettingsClass.ClientPath = Path.Combine(SettingsClass.DataPathTenants, "001");
                            }
                        }
                        else
                        {
                            // Edit mode reuses the tenant's folder as computed by GetPath with
                            // withEightDigitDate false.
                            SettingsClass.ClientPath = Path.Combine(SettingsClass.DataPathTenants, Tenant.GetPath(withEightDigitDate: false));
                        }
                        
                        // Daten-Ordner erstellen falls nicht vorhanden
                        var dataDir = Filesystem.DirectoryInfo.New(Path.Combine(SettingsClass.ClientPath, "data"));
                        // Created before the key file and the database, which are both written
                        // into this data folder.
                        if (!dataDir.Exists)
                        {
                            dataDir.Create();
                        }

                        if (Tenant is null)
                        {
                            LoggingAdapter.Debug("Being GenerateAndEncryptKeyFile");
                            // Must run before the database is created, because it sets the
                            // database password that UpdateOrCreate then uses.
                            if (!GenerateAndEncryptKeyFile())
                            {
                                try
                                {
                                    LoggingAdapter.Debug("Being delete inconsitent tenant");
                                    // Removes the whole new tenant folder so no half-built tenant
                                    // without a key file is left behind.
                                    Filesystem.DirectoryInfo.New(Path.Combine(SettingsClass.ClientPath)).Delete(recursive: true);
                                    LoggingAdapter.Debug("End delete inconsitent tenant");
                                }
                                catch (Exception e)
                                {
                                    LoggingAdapter.LogException("Fehler beim Löschen des Verzeichnisses.", LogLevel.Error, e);
                                }
                                LoggingAdapter.Error("Error GenerateAndEncryptKeyFile");

                                Dispatcher.RunAsync(() =>
                                {
                                    MessageBoxService.ShowMessage(Strings.GetString("EncryptionErrorTenantCreationRestart"), Strings.GetString("Error"));
                                });
                                return;
                            }
                            else
                            {
                                LoggingAdapter.Debug("End GenerateAndEncryptKeyFile");
                            }
                        }

                        // The database is created only if RICH.sqlite is missing. An existing file
                        // is left as it is.
                        if (!Filesystem.File.Exists(Path.Combine(SettingsClass.ClientPath, "data", "RICH.sqlite")))
                        {
                            // db anlegen
                            try
                            {
                                Dependencies.RichDbContextProvider.UpdateOrCreate();
                            }
                            catch (FileNotFoundException)
                            {
                                // A FileNotFoundException here leads to the
                                // runtime-redistributable dialog, and the save stops.
                                Dispatcher.RunAsync(() => DialogsProvider.InvokeVCRedist2015Till2022Message());
                                return;
                            }
                        }
                        
                        var tenantRimDataService = new TenantRimDataService(Dependencies);
                        bool dataPrivacyHasChanged = false;
                        // Servers at or above the DATAPROTECTION_2022 version are synced from
                        // their properties. Older servers are synced from the server information
                        // alone.
                        if (SettingsClass.CheckMinRIMVersionServer(RIMVersions.DATAPROTECTION_2022, getServerInformationModel.RimVersion))
                        {
                            Dictionary<string, string> rimProperties;
                            try
                            {
                                rimProperties = await RimClient.GetProperties();
                            }
                            catch (Exception e)
                            {
                                // If reading the properties fails, it is only logged at Info, and
                                // both sync steps below are skipped without stopping the save.
                                rimProperties = null;
                                LoggingAdapter.LogException("Fehler beim Abrufen der Properties", LogLevel.Info, e);
                            }

                            if (rimProperties is not null)
                            {
                                tenantRimDataService.SynchronizeRimData(rimProperties, Tenant);
                                // Returns whether the privacy text changed. Only then is the
                                // privacy dialog shown.
                                dataPrivacyHasChanged = await tenantRimDataService.SynchronizeDataprivacy(getServerInformationModel, rimProperties);
                            }
                        }
                        else
                        {
                            tenantRimDataService.SynchronizeRimData(getServerInformationModel, Tenant);
                            dataPrivacyHasChanged = await tenantRimDataService.SynchronizeDataprivacy(getServerInformationModel);
                        }

                        if (dataPrivacyHasChanged)
                        {
                            // Datenschutz anzeigen
                            Dictionary<string, string> propsDataprivacy = null;
                            string dataprivacyPath = Path.Combine(SettingsClass.ClientPath, "data", "strings", "ds.json");
                            // The dialog is only shown if the sync left a ds.json file in the
                            // tenant's strings folder.
                            if (Filesystem.File.Exists(dataprivacyPath))
                            {
                                propsDataprivacy = new JsonConfig(Dependencies.Filesystem).ReadJsonConfig(dataprivacyPath, true);
                            }

                            if (propsDataprivacy is not null)
                            {
                                // Both keys are read with the dictionary indexer, which throws if
                                // a key is missing.
                                var title = propsDataprivacy["datenschutz.title"];
                                var text = propsDataprivacy["datenschutz.text"];
                                Dispatcher.RunAsync(() => DialogsProvider.ShowHtmlMessageBox(title, text));
                            }
                        }

                        // Stays null if protection fails, and is then saved as null. The edit
                        // constructor treats null the same as an empty array.
                        byte[] proxyPassword = null;
                        try
                        {
                            // An empty password is stored as a zero-length array, which the edit
                            // constructor reads back as the empty string.
                            proxyPassword = !string.IsNullOrEmpty(ProxyPassword) ? ProtectedDataAdapter.Protect(Encoding.UTF8.GetBytes(ProxyPassword), null, DataProtectionScope.CurrentUser) : new byte[0];
                        }
                        catch
                        {
                            LoggingAdapter.Error("Proxypasswort konnte nicht geschützt werden.");
                        }

                        // Always saved as a single entry, which is why everything else only reads
                        // Settings[0].
                        var tenantSettings = new List<TenantSettingsModel>()
                        {
                            new TenantSettingsModel()
                            {
                                Proxyhost = ProxyHost,
                                Proxydomain = ProxyDomain,
                                Proxypasswordbytes = proxyPassword,
                                Proxyport = ProxyPort,
                                Proxyuser = ProxyUser,
                                Timeout = Timeout,
                                Loglevel = Loglevel
                            }
                        };

                        // Mandant hinzufügen bzw. bearbeiten
                        try
                        {
                            if (Tenant is null)
                            {
                                OAuthConfig oAuthConfig = null;
                                if (OAuthAuthentication)
                                {
                                    // Copies the default config and adds the chosen authentication
                                    // mode, so the tenant keeps its own OAuth settings.
                                    oAuthConfig = new OAuthConfig()
                                    {
                                        Provider = DefaultOAuthConfig.Provider,
                                        AppProxy = DefaultOAuthConfig.AppProxy,
                                        ClientId = DefaultOAuthConfig.ClientId,
                                        TenantId = DefaultOAuthConfig.TenantId,
                                        Scopes = DefaultOAuthConfig.Scopes,
                                        AuthenticationMode = OAuthAuthenticationMode                                        
                                    };
                                }

                                TenantsAdapter.AddTenant(
                                    Username,
                                    Name,
                                    urlSave,
                                    tenantSettings,
                                    oAuthConfig
                                );
                            }
                            else
                            {
                                OAuthConfig oAuthConfig = null;
                                if (OAuthAuthentication)
                                {
                                    // Changes the tenant's existing OAuth object in place before
                                    // passing it to EditTenant.
                                    oAuthConfig = Tenant.OAuthConfig;
                                    oAuthConfig.AuthenticationMode = OAuthAuthenticationMode;
                                }
                                    
                                TenantsAdapter.EditTenant(Tenant.Id, Name, tenantSettings, oAuthConfig);
                            }
                            // Set after a successful save, so the first constructor stops offering
                            // the privacy link.
                            AppDataprivacyHasBeenShown = true;
                            CloseWindow?.Invoke(this, EventArgs.Empty);
                        }
                        catch (Exception ex)
                        {
                            // The error message is appended directly to the localized prefix, with
                            // no separator.
                            Dispatcher.RunAsync(() => MessageBoxService.ShowMessage($"{Strings.GetString("SavingTenantError")}{ex.Message}"));
                            return;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit path, including the early returns, so the form is always
                    // unlocked again.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Returns true when the server accepts the credentials or asks for a second factor. Every
        /// failure shows a message and returns false.
        /// </summary>
        private async Task<bool> IsLoginCorrect()
        {
            try
            {
                var loginResult = await RimClient.Login(Username, Password);
                // Parsed as (not Success and SecondFactorStatus > -1) or Success. Example: Success
                // false with status 0 gives true, while status -1 gives false and shows
                // FailureReason.
                if (!loginResult.Success && loginResult.SecondFactorStatus > -1 || loginResult.Success)
                {
                    // Zwei-Faktor nötig oder Anmeldung erfolgreich
                    return true; 
                }
                else
                {
                    Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(loginResult.FailureReason));
                    return false;
                }
            }
            catch (RimException ex)
            {
                // Server errors log and show the status code, the reason and any failure reason
                // from the response model.
                LoggingAdapter.LogException($"Fehler beim Testen der Logindaten - ({ex.StatusCode}) {ex.ReasonPhrase} - {ex.ResponseModel?.FailureCode}/{ex.ResponseModel?.FailureReason}", LogLevel.Error, ex);
                Dispatcher.RunAsync(() => MessageBoxService.ShowMessage($"{Strings.GetString("ErrorOccured")} - ({ex.StatusCode}) {ex.ReasonPhrase} {ex.ResponseModel?.FailureReason}"));
                return false;
            }
            catch (Exception ex)
            {
                LoggingAdapter.LogException("Fehler beim Testen der Logindaten - " + ex.Message, LogLevel.Error, ex);
                Dispatcher.RunAsync(() => MessageBoxService.ShowMessage(Strings.GetString("ErrorOccured") + " - " + ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Creates the tenant's random data key and stores it encrypted under a key derived from
        /// the login password. Returns false if any step in the try fails.
        /// </summary>
        private bool GenerateAndEncryptKeyFile()
        {
            RandomNumberGenerator rng = RandomNumberGenerator.Create();
            // 32 random bytes give a 256-bit key.
            byte[] keyBytes = new byte[32];
            rng.GetBytes(keyBytes);
            
            // The key and the database password are set before the try, so they stay set even when
            // the method later returns false.
            Application.Encryptor.Key = keyBytes;
            // BitConverter.ToString gives dash-separated hex, and removing the dashes makes a
            // plain hex string. For example, bytes AB and 01 become "AB-01", then "AB01".
            Dependencies.RichDbContextProvider.SetDbPassword(BitConverter.ToString(Utils.PadDbKey(Application.Encryptor.Key)).Replace("-", string.Empty));
            try
            {
                // A fresh 32-byte salt for each tenant, stored in tenant.cfg so the hash can be
                // computed again later.
                byte[] argon2Salt = new byte[32];
                rng.GetBytes(argon2Salt);

                LoggingAdapter.Debug("Begin Create Argon2 Hash");
                // In OAuth mode Password holds the token's account identifier, so that value is
                // what this key is derived from.
                byte[] argon2Hash = HashingUtils.CreateArgon2Hash(Password, argon2Salt, "2019");
                LoggingAdapter.Debug("End Create Argon2 Hash");
                LoggingAdapter.Debug($"Argon2 Hash length: {argon2Hash.Length} bytes");

                // The Argon2 hash is the AES key that encrypts the tenant key into tenant.aes.
                var aesCrypt = new AesCrypt
                {
                    Key = argon2Hash
                };
                LoggingAdapter.Debug("Begin Write Key File");
                ((ICrypt)aesCrypt).WriteFile(Application.Encryptor.Key, Path.Combine(SettingsClass.ClientPath, "data", "tenant.aes"));
                LoggingAdapter.Debug("End Write Key File");
                LoggingAdapter.Debug("Save Argon2 salt and config");
                var bytes = new List<byte>();
                // tenant.cfg holds two lines: the salt in Base64, then the string "2019" in
                // Base64, matching the value passed to CreateArgon2Hash.
                bytes.AddRange(Encoding.UTF8.GetBytes(Convert.ToBase64String(argon2Salt)));
                bytes.AddRange(Encoding.UTF8.GetBytes(Environment.NewLine));
                bytes.AddRange(Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes("2019"))));
                var saveSalt = new FileUtils(Filesystem).WriteByteArrayToFile(Path.Combine(SettingsClass.ClientPath, "data", "tenant.cfg"), bytes.ToArray());
                LoggingAdapter.Debug("Save Argon2 salt and config. Result: " + (saveSalt ? "sucess" : "failure"));
                // The result of writing tenant.cfg becomes the method's result.
                return saveSalt;
            }
            catch (Exception ex)
            {
                // Logged through the static Logging class, not through LoggingAdapter.
                Logging.LogException("Fehler beim Generieren des Keys.", LogLevel.Error, ex);
                return false;
            }
        }
        #endregion
    }
}
