/*
 * Shows caller-supplied HTML in a WebView2 control inside a modal dialog. The constructor wraps
 * the text in a Segoe UI div and starts the control's initialization. WebView2_Initialized then
 * builds a WebView2 environment, turns off dev tools, script dialogs, the status bar, autofill,
 * password saving, web messages and reputation checks, and loads the wrapped text as a string. Any
 * later navigation away from that data:text/html content is cancelled and handed to the shell
 * instead. DisplayDialog returns Close only when the Close button was used, otherwise Undefined.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class HtmlContentMessageBox
    {
        public enum DataSecurityMessageBoxResult : byte
        {
            Undefined = 0,
            Close,
        }

        private readonly string Text;
        private DataSecurityMessageBoxResult Result = DataSecurityMessageBoxResult.Undefined;

        public HtmlContentMessageBox(string title, string text)
        {
            InitializeComponent();
            Closing += HtmlContentMessageBox_Closing;

            Title = title;
            // The text is inserted without escaping, so it is rendered as HTML markup rather than
            // as plain text.
            Text = "<div style=\"font-family:Segoe UI\">" + text + "</div>";

            WebView2.BeginInit();
        }

        private void HtmlContentMessageBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on Closing, so the browser control is disposed whichever way the dialog is
            // closed.
            WebView2.Dispose();
        }

        private async void WebView2_Initialized(object sender, EventArgs e)
        {
            // Null browser and user-data folders leave WebView2 to choose its defaults.
            // CoreWebView2 is null until EnsureCoreWebView2Async completes, so the settings below
            // can only be applied after this await.
            var env = await CoreWebView2Environment.CreateAsync(null, null, new CoreWebView2EnvironmentOptions
            {
                IsCustomCrashReportingEnabled = true
            });
            await WebView2.EnsureCoreWebView2Async(env);

            WebView2.CoreWebView2.Settings.UserAgent = LibData.zendeNo.SC.RimWebviewUserAgent;
            WebView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
            WebView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
            WebView2.CoreWebView2.Settings.IsStatusBarEnabled = false;
            WebView2.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
            WebView2.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
            WebView2.CoreWebView2.Settings.IsWebMessageEnabled = false;
            WebView2.CoreWebView2.Settings.IsReputationCheckingRequired = false;

            // NavigationStarting lets this navigation through by its data:text/html prefix.
            WebView2.NavigateToString(Text);
        }

        private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Lets the dialog's own string content load. Every other target, such as a clicked
            // link, is cancelled below and opened with UseShellExecute, which passes the URI to
            // the handler registered for its scheme.
            if (e.Uri.StartsWith("data:text/html"))
            {
                return;
            }

            //Browser navigation hack
            e.Cancel = true;

            ProcessStartInfo psi = new()
            {
                FileName = e.Uri.ToString(),
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        public DataSecurityMessageBoxResult DisplayDialog()
        {
            ShowDialog();
            return Result;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Result = DataSecurityMessageBoxResult.Close;
            Close();
        }
    }
}
