/*
 * Shows a localized message about a .NET requirement and returns which choice ended the modal
 * window: OK, Download, or Cancel as the default.
 */
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
  /// <summary>
  /// Interaktionslogik für DotNetRequirementMessageBox.xaml
  /// </summary>
  public partial class DotNetRequirementMessageBox : ThemedWindow
  {
    public enum UpdateDotNetMessageBoxResult : byte
    {
      Ok,
      Download,
      Cancel
    }

    /// <summary>
    /// No handler here sets Cancel, so it is the value returned when the window is closed without
    /// pressing OK or Download.
    /// </summary>
    private UpdateDotNetMessageBoxResult Result = UpdateDotNetMessageBoxResult.Cancel;

    public DotNetRequirementMessageBox()
    {
      InitializeComponent();
      var strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
      UpdateMessage.Text = strings.GetString("DotNetRequirement");
    }

    public UpdateDotNetMessageBoxResult DisplayDialog()
    {
      ShowDialog();
      return Result;
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      Result = UpdateDotNetMessageBoxResult.Ok;
      Close();
    }

    private void ButtonDownload_Click(object sender, RoutedEventArgs e)
    {
      Result = UpdateDotNetMessageBoxResult.Download;
      Close();
    }
  }
}
