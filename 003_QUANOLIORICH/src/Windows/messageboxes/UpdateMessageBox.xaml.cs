/*
 * Asks whether to install a program update. The main text depends on whether this is the first
 * login, and two notices are added below it. DisplayDialog returns Yes, YesAdmin or No from the
 * buttons, or Undefined when the window is closed without one.
 */
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
  /// <summary>
  /// Interaktionslogik für UpdateMessageBox.xaml
  /// </summary>
  public partial class UpdateMessageBox : ThemedWindow
  {
    public enum UpdateMessageBoxResult : byte
    {
      Yes,
      YesAdmin,
      No,
      Undefined
    }

    /// <summary>
    /// Undefined lets callers tell "closed without choosing" apart from an explicit No.
    /// </summary>
    private UpdateMessageBoxResult result = UpdateMessageBoxResult.Undefined;

    public UpdateMessageBox(bool firstLogin = false)
    {
      InitializeComponent();
      var strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
      if (firstLogin)
        UpdateMessage.Text = strings.GetString("ProgrammUpdateMessageFirstLogin");
      else
        UpdateMessage.Text = strings.GetString("ProgrammUpdateMessageFurtherLogin");

      // The blank line keeps the notices apart from the main message. The second notice follows on
      // the next line.
      UpdateMessage.Text += "\r\n\r\n" + strings.GetString("ProgrammUpdateMessageAVNotice");
      UpdateMessage.Text += "\r\n" + strings.GetString("ProgrammUpdateMessageAdminNotice");

    }

    public UpdateMessageBoxResult DisplayDialog()
    {
      ShowDialog();
      return result;
    }

    private void ButtonYes_Click(object sender, RoutedEventArgs e)
    {
      result = UpdateMessageBoxResult.Yes;
      Close();
    }
    private void ButtonYesAdmin_Click(object sender, RoutedEventArgs e)
    {
      result = UpdateMessageBoxResult.YesAdmin;
      Close();
    }

    private void ButtonNo_Click(object sender, RoutedEventArgs e)
    {
      result = UpdateMessageBoxResult.No;
      Close();
    }
  }
}
