using System;
using System.Windows;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    /// <summary>
    /// Interaktionslogik für RimView.xaml
    /// </summary>
    public partial class RimView : UserControl, IDisposable
    {
        public RimView()
        {
            DataContext = new RimViewModel();
            InitializeComponent();
        }
        /// <summary>
        /// The endpoint is passed through to the view model; the parameterless constructor leaves
        /// it to the view model's default.
        /// </summary>
        public RimView(string endpoint)
        {
            DataContext = new RimViewModel(endpoint);
            InitializeComponent();
        }

        /// <summary>
        /// Signs the browser in with a new RIM session, then opens the function. Without a
        /// connection the page opens without the session. Runs once: Loaded comes again on every
        /// tab switch.
        /// </summary>
        private async void RimView_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= RimView_Loaded;
            RimViewModel viewModel = (RimViewModel)DataContext;
            await WebView.EnsureCoreWebView2Async();
            WebView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            try
            {
                var cookieManager = WebView.CoreWebView2.CookieManager;
                cookieManager.AddOrUpdateCookie(cookieManager.CreateCookieWithSystemNetCookie(await viewModel.CreateSessionCookie()));
            }
            catch (Exception ex) when (ex is HttpRequestException or RimHttpClient.Exceptions.RimException)
            {
            }
            WebView.Source = viewModel.Url;
        }

        public void Dispose()
        {
            WebView.Dispose();
        }

        /// <summary>
        /// Any zoom change is reset, keeping the embedded page at a fixed 100%.
        /// </summary>
        private void WebView_ZoomFactorChanged(object sender, EventArgs e)
        {
            // Setting ZoomFactor may raise this event again, but the value is then already 1.0.
            WebView.ZoomFactor = 1.0;
        }
    }
}
