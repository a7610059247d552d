/*
 * Modal box shown when the emailed second factor has expired. Each label uses the text from the
 * passed properties when its key is present, and otherwise the local strings provider. Resend asks
 * the server for a new email and returns Retry when that succeeds. A failure is logged and an
 * error is shown. Both buttons close the window, and DisplayDialog returns the result once the
 * window is closed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using FontAwesome6;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using Serilog;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class SecondFactorExpiredMessageBox : ThemedWindow
    {
        private SecondFactorExpiredResult result;
        private readonly IStringsProvider strings;
        private readonly ILogger logger;
        private readonly IRimHttpClient rimHttpClient;
        /// <summary>
        /// Filled in the constructor and shown only when resending fails.
        /// </summary>
        private readonly string newCodeErrorMessage;


        public SecondFactorExpiredMessageBox(Dictionary<string, string> properties)
        {
            this.strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
            this.logger = App.ServiceProvider.GetRequiredService<ILogger>();
            this.rimHttpClient = App.ServiceProvider.GetRequiredService<IRimHttpClient>();
            this.newCodeErrorMessage = string.Empty;

            // The window is its own DataContext, set before the XAML bindings are created.
            DataContext = this;

            InitializeComponent();

            // With null properties, ?. yields null and "== true" is false, so the local string is
            // used, the same as for a missing key.
            Title = properties?.ContainsKey("auth.email.expiry.form.title") == true ? properties["auth.email.expiry.form.title"] : strings.GetString("auth.email.expiry.form.title");
            Description.Text = properties?.ContainsKey("auth.email.expiry.form.description") == true ? properties["auth.email.expiry.form.description"] : strings.GetString("auth.email.expiry.form.description");
            ResendButton.Content = properties?.ContainsKey("auth.email.expiry.form.resend.button") == true ? properties["auth.email.expiry.form.resend.button"] : strings.GetString("auth.email.expiry.form.resend.button");
            LogoutButton.Content = properties?.ContainsKey("auth.email.tries.form.logout.button") == true ? properties["auth.email.tries.form.logout.button"] : strings.GetString("auth.email.tries.form.logout.button");
            newCodeErrorMessage = properties?.ContainsKey("auth.email.error.new.code") == true ? properties["auth.email.error.new.code"] : strings.GetString("auth.email.error.new.code");
        }

        public SecondFactorExpiredResult DisplayDialog()
        {
            ShowDialog();
            return result;
        }

        private async void ResendSecondFactor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await rimHttpClient.SendSecondFactorEmail(true);
                // Retry is set only after the send finishes without an exception.
                result = SecondFactorExpiredResult.Retry;
            }
            catch (System.Exception ex)
            {
                logger.Error(ex, "Fehler beim Neusenden des zweiten Faktors");
                DXMessageBox.Show(newCodeErrorMessage, strings.GetString("Error"));
            }

            // Runs after both success and failure. On failure, result keeps its default value.
            Close();
        }

        /// <summary>
        /// Closing here leaves result at its default, which DisplayDialog then returns.
        /// </summary>
        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
