/*
 * Asks the user to enter a proxy password again and returns the text on OK, or null on Abort or
 * when the window is closed.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace QUANOLIO_RICH.windows.dialogs
{
  /// <summary>
  /// Interaktionslogik für ProxyPasswordReenterDialog.xaml
  /// </summary>
  public partial class ProxyPasswordReenterDialog : ThemedWindow
  {
    /// <summary>
    /// This stays null until OK is pressed, so null means no password was given.
    /// </summary>
    private string Password;

    public ProxyPasswordReenterDialog()
    {
      InitializeComponent();
    }

    public string DisplayDialog()
    {
      ShowDialog();
      return Password;
    }

    private void ButtonOK_Click(object sender, RoutedEventArgs e)
    {
      Password = PwEntry.Text;
      Close();
    }

    private void ButtonAbort_Click(object sender, RoutedEventArgs e)
    {
      Password = null;
      Close();
    }
  }
}
