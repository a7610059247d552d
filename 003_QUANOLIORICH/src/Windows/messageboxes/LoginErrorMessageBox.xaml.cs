/*
 * Shows a login failure message, or a generic localized error when no reason is given. The dialog
 * returns whether the user chose OK or to go offline.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
  /// <summary>
  /// Interaktionslogik für LoginErrorMessageBox.xaml
  /// </summary>
  public partial class LoginErrorMessageBox : ThemedWindow
  {
    public enum LoginErrorMessageBoxResult : byte
    {
      Ok,
      Offline
    }

    /// <summary>
    /// Starts as Ok, the enum's zero value, so closing the window by its title bar reports Ok.
    /// </summary>
    private LoginErrorMessageBoxResult Result;

    public LoginErrorMessageBox(string failureReason)
    {
      InitializeComponent();
      Title = Application.GetString("Error");
      // A null reason falls back to the generic text, but an empty string is shown as it is.
      if (failureReason != null)
      {
        TbErrorMessage.Text = failureReason;
      }
      else
      {
        TbErrorMessage.Text = Application.GetString("ErrorOccured");
      }
    }

    public LoginErrorMessageBoxResult DisplayDialog()
    {
      ShowDialog();
      return Result;
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      Result = LoginErrorMessageBoxResult.Ok;
      Close();
    }

    private void ButtonOffline_Click(object sender, RoutedEventArgs e)
    {
      Result = LoginErrorMessageBoxResult.Offline;
      Close();
    }
  }
}
