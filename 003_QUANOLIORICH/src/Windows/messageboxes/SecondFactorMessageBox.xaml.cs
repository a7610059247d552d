/*
 * Runs a second-factor step against the server through IRimHttpClient, in one of three modes. In
 * Setup mode the window fetches explanatory text, shows the secret and asks the server to render
 * an otpauth QR code for it. In the two authentication modes it switches to a smaller code-entry
 * layout, and e-mail mode first asks the server to send a code. ButtonCheckCode_Click validates
 * the entered code as "totp" for Setup and TOTP, and as "email" otherwise, with separate handling
 * for expired codes, too many tries and wrong codes in e-mail mode. DisplayDialog returns Success
 * only after a successful validation, Cancel when a button or a handled failure sets it, and
 * InvalidVersion otherwise.
 */
using DevExpress.Xpf.Core;
using LibData.Tools;
using RimHttpClient;
using RimHttpClient.Models;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class SecondFactorMessageBox
    {
        public enum SecondFactorMessageBoxResult : byte
        {
            Cancel = 0,
            InvalidVersion,
            Success
        }

        public enum Mode : byte
        {
            Setup = 0,
            AuthenticationTOTP = 1,
            AuthenticationEMAIL = 2
        }

        public string InputCodeDescription { get; private set; }

        private readonly Mode CurrentMode;
        /// <summary>
        /// Starts as InvalidVersion, which DisplayDialog returns when nothing else has set a value,
        /// for example when the window is closed from the title bar.
        /// </summary>
        private SecondFactorMessageBoxResult Result = SecondFactorMessageBoxResult.InvalidVersion;
        private readonly IRimHttpClient Client;
        private readonly LoginModel LoginResult;
        private readonly string Username;
        private readonly Dictionary<string, string> Properties;

        public SecondFactorMessageBox(IRimHttpClient client, string username, LoginModel loginResult, Dictionary<string, string> properties, Mode currentMode)
        {
            InitializeComponent();
            // The window is its own data context, so bindings in its markup can reach public
            // properties such as InputCodeDescription.
            DataContext = this;

            CurrentMode = currentMode;
            Client = client;
            LoginResult = loginResult;
            Username = username;
            Properties = properties;

            // E-mail mode prefers the server-supplied "auth.email.form.description" from
            // Properties and falls back to the local string when Properties is null or lacks the
            // key. Setup and TOTP use the local authenticator text. The same text is shown as the
            // error for an empty code.
            InputCodeDescription = currentMode == Mode.AuthenticationEMAIL
                ? Properties?.ContainsKey("auth.email.form.description") == true ? Properties["auth.email.form.description"] : Application.GetString("auth.email.form.description")
                : Application.GetString("TotpAuthenticatorInputCodeDescription");

            // AdjustWindow is async void, so the constructor returns at its first unfinished
            // await. The rest, including any Close in its catch, continues later on the UI thread.
            AdjustWindow();
        }

        private async void AdjustWindow()
        {
            if (CurrentMode == Mode.Setup)
            {
                try
                {
                    var texts = await ExecuteGetStrings();

                    TbSecret.Text = LoginResult.SecondFactorSecret;
                    // A missing "timebasedonetimepassword.description" key throws here and ends in
                    // the setup catch below.
                    var div1 = new UserControl_Browser("<div style=\"font-family: Segoe UI; font-size: 14px;\">" + texts["timebasedonetimepassword.description"] + "</div>");
                    Grid.SetRow(div1, 0);
                    div1.SetParent(GSetup);

                    var serverInformation = await Client.GetServerInformation();

                    //otpauth://totp/{issuer:accountname}?secret={secret}&issuer={issuer}
                    var str = "otpauth://totp/" + Uri.EscapeDataString(serverInformation.Lizenzname ?? string.Empty)
                        + ":" + Uri.EscapeDataString(Username ?? string.Empty)
                        + "?secret=" + Uri.EscapeDataString(LoginResult.SecondFactorSecret ?? string.Empty)
                        + "&issuer=" + Uri.EscapeDataString(serverInformation.Lizenzname ?? string.Empty);

                    var result = new Dictionary<string, string>
                    {
                        { "data", Convert.ToBase64String(Encoding.UTF8.GetBytes(str)) },
                        { "base64", "true" }
                    };

                    var qrCodeAsByteArray = Convert.FromBase64String(await ExecuteGenerateQrCode(result));

                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = new MemoryStream(qrCodeAsByteArray);
                    bitmap.EndInit();

                    ImgCode.Source = bitmap;
                    TbCodeSetup.Focus();
                }
                catch (Exception ex)
                {
                    Logging.LogException("Fehler beim Anzeigen des 2nd Factor Windows", Logging.LogLevel.Fatal, ex, true);

                    // Setup errors only log and set Cancel. The window stays open showing whatever
                    // was filled in before the failure.
                    Result = SecondFactorMessageBoxResult.Cancel;
                }
            }
            else if (CurrentMode is Mode.AuthenticationTOTP or Mode.AuthenticationEMAIL)
            {
                GSetup.Visibility = Visibility.Collapsed;
                GAuthentication.Visibility = Visibility.Visible;
                // Both dimensions are set to 330 for the code-entry layout.
                Width = Height = 330;

                if (CurrentMode == Mode.AuthenticationEMAIL)
                {
                    try
                    {
                        // If sending fails, the server's "auth.email.error.new.code" text is
                        // shown, or the local text if the server sent none, and the dialog closes
                        // with Cancel.
                        await ExecuteSendSecondFactorEmail();
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException("Fehler beim Neusenden des zweiten Faktors", Logging.LogLevel.Fatal, ex, true);

                        var errorMessage = Properties?.ContainsKey("auth.email.error.new.code") == true ? Properties["auth.email.error.new.code"] : Application.GetString("auth.email.error.new.code");
                        DXMessageBox.Show(errorMessage, Application.GetString("Error"), MessageBoxButton.OK);

                        Result = SecondFactorMessageBoxResult.Cancel;
                        Close();
                    }
                }

                TbCodeAuth.Focus();
            }
        }

        private Task<Dictionary<string, string>> ExecuteGetStrings()
        {
            return Client.GetStrings("totp");
        }

        private Task<ResponseModel> ExecuteSendSecondFactorEmail()
        {
            return Client.SendSecondFactorEmail(false);
        }

        private async Task<string> ExecuteGenerateQrCode(Dictionary<string, string> parameters)
        {
            try
            {
                var model = await Client.GenerateQrCode(parameters);
                return model.Image;
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Generieren des QR Codes", Logging.LogLevel.Fatal, ex, true);
                // Errors are logged and turned into null. The caller's Convert.FromBase64String
                // then throws ArgumentNullException, so the setup catch still runs.
                return null;
            }
        }

        private Task<RimHttpClient.Models.SecondFactor.SecondFactorResponseModel> ExecuteValidateSecondFactor(string code, string type)
        {
            return Client.ValidateSecondFactor(code, type);
        }

        private async void ButtonCheckCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both buttons stay disabled while a request is pending. The finally block
                // re-enables them on every exit, including the early returns and after Close.
                ButtonCheckCode.IsEnabled = false;
                ButtonCancel.IsEnabled = false;

                // Only the box for the current mode is checked: Setup reads TbCodeSetup, and the
                // authentication modes read TbCodeAuth.
                if (CurrentMode == Mode.Setup && TbCodeSetup.Text == string.Empty
                    || (CurrentMode is Mode.AuthenticationTOTP or Mode.AuthenticationEMAIL) && TbCodeAuth.Text == string.Empty)
                {
                    DXMessageBox.Show(InputCodeDescription, Application.GetString("Error"), MessageBoxButton.OK);
                    return;
                }

                // Setup confirms its first authenticator code with the same "totp" validation that
                // TOTP sign-in uses. A failed request or a false Success keeps the window open for
                // another try.
                if (CurrentMode is Mode.AuthenticationTOTP or Mode.Setup)
                {
                    RimHttpClient.Models.SecondFactor.SecondFactorResponseModel response;
                    try
                    {
                        response = await ExecuteValidateSecondFactor(CurrentMode == Mode.Setup ? TbCodeSetup.Text : TbCodeAuth.Text, "totp");
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException("Fehler beim Senden des zweiten Faktors (TOTP)", Logging.LogLevel.Fatal, ex, true);
                        DXMessageBox.Show(Application.GetString("ErrorOccured"), Application.GetString("Error"), MessageBoxButton.OK);
                        return;
                    }

                    if (!response.Success)
                    {
                        DXMessageBox.Show(Application.GetString("TotpAuthenticatorInputCodeInvalidMessage"), Application.GetString("Error"), MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    RimHttpClient.Models.SecondFactor.SecondFactorResponseModel response;
                    try
                    {
                        response = await ExecuteValidateSecondFactor(CurrentMode == Mode.Setup ? TbCodeSetup.Text : TbCodeAuth.Text, "email");
                    }
                    catch (Exception ex)
                    {
                        Logging.LogException("Fehler beim Senden des zweiten Faktors (Email)", Logging.LogLevel.Fatal, ex, true);
                        DXMessageBox.Show(Application.GetString("ErrorOccured"), Application.GetString("Error"), MessageBoxButton.OK);
                        return;
                    }

                    // Expired is checked before Success. If the expiry dialog returns its type's
                    // default value, the window closes with Cancel. Any other value clears the
                    // code box and waits for a new code.
                    if (response.Expired)
                    {
                        var result = QUANOLIO_RICH.classes.Providers.DependencyContainerRich.Providers.DialogsProvider.ShowSecondFactorExpiredMessagebox(Properties);
                        if (result == default)
                        {
                            Result = SecondFactorMessageBoxResult.Cancel;
                            Close();
                            return;
                        }
                        else
                        {
                            TbCodeAuth.Text = null;
                            return;
                        }
                    }

                    if (!response.Success)
                    {
                        // Too many tries ends the dialog with Cancel, while an ordinary wrong code
                        // only shows a message and keeps it open. Both texts come from Properties
                        // when it has the key, else from local strings.
                        if (response.TrysExceeded)
                        {
                            var title = Properties?.ContainsKey("auth.email.tries.form.title") == true ? Properties["auth.email.tries.form.title"] : Application.GetString("auth.email.tries.form.title");
                            var message = Properties?.ContainsKey("auth.email.tries.form.description") == true ? Properties["auth.email.tries.form.description"] : Application.GetString("auth.email.tries.form.description");
                            DXMessageBox.Show(message, title, MessageBoxButton.OK);

                            Result = SecondFactorMessageBoxResult.Cancel;
                            Close();
                            return;
                        }
                        else
                        {
                            var message = Properties?.ContainsKey("auth.email.error.wrong.code") == true ? Properties["auth.email.error.wrong.code"] : Application.GetString("auth.email.error.wrong.code");
                            DXMessageBox.Show(message, Application.GetString("Error"), MessageBoxButton.OK);
                            return;
                        }
                    }
                }

                // Reached only when validation succeeded in whichever branch ran above.
                Result = SecondFactorMessageBoxResult.Success;
                Close();
            }
            finally
            {
                ButtonCheckCode.IsEnabled = true;
                ButtonCancel.IsEnabled = true;
            }
        }

        public SecondFactorMessageBoxResult DisplayDialog()
        {
            // ShowDialog blocks until the window closes, so the Result returned is whatever was
            // set last before closing.
            ShowDialog();
            return Result;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = SecondFactorMessageBoxResult.Cancel;
            Close();
        }
    }
}
