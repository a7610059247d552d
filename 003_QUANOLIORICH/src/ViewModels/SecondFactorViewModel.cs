/*
 * Runs the second login step from the LoginModel handed in through Parameter, which must be set
 * before Start runs. Start uses SecondFactorStatus and the server's availability properties to end
 * the login, skip straight to the update view, set up an authenticator app or send an e-mail code.
 * CheckCode validates the entered code and then reports an error, switches to the expired panel,
 * shows freshly generated backup codes or moves on. Texts come from the server properties when
 * they hold the key, otherwise from the local strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using RimHttpClient;
using RimHttpClient.Models;
using RimHttpClient.Models.SecondFactor;
using Serilog;
using System.Text;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// The second factor after a password login (the older SecondFactorMiddleware with its
/// SecondFactorMessageBox and SecondFactorExpiredMessageBox). Status 0 sets up an authenticator
/// app (QR code, then backup codes), status 1 asks for a TOTP or an e-mailed code. Takes the login
/// model, server, user and property data as navigation parameter and hands the last three on to
/// the update view.
/// </summary>
public partial class SecondFactorViewModel : ObservableObject, ISupportParameter
{
    private readonly IRimHttpClient rimHttpClient;
    private readonly ICredentialsServiceRich credentialsService;
    private readonly IStringsProvider strings;
    private readonly IMessageBoxService messageBoxService;
    private readonly ILogger logger;

    /// <summary>
    /// Looked up at each navigation rather than stored in a field.
    /// </summary>
    private INavigationService NavigationService => this.GetService<INavigationService>();

    /// <summary>
    /// Placeholders until the Parameter setter fills them.
    /// </summary>
    private LoginModel loginModel = null!;
    private GetServerInformationModel serverInformation = null!;
    private GetUserInformationModel userInformation = null!;
    /// <summary>
    /// May stay null; Text and Property then fall back to local strings and false.
    /// </summary>
    private Dictionary<string, string>? properties;

    [ObservableProperty] private bool isSetup;
    [ObservableProperty] private bool isEmail;
    [ObservableProperty] private string inputCodeDescription = string.Empty;
    [ObservableProperty] private string code = string.Empty;
    [ObservableProperty] private string secret = string.Empty;
    [ObservableProperty] private byte[]? qrCode;
    [ObservableProperty] private Uri? description;
    /// <summary>
    /// Setting IsExpired also re-evaluates ShowCodeEntry, which hides code entry while the expired
    /// panel shows.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCodeEntry))]
    private bool isExpired;
    [ObservableProperty] private string expiredTitle = string.Empty;
    [ObservableProperty] private string expiredDescription = string.Empty;
    [ObservableProperty] private string resendText = string.Empty;
    [ObservableProperty] private string logoutText = string.Empty;
    /// <summary>
    /// A non-empty value switches the page from code entry to the backup-code display.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCodeEntry), nameof(ShowBackupCodes))]
    private string backupCodes = string.Empty;

    public bool ShowCodeEntry => !IsExpired && !ShowBackupCodes;
    public bool ShowBackupCodes => BackupCodes != string.Empty;

    public SecondFactorViewModel() : this(App.ServiceProvider) { }

    public SecondFactorViewModel(IServiceProvider services)
    {
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        strings = services.GetRequiredService<IStringsProvider>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        logger = services.GetRequiredService<ILogger>();
    }

    public virtual void RaisePropertyChanged(string propertyName) { }

    public object? Parameter
    {
        get => Tuple.Create(loginModel, serverInformation, userInformation, properties);
        // Only a Tuple of exactly these four types is accepted; a parameter of another shape
        // throws InvalidCastException.
        set => (loginModel, serverInformation, userInformation, properties) = (Tuple<LoginModel, GetServerInformationModel, GetUserInformationModel, Dictionary<string, string>?>)value!;
    }

    /// <summary>
    /// A server text from the properties when it has one, else the program's own.
    /// </summary>
    private string Text(string key) => properties?.TryGetValue(key, out var value) == true ? value : strings.GetString(key);

    /// <summary>
    /// True only when the key exists and its value parses as a bool that is true: "true" and "True"
    /// qualify, but "1" and a missing key give false.
    /// </summary>
    private bool Property(string key) => properties?.TryGetValue(key, out var value) == true && bool.TryParse(value, out var b) && b;

    [RelayCommand]
    private async Task Start()
    {
        // A second factor the program cannot do (neither TOTP nor e-mail offered) ends the login.
        if (loginModel.SecondFactorStatus >= 0 && !Property("availability.auth.totp") && !Property("availability.auth.email"))
        {
            messageBoxService.ShowMessage(strings.GetString("LoginSecondFactorTypeNotSupported"), strings.GetString("Error"));
            Logout();
            return;
        }
        // Status 2: the server remembers this device.
        if (loginModel.SecondFactorStatus is < 0 or 2)
        {
            Continue();
            return;
        }

        // Setup always uses TOTP; outside setup, e-mail is chosen only when TOTP is not offered,
        // so TOTP wins when both are offered.
        IsSetup = loginModel.SecondFactorStatus == 0;
        IsEmail = !IsSetup && !Property("availability.auth.totp");
        InputCodeDescription = IsEmail ? Text("auth.email.form.description") : strings.GetString("TotpAuthenticatorInputCodeDescription");
        try
        {
            if (IsSetup)
            {
                var texts = await rimHttpClient.GetStrings("totp");
                // The server's HTML is packed into a base64 data URI so the view can show it
                // without a file and without escaping.
                Description = new Uri("data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                    "<div style=\"font-family: Segoe UI; font-size: 14px;\">" + texts["timebasedonetimepassword.description"] + "</div>")));
                Secret = loginModel.SecondFactorSecret;

                //otpauth://totp/{issuer:accountname}?secret={secret}&issuer={issuer}
                var uri = "otpauth://totp/" + Uri.EscapeDataString(serverInformation.Lizenzname ?? string.Empty) + ":" + Uri.EscapeDataString(credentialsService.Login ?? string.Empty)
                    + "?secret=" + loginModel.SecondFactorSecret + "&issuer=" + Uri.EscapeDataString(serverInformation.Lizenzname ?? string.Empty);
                // The server renders the QR code; the otpauth URI is sent base64-encoded with
                // base64 set to true, and the returned image string is decoded into the bytes the
                // view binds to.
                var qr = await rimHttpClient.GenerateQrCode(new Dictionary<string, string>
                {
                    { "data", Convert.ToBase64String(Encoding.UTF8.GetBytes(uri)) },
                    { "base64", "true" },
                });
                QrCode = Convert.FromBase64String(qr.Image);
            }
            else if (IsEmail)
            {
                // Passes false here; Resend passes true for a new code.
                await rimHttpClient.SendSecondFactorEmail(false);
            }
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Anzeigen des zweiten Faktors");
            messageBoxService.ShowMessage(IsEmail ? Text("auth.email.error.new.code") : strings.GetString("ErrorOccured"), strings.GetString("Error"));
            Logout();
        }
    }

    [RelayCommand]
    private async Task CheckCode()
    {
        // The code prompt itself serves as the error text for an empty entry.
        if (string.IsNullOrEmpty(Code))
        {
            messageBoxService.ShowMessage(InputCodeDescription, strings.GetString("Error"));
            return;
        }

        // A failed request leaves the user on the page to try again, unlike failures in Start,
        // which log out.
        SecondFactorResponseModel response;
        try
        {
            response = await rimHttpClient.ValidateSecondFactor(Code, IsEmail ? "email" : "totp");
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Senden des zweiten Faktors");
            messageBoxService.ShowMessage(strings.GetString("ErrorOccured"), strings.GetString("Error"));
            return;
        }

        // Expiry is checked before Success and only for e-mail, so a TOTP response's Expired flag
        // has no effect.
        if (IsEmail && response.Expired)
        {
            ExpiredTitle = Text("auth.email.expiry.form.title");
            ExpiredDescription = Text("auth.email.expiry.form.description");
            ResendText = Text("auth.email.expiry.form.resend.button");
            LogoutText = Text("auth.email.tries.form.logout.button");
            IsExpired = true;
            return;
        }
        // A wrong TOTP code and a wrong e-mail code keep the user on the page; too many wrong
        // e-mail codes end the login.
        if (!response.Success)
        {
            if (!IsEmail)
            {
                messageBoxService.ShowMessage(strings.GetString("TotpAuthenticatorInputCodeInvalidMessage"), strings.GetString("Error"));
            }
            else if (response.TrysExceeded)
            {
                messageBoxService.ShowMessage(Text("auth.email.tries.form.description"), Text("auth.email.tries.form.title"));
                Logout();
            }
            else
            {
                messageBoxService.ShowMessage(Text("auth.email.error.wrong.code"), strings.GetString("Error"));
            }
            return;
        }

        // If generating the codes fails or returns none, the login continues without showing
        // backup codes.
        if (IsSetup && await GenerateBackupCodes())
        {
            // The backup codes are shown until the user goes on.
            return;
        }
        Continue();
    }

    /// <summary>
    /// Sends a new code after the old one expired; if that fails the login ends.
    /// </summary>
    [RelayCommand]
    private async Task Resend()
    {
        try
        {
            await rimHttpClient.SendSecondFactorEmail(true);
            Code = string.Empty;
            IsExpired = false;
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Neusenden des zweiten Faktors");
            messageBoxService.ShowMessage(Text("auth.email.error.new.code"), strings.GetString("Error"));
            Logout();
        }
    }

    [RelayCommand]
    private void Logout()
    {
        // No parameter is passed, so the login view starts without data from this attempt.
        NavigationService.Navigate("LoginView", null, this);
    }

    [RelayCommand]
    private void Continue()
    {
        // The LoginModel is not passed on; the update view receives only the server, user and
        // property data.
        NavigationService.Navigate("UpdateView", Tuple.Create(serverInformation, userInformation, properties), this);
    }

    private async Task<bool> GenerateBackupCodes()
    {
        try
        {
            // Each code ends up on its own line because the codes are joined with CRLF.
            var codes = (await rimHttpClient.GenerateBackupCodes()).Codes;
            if (codes.Count == 0)
            {
                logger.Error("Fehler beim Generieren der Backup-Codes");
                return false;
            }
            BackupCodes = string.Join("\r\n", codes);
            return true;
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Generieren der Backup-Codes");
            return false;
        }
    }
}
