/*
 * Decides the second-factor step of login from the server's SecondFactorStatus and the server
 * properties. A negative status needs nothing; 0 runs the setup dialog and, on success, generates
 * and shows backup codes; 1 runs the authentication dialog in TOTP or email mode; 2 succeeds with
 * code 1; any other value fails. Before any of that, a status of 0 or more with neither TOTP nor
 * email flagged as available shows an error and fails. Dialogs run through the dispatcher adapter,
 * which blocks until the dialog closes, so values set inside the lambdas are ready when the call
 * returns.
 */
using DevExpress.Mvvm;
using LibData.Tools;
using LibData.Tools.Logging;
using LibData.classes.Adapters;
using RimHttpClient;
using RimHttpClient.Models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.windows.messageboxes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.classes.Middleware.Auth;

public class SecondFactorMiddleware : middleware.MiddlewareBase
{
    #region Properties and Variables
    private IRimHttpClient RimClient => Dependencies.RimHttpClient;
    private ILoggingAdapter LoggingAdapter => Dependencies.LoggingAdapter;
    private IApplicationDispatcherAdapter Dispatcher => Dependencies.ApplicationDispatcher;
    private IStringsAdapter Strings => Dependencies.StringsAdapter;
    private IDialogsProvider DialogsProvider => Dependencies.DialogsProvider;
    #endregion

    #region Constructor and Methods
    public SecondFactorMiddleware(IDependencyContainerRich dependencies) : base(dependencies)
    {
    }

    public async Task<MiddlewareResult> Validate(LoginModel loginResult, string username, Dictionary<string, string> properties)
    {
        if (HasNotSupportedSecondFactor(loginResult.SecondFactorStatus, properties))
        {
            DisplaySecondFactorNotSupportedDialog();
            return new MiddlewareResult(false);
        }

        // Does not need second factor
        if (loginResult.SecondFactorStatus < 0)
            return new MiddlewareResult(true);

        if (loginResult.SecondFactorStatus == 0)
        {
            var result = DisplaySecondFactorDialog(username, loginResult, properties);
            // The return value of DisplayBackupCodeDialog is not used, so a failure to generate
            // codes leaves the successful setup result unchanged.
            if (result.Success)
                await DisplayBackupCodeDialog();

            return result;
        }

        // Needs second factor for authentication
        if (loginResult.SecondFactorStatus == 1)
        {
            var isTotpAvailable = false;
            // Missing or null properties leave isTotpAvailable false, which selects email mode.
            if (properties?.ContainsKey("availability.auth.totp") == true)
                isTotpAvailable = properties["availability.auth.totp"].ParseBoolean();

            return DisplaySecondFactorDialog(username, loginResult, properties, isTotpAvailable ? SecondFactorMessageBox.Mode.AuthenticationTOTP : SecondFactorMessageBox.Mode.AuthenticationEMAIL);
        }

        // Remember
        return loginResult.SecondFactorStatus == 2 ? new MiddlewareResult(true, 1, string.Empty, string.Empty) : new MiddlewareResult(false);
    }

    private bool HasNotSupportedSecondFactor(int secondFactorStatus, Dictionary<string, string> properties)
    {
        // Needs second factor for setup or authentication
        if (secondFactorStatus >= 0)
        {
            if (properties == null)
                return true;

            // A flag counts only when its key is present and ParseBoolean reads it as true. For
            // example, totp set to "false" with no email key makes this method return true, which
            // blocks login.
            var hasTotp = properties.ContainsKey("availability.auth.totp") && properties["availability.auth.totp"].ParseBoolean();
            var hasEmail = properties.ContainsKey("availability.auth.email") && properties["availability.auth.email"].ParseBoolean();

            return !hasTotp && !hasEmail;
        }

        return false;
    }

    private void DisplaySecondFactorNotSupportedDialog()
    {
        Dispatcher.RunAsync(() => MessageBoxServiceExtensions.ShowMessage(Dependencies.MessageBoxService, Strings.GetString("LoginSecondFactorTypeNotSupported"), Strings.GetString("Error")));
    }

    private async Task<bool> DisplayBackupCodeDialog()
    {
        try
        {
            var backupCodes = (await RimClient.GenerateBackupCodes()).Codes;
            // An empty list is logged and reported as false without showing a dialog.
            if (backupCodes.Count == 0)
            {
                LoggingAdapter.Error("Fehler beim Generieren der Backup-Codes");
                return false;
            }

            // Codes are shown one per line in a text box dialog.
            var content = string.Join("\r\n", backupCodes);
            var headline = Strings.GetString("TotpAuthenticatorBackupCodes");
            var description = Strings.GetString("TotpAuthenticatorBackupCodesDescription");
            Dispatcher.RunAsync(() => DialogsProvider.ShowTextBoxMessageBox(headline, description, content));

            return true;
        }
        catch (Exception ex)
        {
            LoggingAdapter.LogException("Fehler beim Generieren der Backup-Codes", LogLevel.Error, ex);
            return false;
        }
    }

    private MiddlewareResult DisplaySecondFactorDialog(string username, LoginModel loginResult, Dictionary<string, string> properties, SecondFactorMessageBox.Mode mode = SecondFactorMessageBox.Mode.Setup)
    {
        // Filled in by the lambda below. The dispatcher call waits for the lambda, so the returned
        // object already carries the dialog outcome. Code 1 means success, 2 means cancel
        // (LoginMiddleware stops on it) and 3 means an invalid version; any other dialog result
        // leaves the object as constructed.
        var result = new MiddlewareResult();

        Dispatcher.RunAsync(() =>
        {
            var dialogResult = DialogsProvider.ShowSecondFactorMessageBox(RimClient, username, loginResult, properties, mode);
            switch (dialogResult)
            {
                case SecondFactorMessageBox.SecondFactorMessageBoxResult.Success: { result.Success = true; result.Code = 1; break; }
                case SecondFactorMessageBox.SecondFactorMessageBoxResult.Cancel: { result.Code = 2; break; }
                case SecondFactorMessageBox.SecondFactorMessageBoxResult.InvalidVersion: { result.Code = 3; break; }
            }
        });

        return result;
    }
    #endregion
}
