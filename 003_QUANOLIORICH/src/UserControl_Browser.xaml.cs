/*
 * Shows a web page or an HTML string in a WebView2 control. The three constructors that take an
 * argument store a media item, a URI (defaulting to the selected tenant's address) or HTML
 * content, then call StartBrowser. StartBrowser initialises WebView2 asynchronously, copies the
 * shared HTTP client's cookies for the URI into the browser and then navigates. Unloading disposes
 * the WebView2.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LibData.classes.tools;
using LibData.zendeNo.DAO;
using LibData.classes.Providers;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace QUANOLIO_RICH
{
    public partial class UserControl_Browser : UserControl
    {
        private Uri Uri;
        private readonly Media Media;
        private readonly string HtmlContent;

        /// <summary>
        /// Leaves every source field unset and never calls StartBrowser, so nothing is loaded.
        /// </summary>
        public UserControl_Browser()
        {
            InitializeComponent();
            Unloaded += UserControl_Browser_Unloaded;
        }

        /// <summary>
        /// Disposing frees the browser when the control is unloaded; CloseBrowser does the same on
        /// demand.
        /// </summary>
        void UserControl_Browser_Unloaded(object sender, RoutedEventArgs e)
        {
            WebView2.Dispose();
        }

        public UserControl_Browser(Media media)
        {
            InitializeComponent();
            Unloaded += UserControl_Browser_Unloaded;

            Media = media;
            StartBrowser();
        }

        public UserControl_Browser(Uri uri = null)
        {
            InitializeComponent();
            Unloaded += UserControl_Browser_Unloaded;

            if (uri == null)
            {
                // new Uri throws UriFormatException if the tenant Url is not a valid absolute URI.
                Uri = new Uri(TenantsList.SelectedTenant.Url);
            }
            else
            {
                Uri = uri;
            }

            StartBrowser();
        }

        public UserControl_Browser(string htmlContent)
        {
            InitializeComponent();
            Unloaded += UserControl_Browser_Unloaded;
            HtmlContent = htmlContent;

            StartBrowser();
        }

        private async void StartBrowser()
        {
            WebView2.BeginInit();
            var environment = await CoreWebView2Environment.CreateAsync(null, null, new CoreWebView2EnvironmentOptions() { IsCustomCrashReportingEnabled = true });
            await WebView2.EnsureCoreWebView2Async(environment);
            WebView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
            WebView2.CoreWebView2.Settings.IsStatusBarEnabled = false;
            WebView2.CoreWebView2.Settings.IsReputationCheckingRequired = false;

            if (Media != null)
            {
                // Media takes priority: its link replaces Uri, so the cookie copy below also
                // covers media links.
                Uri = new Uri(Media.Link);
            }

            if (Uri != null)
            {
                // Cookies are copied before Source is set so the first request already carries the
                // client's session cookies for this address.
                var cookies = RimHttpClientProvider.Provider.HttpClientHandler.CookieContainer.GetCookies(Uri);
                foreach (Cookie cookie in cookies)
                {
                    WebView2.CoreWebView2.CookieManager.AddOrUpdateCookie(WebView2.CoreWebView2.CookieManager.CreateCookieWithSystemNetCookie(cookie));
                }

                WebView2.Source = Uri;
            }
            else if (HtmlContent != null)
            {
                // HTML mode has no address to open externally, so the header button row collapses
                // to zero height.
                BtnOpenInBrowser.Visibility = Visibility.Hidden;
                RdHeaderButtons.Height = new GridLength(0);
                Background = Brushes.Transparent;
                WebView2.NavigateToString(HtmlContent);
            }
        }

        public void CloseBrowser()
        {
            WebView2.Dispose();
        }

        private void BtnOpenInBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Opens the current address in the system default browser.
            Process.Start(new ProcessStartInfo(Media != null ? Media.Link : Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
