/*
 * Collects a name, email address and optional message, checks them, and sends them with
 * environment details and base64-encoded log files to one of two HTTP feedback clients. Send runs
 * its work on a thread-pool task, so message boxes and navigation go through the dispatcher
 * service. ToAdministration, set through Parameter, picks the client; together with
 * CurrentTenantOnly it also decides which tenants' users, licences, versions and log files are
 * included. IsRunning covers the whole send and is reset in a finally block. Send failures are
 * logged and turned into a false result instead of being rethrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Models.Feedback;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.ViewModels;

public partial class SendLogFilesViewModel : ObservableObject, ISupportParameter
{
    private readonly Providers.ITenantProvider tenantProvider;
    private readonly Services.IDataPathService dataPathService;
    private readonly IFileSystem fileSystem;
    private readonly IMessageBoxService messageBoxService;
    private readonly Providers.IStringsProvider strings;
    private readonly IS24HttpClient s24HttpClient;
    private readonly IRimHttpClient rimHttpClient;
    private readonly ILogger logger;
    private readonly IDispatcherService dispatcherService;

    private INavigationService NavigationService => this.GetService<INavigationService>();

    [ObservableProperty] private bool isRunning = false;
    [ObservableProperty] private bool toAdministration = false;

    public object? Parameter 
    { 
        get => ToAdministration;
        // Any value that is not a boxed true, including null, sets ToAdministration to false.
        set => ToAdministration = value is bool b && b;
    }

    public SendLogFilesViewModel() : this(App.ServiceProvider)
    {

    }

    /// <summary>
    /// Every dependency is resolved with GetRequiredService, so a missing registration throws here
    /// during construction rather than later during Send.
    /// </summary>
    public SendLogFilesViewModel(IServiceProvider services)
    {
        tenantProvider = services.GetRequiredService<Providers.ITenantProvider>();
        dataPathService = services.GetRequiredService<Services.IDataPathService>();
        fileSystem = services.GetRequiredService<IFileSystem>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        strings = services.GetRequiredService<Providers.IStringsProvider>();
        s24HttpClient = services.GetRequiredService<IS24HttpClient>();
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        logger = services.GetRequiredService<ILogger>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
    }

    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private string email = string.Empty;
    [ObservableProperty] private string message = string.Empty;
    [ObservableProperty] private bool currentTenantOnly = false;

    public virtual void RaisePropertyChanged(string propertyName) { }

    [RelayCommand]
    private Task Send()
    {
        // Task.Run moves validation, gathering and sending off the calling thread, which is why
        // each message box below is wrapped in dispatcherService.Invoke.
        return Task.Run(async () =>
        {
            try
            {
                // Eingaben prüfen
                IsRunning = true;
                // Only an exactly empty string is rejected, so whitespace passes; every early
                // return still runs the finally block, which resets IsRunning.
                if (Name == string.Empty)
                {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("FeedbackFrageName"), strings.GetString("SendLogFiles"))
                    );
                    return;
                }
                if (Email == string.Empty)
                {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("FeedbackFrageEmail"), strings.GetString("SendLogFiles"))
                    );
                    return;
                }
                // Email-Addresse prüfen
                try
                {
                    if (new MailAddress(Email).Address != Email)
                        throw new Exception();
                }
                catch
                {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("FeedbackInvalidEmailAddress"), strings.GetString("SendLogFiles"))
                    );
                    return;
                }

                if (Message == string.Empty)
                {
                    // res starts as No and is assigned inside the dispatched lambda; the check
                    // below reads it after Invoke returns, so an empty message is sent only on an
                    // explicit Yes.
                    MessageResult res = MessageResult.No;
                    dispatcherService.Invoke(
                        () => res = messageBoxService.ShowMessage(strings.GetString("FeedbackFrageKommentar"), strings.GetString("SendLogFiles"), MessageButton.YesNo)
                    );
                    if (res == MessageResult.No)
                        return;
                }

                //Informationen einholen
                object information = GatherInformation();
                bool success;
                // The same gathered payload goes to either the administration client or the S24
                // client, never both.
                if (ToAdministration)
                    success = await SendFeedbackToAdministration(information);
                else
                    success = await SendFeedback(information);

                // On success the confirmation is shown before navigating back; on failure the view
                // stays open and the error text depends on the target.
                dispatcherService.Invoke(() =>
                {
                    if (success)
                    {
                        messageBoxService.ShowMessage(strings.GetString("FeedbackSendenErfolg"));
                        GoBack();
                        return;
                    }
                    messageBoxService.ShowMessage(ToAdministration ? strings.GetString("FeedbackSendenFehlerAdministration") : strings.GetString("FeedbackSendenFehler"));
                });
            }
            finally
            {
                IsRunning = false;
            }
        });
    }

    /// <summary>
    /// Returns one dictionary per found log file, with keys "content" (base64) and "name". Tenant
    /// selection matches GetTenantInformation: all tenants only when neither CurrentTenantOnly nor
    /// ToAdministration is set, otherwise just the current tenant.
    /// </summary>
    private List<Dictionary<string, string>> GatherLogFiles()
    {
        List<Dictionary<string, string>> logfiles = [];
        List<IFileInfo> logfilesToReport = [];

        //tenantspezifische Logfiles finden
        foreach (var tenant in tenantProvider.GetTenants().Where(t => (!CurrentTenantOnly && !ToAdministration) || t.Id == tenantProvider.CurrentTenantId))
        {
            try
            {
                // The d3 format pads the id to at least three digits, e.g. id 7 gives the prefix
                // "tenant_007".
                var logFileNameStartsWith = $"tenant_{tenant.Id:d3}";
                // The log directory is enumerated again for each tenant; a failure for one tenant
                // is logged and the loop goes on with the next.
                logfilesToReport.AddRange(fileSystem.DirectoryInfo.New(dataPathService.AppLogsPath).EnumerateFiles().Where(f => f.Name.StartsWith(logFileNameStartsWith) && f.Name.EndsWith(".log")));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Ermitteln der Log-Dateien (Mandantenbezogen)");
            }
        }
        // gemeinsame Logfiles finden
        try
        {
            // Shared files are added after the tenant-specific ones regardless of tenant
            // selection.
            var logFileNameStartsWith = "winrich";
            logfilesToReport.AddRange(fileSystem.DirectoryInfo.New(dataPathService.AppLogsPath).EnumerateFiles().Where(f => f.Name.StartsWith(logFileNameStartsWith) && f.Name.EndsWith(".log")));
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Fehler beim Ermitteln der Log-Datein (Mandantübergreifend)");
        }
        // gefundene Logfiles einlesen
        foreach (var logfileToReport in logfilesToReport)
        {
            // The stream is opened with FileShare.ReadWrite and Delete so files still held open by
            // the logger can be read.
            try
            {
                // Logfile einlesen
                using FileSystemStream fileStream = fileSystem.FileStream.New(logfileToReport.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using MemoryStream memoryStream = new();
                // The whole file is buffered in memory before base64 encoding.
                fileStream.CopyTo(memoryStream);

                logfiles.Add(new()
                {
                    { "content", Convert.ToBase64String(memoryStream.ToArray()) },
                    { "name", logfileToReport.Name }
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Lesen der Logdateien");

                // A read failure still produces an entry under the file's name, holding an ASCII
                // note with the exception message, so the payload keeps one entry per found file.
                logfiles.Add(new()
                {
                    { "content", Convert.ToBase64String(Encoding.ASCII.GetBytes("Logdatei kann nicht ermittelt werden:\n" + ex.Message)) },
                    { "name", logfileToReport.Name }
                });
            }
        }
        // Ergebnis liefern
        return logfiles;
    }

    /// <summary>
    /// Member names of the anonymous object are what the HTTP clients receive. Several version
    /// fields are sent as empty strings, and GatherLogFiles runs last, after the tenant details.
    /// </summary>
    private object GatherInformation()
    {
        var tenantInformation = GetTenantInformation();
        object information = new
        {
            Email,
            Name,
            UserNames = tenantInformation.UserNames,
            LicenseNames = tenantInformation.LicenseNames,
            Message,
            appName = Application.ResourceAssembly.GetName().Name,
            appVersion = Application.ResourceAssembly.GetName().Version,
            osPlatform = Environment.OSVersion.Platform.ToString(),
            osName = RuntimeInformation.OSDescription,
            netFrameworkVersion = string.Empty,
            rimVersion = tenantInformation.RimVersions,
            javaVersion = string.Empty,
            coreVersion = string.Empty,
            openSslVersion = string.Empty,
            screenResolutions = GetScreenResolutions(),
            logfiles = GatherLogFiles(),
        };

        return information;
    }

    private static string GetScreenResolutions()
    {
        // The virtual screen spans all monitors, e.g. two 1920x1080 screens side by side give
        // "3840x1080".
        return $"{SystemParameters.VirtualScreenWidth}x{SystemParameters.VirtualScreenHeight}";
    }

    private TenantInformation GetTenantInformation()
    {
        // The tenant filter is the same as in GatherLogFiles, so the user and licence details
        // match the log files sent.
        var tenants = tenantProvider.GetTenants().Where(t => (!CurrentTenantOnly && !ToAdministration) || t.Id == tenantProvider.CurrentTenantId).ToArray();
        string userNames;
        string lizenzNames = string.Empty;
        string rimVersions = string.Empty;
        // With exactly one tenant the raw login and values are used without id prefixes. A missing
        // "lizenzName" or "rimVersion" key is written back into that tenant's Info with an empty
        // value. Zero tenants fall into the else branch and yield empty strings.
        if (tenants.Count() == 1)
        {
            var tenant = tenants[0];
            userNames = tenant.Login;
            if (tenant.Info != null)
            {
                if (tenant.Info.TryGetValue("lizenzName", out string? value))
                    lizenzNames = value;
                else
                    tenant.Info.Add("lizenzName", lizenzNames);

                if (tenant.Info.TryGetValue("rimVersion", out string? value2))
                    rimVersions = value2;
                else
                    tenant.Info.Add("rimVersion", rimVersions);
            }
        }
        else
        {
            // Ids prefix each entry, e.g. tenants 1 and 2 give "(1) u1, (2) u2".
            userNames = string.Join(", ", tenants.Select(t => $"({t.Id}) {t.Login}"));
            // Tenants without Info or without the key are left out, so this list can be shorter
            // than the user list.
            lizenzNames = string.Join(", ", tenants.Where(t => t.Info != null && t.Info.ContainsKey("lizenzName")).Select(t => $"({t.Id}) {t.Info!["lizenzName"]}"));
            rimVersions = string.Join(", ", tenants.Where(t => t.Info != null && t.Info.ContainsKey("rimVersion")).Select(t => $"({t.Id}) {t.Info!["rimVersion"]}"));
        }
        return new (userNames, lizenzNames, rimVersions);
    }

    /// <summary>
    /// Any exception from the administration client becomes false and is logged at Debug level
    /// only.
    /// </summary>
    private async Task<bool> SendFeedbackToAdministration(object information)
    {
        try
        {
            await rimHttpClient.SendFeedback(information);
            return true;
        }
        catch (Exception ex)
        {
            logger.Debug(ex,"Fehler beim Senden des Feebacks ans RIM");
            return false;
        }
    }

    /// <summary>
    /// The S24 call fails either by throwing or by returning Success false; in the second case the
    /// Reason is logged.
    /// </summary>
    private async Task<bool> SendFeedback(object information)
    {
        try
        {
            SendFeedbackModel feedbackRes = await s24HttpClient.SendFeedback(information);
            if (!feedbackRes.Success)
            {
                logger.Debug("Feler beim Senden des Feedbacks an S24: " + feedbackRes.Reason);
                return false;
            }
        }
        catch (Exception ex)
        {
            logger.Debug(ex, "Fehler beim Senden des Feebacks an S24");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Leaves the view without sending anything.
    /// </summary>
    [RelayCommand]
    private void Close()
    {
        GoBack();
    }

    private void GoBack()
    {
        NavigationService.GoBack();
    }
}

/// <summary>
/// Holds the three joined strings built by GetTenantInformation for use in GatherInformation.
/// </summary>
internal class TenantInformation(string userNames, string licenseNames, string rimVersions)
{
    public string UserNames = userNames;
    public string LicenseNames = licenseNames;
    public string RimVersions = rimVersions;
}
