/*
 * Declares the dialogs and message boxes the application can show, from tenant and about dialogs
 * to login-error, second-factor and re-encrypt prompts. Methods that need an answer return a
 * string, a SecondFactorExpiredResult or a result type nested in the matching message box class;
 * the rest return void.
 */
using LibData.classes.tools.models;
using QUANOLIO_RICH.windows.messageboxes;
using System.Collections.Generic;
using QUANOLIO_RICH.classes.Adapters;

namespace QUANOLIO_RICH.classes.Providers;

public interface IDialogsProvider
{
    /// <summary>
    /// tenant defaults to null when the caller omits it.
    /// </summary>
    void ShowMandantDialog(TenantModel tenant = null);

    void ShowSendLogfilesDialog(int currentTenantId, bool toAdmininstration);

    void ShowAboutDialog();

    void ShowHtmlMessageBox(string title, string text);

    void InvokeVCRedist2015Till2022Message();
    
    LoginErrorMessageBox.LoginErrorMessageBoxResult ShowLoginErrorMessageBox(string failureReason);
    /// <summary>
    /// The caller supplies everything the box receives, from the RIM HTTP client to the login model
    /// and properties. mode picks one of the SecondFactorMessageBox.Mode values.
    /// </summary>
    SecondFactorMessageBox.SecondFactorMessageBoxResult ShowSecondFactorMessageBox(RimHttpClient.IRimHttpClient rimClient, string username, RimHttpClient.Models.LoginModel loginResult, Dictionary<string, string> properties, SecondFactorMessageBox.Mode mode);

    void ShowTextBoxMessageBox(string headline, string description, string content);
    
    ReEncryptMessageBox.ReEncryptMessageBoxResult ShowReEncryptMessageBox(string password);

    string ShowProxyPasswordDialog();

    /// <summary>
    /// allowedExtensions arrives as an array, and the result comes back as a string.
    /// </summary>
    string ShowOpenFileDialog(string[] allowedExtensions);

    SecondFactorExpiredResult ShowSecondFactorExpiredMessagebox(Dictionary<string, string> properties);
}
