/*
 * Shows a modal about window whose title joins a localized "About", the application name and a
 * version, and opens its hyperlinks outside the app.
 */
using DevExpress.Xpf.Core;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace QUANOLIO_RICH.windows.dialogs
{
  /// <summary>
  /// Interaktionslogik für AboutDialog.xaml
  /// </summary>
  public partial class AboutDialog : ThemedWindow
  {
    public AboutDialog()
    {
      InitializeComponent();
      Title = Application.GetString("About") + " " + Application.AppName + " " + LibData.zendeNo.SC.Version;
    }

    public void DisplayDialog()
    {
      ShowDialog();
    }

    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // UseShellExecute hands the URI to the shell, which picks the default handler, since a URL
      // is not an executable to start directly.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
      e.Handled = true;
    }
  }
}
