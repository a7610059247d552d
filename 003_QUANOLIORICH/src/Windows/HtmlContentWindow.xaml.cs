/*
 * Shows caller-supplied HTML in a WebView2 inside a themed modal window. The text is wrapped in a
 * Segoe UI div when the window is built. When the control initializes, it waits for its core and
 * then navigates to that string. Once the core is ready, browser extras are switched off and a
 * light scheme is forced. Every navigation except the injected data URL is cancelled, and only
 * http, https and mailto links are passed to the system shell. DisplayDialog returns Close only
 * after the close button; any other way of closing leaves Undefined.
 */
using DevExpress.Xpf.Core;
using QUANOLIO_RICH.Services;
using System;
using System.Diagnostics;
using System.Windows;

namespace QUANOLIO_RICH.Windows
{
    public partial class HtmlContentWindow : ThemedWindow
    {
        public enum DataSecurityMessageBoxResult : byte
        {
            Undefined = 0,
            Close = 1,
        }
        /// <summary>
        /// Held until the core exists, because NavigateToString cannot run before that.
        /// </summary>
        private readonly string text;

        private DataSecurityMessageBoxResult result;

        public HtmlContentWindow(string title, string text)
        {
            InitializeComponent();

            this.Title = title;
            this.text = "<div style=\"font-family:Segoe UI\">" + text + "</div>";
        }

        private void HtmlContentMessageBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // das ist wichtig, damit das Control im Window ordentlich disposed wird (sonst bleibt der Prozess hängen)
            WebView2.Dispose();
        }

        /// <summary>
        /// Turns off dev tools, script dialogs, the status bar, autofill, password saving, web
        /// messages and reputation checks, so the page serves as plain display.
        /// </summary>
        private void WebView2_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            WebView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
            WebView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            WebView2.CoreWebView2.Settings.IsStatusBarEnabled = false;
            WebView2.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
            WebView2.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
            WebView2.CoreWebView2.Settings.IsWebMessageEnabled = false;
            WebView2.CoreWebView2.Settings.IsReputationCheckingRequired = false;
            WebView2.CoreWebView2.Profile.PreferredColorScheme = Microsoft.Web.WebView2.Core.CoreWebView2PreferredColorScheme.Light;
        }

        private async void WebView2_Initialized(object sender, EventArgs e)
        {
            // Awaiting ensures CoreWebView2 exists before the string is loaded.
            await WebView2.EnsureCoreWebView2Async();
            WebView2.NavigateToString(text);
        }

        private void WebView2_NavigationStarting(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            if (e.Uri.StartsWith("data:text/html")) // the html text we have added
            {
                return;
            }
            // Cancelling comes first, so no other address ever loads inside the window, even when
            // the link is dropped below.
            e.Cancel = true;
            if (!Uri.TryCreate(e.Uri, UriKind.Absolute, out var uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeMailto))
            {
                return;
            }
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true }); // click on a link in WebView
        }

        public DataSecurityMessageBoxResult DisplayDialog()
        {
            ShowDialog();
            return result;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // This is the only place result becomes Close.
            result = DataSecurityMessageBoxResult.Close;
            Close();
        }

        private void WebView2_ZoomFactorChanged(object sender, EventArgs e)
        {
            WebView2.ZoomFactor = 1; // disable zoom
        }
    }
}
