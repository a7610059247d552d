using System;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    /// <summary>
    /// Interaktionslogik für RimView.xaml
    /// </summary>
    public partial class RimView : UserControl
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
        /// Any zoom change is reset, keeping the embedded page at a fixed 100%.
        /// </summary>
        private void WebView_ZoomFactorChanged(object sender, EventArgs e)
        {
            // Setting ZoomFactor may raise this event again, but the value is then already 1.0.
            WebView.ZoomFactor = 1.0;
        }
    }
}
