/*
 * Drives the sign-in sequence for the current tenant and navigates to the next view by name. The
 * login command runs on a background task. It checks the server, and a reachable server that meets
 * the minimum version gets an online login. An unreachable or too-old server falls back to an
 * offline login against locally stored data. During the online path, a failed tenant-key
 * decryption pauses the flow on a TaskCompletionSource until the view supplies the previous
 * password through the OldPasswordEntered command. Every failure path shows a message where one
 * applies and navigates back to "LoginView".
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient.Models;
using Serilog;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.ViewModels;

public partial class CheckLoginViewModel : ObservableObject
{
    private readonly ICheckLoginInteractor checkLoginInteractor;

    private readonly ILogger logger;

    private readonly IStringsProvider strings;

    private readonly IOnlineStatusService onlineStatusService;

    private readonly ICredentialsServiceRich credentialsService;

    private readonly IMessageBoxService messageBoxService;

    private readonly IUserSettingsProvider userSettings;

    private readonly ITenantProvider tenantProvider;

    private readonly IDispatcherService dispatcherService;

    private readonly IGlobalSettingsProvider globalSettingsProvider;

    /// <summary>
    /// Only the two-argument constructor sets this; otherwise it stays null and the property below
    /// resolves the service lazily.
    /// </summary>
    private readonly INavigationService? navigationService;

    /// <summary>
    /// Falls back to the service the view attaches at runtime, so a view model built with the
    /// parameterless constructor can still navigate.
    /// </summary>
    private INavigationService NavigationService => navigationService ?? this.GetService<INavigationService>();

    [ObservableProperty]
    private string status = string.Empty;

    [ObservableProperty]
    private bool isReencryptionMode;

    [ObservableProperty]
    private bool isReencrypting;

    [ObservableProperty]
    private string oldPassword = string.Empty;
    /// <summary>
    /// Created fresh for each old-password prompt inside OnlineLogin and completed by
    /// OldPasswordEntered; while it is null, that command does nothing.
    /// </summary>
    private TaskCompletionSource<bool>? oldPasswordEnteredTcs;

    /// <summary>
    /// Used when the view creates the view model directly, pulling dependencies from the
    /// application-wide provider.
    /// </summary>
    public CheckLoginViewModel() : this(App.ServiceProvider)
    {
    }

    public CheckLoginViewModel(
        IServiceProvider services)
    {
        // GetRequiredService throws if any of these registrations is missing, so construction
        // fails before any login work starts.
        checkLoginInteractor = services.GetRequiredService<ICheckLoginInteractor>();
        logger = services.GetRequiredService<ILogger>();
        strings = services.GetRequiredService<IStringsProvider>();
        onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
        credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        tenantProvider = services.GetRequiredService<ITenantProvider>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        globalSettingsProvider = services.GetRequiredService<IGlobalSettingsProvider>();
    }

    public CheckLoginViewModel(
        IServiceProvider services,
        INavigationService navigationService) : this(services)
    {
        this.navigationService = navigationService;
    }

    public virtual void RaisePropertyChanged(string propertyName)
    {
    }

    [RelayCommand]
    private Task<Task> Login()
    {
        // StartNew with an async lambda yields a Task<Task>: the outer task finishes at the
        // lambda's first await, and the inner one finishes when the whole login ends. Because the
        // work runs off the UI thread, message boxes go through dispatcherService.Invoke.
        return Task.Factory.StartNew(async () =>
        {
            try
            {
                Status = strings.GetString("StatusCheckConnection");
                try
                {
                    var serverInformation = await checkLoginInteractor.CheckServerConnection();
                    var serverVersion = new S24Version(serverInformation.RimVersion);
                    // A server below the minimum version is handled like an unreachable one, so
                    // both exceptions below lead to the offline path.
                    if (serverVersion < MinimalRimVersions.DATAPROTECTION_2022)
                    {
                        throw new RimTooOldException("Rim zu Alt", string.Empty);
                    }

                    await OnlineLogin(serverInformation);
                }
                catch (ConnectionFailedException)
                {
                    // Exceptions thrown inside OfflineLogin are not caught there; they reach the
                    // outer UiException or general handlers.
                    OfflineLogin();
                }
                catch (RimTooOldException)
                {
                    OfflineLogin();
                }
            }
            catch (UiException ex)
            {
                dispatcherService.Invoke(() =>
                {
                    messageBoxService.ShowMessage(ex.Message, ex.Title);
                });
                NavigationService.Navigate("LoginView", null, this);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler bei der Anmeldung");
                NavigationService.Navigate("LoginView", null, this);
            }
            finally
            {
                // Runs after the online or offline branch has finished, including after an early
                // return, so the status line never keeps a stale step text.
                Status = string.Empty;
            }
        });
    }

    [RelayCommand]

    private void OldPasswordEntered(bool? entered) => oldPasswordEnteredTcs?.SetResult(entered ?? false);

    private async Task OnlineLogin(GetServerInformationModel serverInformation)
    {
        try
        {
            // properties may be null; the password-reset lookup further down tolerates that.
            var properties = await checkLoginInteractor.SynchronizeRimData(serverInformation);
            // Single throws if no tenant, or more than one, matches the current id; the general
            // catch below then returns to the login view.
            var tenant = tenantProvider.GetTenants().Single(t => t.Id == tenantProvider.CurrentTenantId);

            Status = strings.GetString("StatusCheckUsernameAndPassword");
            var userInformation = await checkLoginInteractor.Login(credentialsService.Login, credentialsService.Password);

            if (globalSettingsProvider.GetGlobalSetting<bool>(GlobalSetting.USE_S24_WEBSERVICE, false))
            {
                checkLoginInteractor.SendStatistics(tenant, serverInformation);
            }
            try
            {
                // Failure here means the stored tenant key was encrypted with a different
                // password, so the user is asked for the old one to re-encrypt it.
                checkLoginInteractor.DecryptTenantKey(credentialsService.Password);
            }
            catch (DecryptionFailedException dfe)
            {
                logger.Information(dfe, "Altes Passwort wird angefragt, um den Datenbestand umzuschlüsseln");

                try
                {
                    // Setting this flag lets the view show the old-password input; the finally
                    // block clears it on every exit from the loop.
                    IsReencryptionMode = true;

                    while (true)
                    {
                        // Clears the input and the busy flag at the start of each attempt, so a
                        // retry after an empty entry starts clean.
                        OldPassword = string.Empty;
                        IsReencrypting = false;

                        oldPasswordEnteredTcs = new TaskCompletionSource<bool>();
                        // Awaits the user. false means cancel: Yes opens the tenant view for the
                        // current tenant, No goes back to login, and OnlineLogin ends without
                        // touching the database.
                        if (!await oldPasswordEnteredTcs.Task)
                        {
                            IsReencrypting = true;

                            dispatcherService.Invoke(() =>
                            {

                                if (messageBoxService.ShowMessage(strings.GetString("EncryptionOldPasswordIncorrect"), strings.GetString("Hint"), MessageButton.YesNo) == MessageResult.Yes)
                                {
                                    NavigationService.Navigate("TenantView", tenantProvider.CurrentTenantId, this);
                                }
                                else
                                {
                                    NavigationService.Navigate("LoginView", null, this);
                                }
                            });
                            return;
                        }

                        IsReencrypting = true;

                        // An empty entry shows an error and loops back to wait for a new entry
                        // instead of attempting re-encryption.
                        if (string.IsNullOrEmpty(OldPassword))
                        {
                            dispatcherService.Invoke(() =>
                            {
                                messageBoxService.ShowMessage(strings.GetString("FormFillPassword"), strings.GetString("Error"));
                            });
                            continue;
                        }

                        // If re-encryption throws, the exception leaves the loop; finally resets
                        // the mode and the outer handlers navigate to login.
                        checkLoginInteractor.ReencryptTenantKey(OldPassword, credentialsService.Password);
                        break;
                    }
                }
                finally
                {
                    IsReencryptionMode = false;
                }

            }

            // Queried only after the tenant key is usable, whether directly or after
            // re-encryption.
            var has2FA = checkLoginInteractor.Has2FA();

            Status = strings.GetString("LoginDatabaseUpdate");
            checkLoginInteractor.CreateOrMigrateDatabase();
            checkLoginInteractor.MigrateOldDatabase();

            // The flag is also stored in user settings and in tenant.Info as "True" or "False";
            // OfflineLogin compares against true.ToString() and reads the user setting for later
            // offline checks.
            userSettings.Write("Has2FA", has2FA);
            // Each tenant.Info key is inserted if absent or overwritten if present, so repeated
            // logins keep one entry per key.
            if (tenant.Info.ContainsKey("Has2FA"))
            {
                tenant.Info["Has2FA"] = has2FA.ToString();
            }
            else
            {
                tenant.Info.Add("Has2FA", has2FA.ToString());
            }

            if (tenant.Info.ContainsKey("lizenzName"))
            {
                tenant.Info["lizenzName"] = serverInformation.Lizenzname;
            }
            else
            {
                tenant.Info.Add("lizenzName", serverInformation.Lizenzname);
            }
            if (tenant.Info.ContainsKey("rimVersion"))
            {
                tenant.Info["rimVersion"] = serverInformation.RimVersion;
            }
            else
            {
                tenant.Info.Add("rimVersion", serverInformation.RimVersion);
            }

            // Defaults to true and is overridden only by a parseable "kennwort.remind" value. For
            // example, "false" gives false, while "no", a missing key or null properties leave it
            // true.
            var hasPasswordReset = true;
            if (properties?.TryGetValue("kennwort.remind", out var strHasPasswordReset) ?? false)
            {
                if (bool.TryParse(strHasPasswordReset, out bool parsedHasPasswordReset))
                {
                    hasPasswordReset = parsedHasPasswordReset;
                }
            }
            if (tenant.Info.ContainsKey("hasPasswordReset"))
            {
                tenant.Info["hasPasswordReset"] = hasPasswordReset.ToString();
            }
            else
            {
                tenant.Info.Add("hasPasswordReset", hasPasswordReset.ToString());
            }

            // Saved before the password-validity check, so the refreshed tenant info is kept even
            // when that check sends the user back to login.
            tenantProvider.SaveTenant(tenant);

            if (!checkLoginInteractor.CheckPasswordValidity(userInformation))
            {
                NavigationService.Navigate("LoginView", null, this);
                return;
            }

            if (has2FA)
            {
                // The two-factor view also receives the login model, in addition to the server
                // info, user info and properties passed to the update view.
                NavigationService.Navigate("SecondFactorView", Tuple.Create(checkLoginInteractor.GetLoginModel(), serverInformation, userInformation, properties), this);
            }
            else
            {
                NavigationService.Navigate("UpdateView", Tuple.Create(serverInformation, userInformation, properties), this);
            }
        }
        catch (UiException ex)
        {
            logger.Error(ex, "Fehler bei der Anmeldung");
            dispatcherService.Invoke(() =>
            {
                messageBoxService.ShowMessage(ex.Message, ex.Title);
            });
            NavigationService.Navigate("LoginView", null, this);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Fehler bei der Anmeldung");
            NavigationService.Navigate("LoginView", null, this);
        }
        finally
        {
            Status = string.Empty;
        }
    }

    private void OfflineLogin()
    {
        var tenant = tenantProvider.GetTenants().Single(t => t.Id == tenantProvider.CurrentTenantId);
        // The 2FA flag cached in tenant.Info from an earlier online login blocks offline use
        // before any offline state is changed.
        if (tenant.Info.TryGetValue("Has2FA", out var has2FA))
        {
            if (has2FA == true.ToString())
            {
                dispatcherService.Invoke(() =>
                {
                    messageBoxService.ShowMessage(strings.GetString("LoginOfflineDisabledInfo"), strings.GetString("Login"));
                });
                NavigationService.Navigate("LoginView", null, this);
                return;
            }
        }

        // Forced offline mode is switched on before decryption; the early returns below leave it
        // enabled.
        onlineStatusService.EnableForceOfflineMode();

        Status = strings.GetString("LoginDatabaseUpdate");
        try
        {
            // Any exception from decryption is treated as wrong credentials, because the key can
            // only be unlocked with the matching password.
            checkLoginInteractor.DecryptTenantKey(credentialsService.Password);
        }
        catch
        {
            dispatcherService.Invoke(() =>
            {
                messageBoxService.ShowMessage(strings.GetString("wrongLoginCredentials"), strings.GetString("Error"));
            });
            NavigationService.Navigate("LoginView", null, this);
            return;
        }

        // Reached only after the key has decrypted successfully.
        checkLoginInteractor.CreateOrMigrateDatabase();
        checkLoginInteractor.MigrateOldDatabase();

        // A second 2FA check, using the value the online login wrote to user settings.
        var has2FARaw = userSettings.ReadBool("Has2FA");
        if (has2FARaw)
        {
            dispatcherService.Invoke(() =>
            {
                messageBoxService.ShowMessage(strings.GetString("LoginOfflineDisabledInfo"), strings.GetString("Login"));
            });
            NavigationService.Navigate("LoginView", null, this);
            return;
        }

        Status = strings.GetString("StatusCheckUsernameAndPassword");

        // Compares against locally stored credentials, since the server cannot be asked.
        if (!checkLoginInteractor.CheckOfflinePassword(credentialsService.Login, credentialsService.Password))
        {
            dispatcherService.Invoke(() =>
            {
                messageBoxService.ShowMessage(strings.GetString("wrongLoginCredentials"), strings.GetString("Error"));
            });
            NavigationService.Navigate("LoginView", null, this);
            return;
        }

        // The locked state comes only from user settings; this path does not query the server for
        // it.
        var lockedStatus = userSettings.ReadBool("IsLocked");
        if (lockedStatus)
        {
            dispatcherService.Invoke(() =>
            {
                messageBoxService.ShowMessage(
                    "Dieser Login ist für die Benutzung von winRICH nicht freigegeben. Bitte wenden Sie sich an Ihre Verwaltung.",
                    strings.GetString("Error"));
            });
            NavigationService.Navigate("LoginView", null, this);
            return;
        }

        NavigationService.Navigate("MainView", null, this);
    }
}
