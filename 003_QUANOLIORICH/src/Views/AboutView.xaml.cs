using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace QUANOLIO_RICH.Views;

/// <summary>
/// The about page (formerly AboutDialog): name and version of the program and its links.
/// </summary>
public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
        // The localized "About" word, the app name and the version, separated by spaces.
        TitleText.Text = App.ServiceProvider.GetRequiredService<IStringsProvider>().GetString("About") + " " + App.AppName + " " + App.AppVersion;
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // Hands the link's absolute URI to the shell to open; marking it handled stops WPF from
        // navigating itself.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }
}
