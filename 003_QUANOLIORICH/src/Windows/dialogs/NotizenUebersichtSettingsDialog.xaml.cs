/*
 * Edits one stored setting, a channel count, in a modal window. The constructor loads the current
 * value into a spin editor. Save writes the value back to the settings provider before closing,
 * and DisplayDialog reports whether Save or Cancel ended the dialog.
 */
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System;
using System.Windows;

namespace QUANOLIO_RICH.windows.dialogs
{
  /// <summary>
  /// Interaktionslogik für NotizenUebersichtSettingsDialog.xaml
  /// </summary>
  public partial class NotizenUebersichtSettingsDialog : ThemedWindow
  {
    public enum NotizenUebersichtSettingsDialogResult : int
    {
      Save,
      Cancel
    }

    /// <summary>
    /// Cancel is the default, so closing the window by its title bar counts as Cancel and writes
    /// nothing.
    /// </summary>
    public NotizenUebersichtSettingsDialogResult Result = NotizenUebersichtSettingsDialogResult.Cancel;

    private readonly ZendeNoSettingsProvider settings = App.ServiceProvider.GetRequiredService<ZendeNoSettingsProvider>();

    public NotizenUebersichtSettingsDialog()
    {
      InitializeComponent();

      SeChannelCount.Value = settings.GetInt(RichSettingKey.NotizenUebersichtChannelCount);
    }

    public NotizenUebersichtSettingsDialogResult DisplayDialog()
    {
      ShowDialog();
      return Result;
    }

    private void ButtonSave_Click(object sender, RoutedEventArgs e)
    {
      // Convert.ToInt32 rounds a fractional value to the nearest integer, with halves going to the
      // even one, so 2.5 is stored as 2.
      settings.SetInt(RichSettingKey.NotizenUebersichtChannelCount, Convert.ToInt32(SeChannelCount.Value));

      Result = NotizenUebersichtSettingsDialogResult.Save;
      Close();
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
