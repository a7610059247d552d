using DevExpress.Xpf.Core;
using LibData.Data.Settings;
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
    /// Public and preset to Cancel, so both the Cancel button and closing the window leave it
    /// unchanged.
    /// </summary>
    public NotizenUebersichtSettingsDialogResult Result = NotizenUebersichtSettingsDialogResult.Cancel;

    public NotizenUebersichtSettingsDialog()
    {
      InitializeComponent();

      // The editor starts from the stored integer setting.
      SeChannelCount.Value = SettingsManager.GetInteger(RichSetting.ChatNotizen);
    }

    public NotizenUebersichtSettingsDialogResult DisplayDialog()
    {
      ShowDialog();
      return Result;
    }

    private void ButtonSave_Click(object sender, RoutedEventArgs e)
    {
      // The spin value is stored as a string, because SetValue takes the text form here.
      var value = Convert.ToString(SeChannelCount.Value);
      SettingsManager.SetValue(RichSetting.ChatNotizen, value);

      Result = NotizenUebersichtSettingsDialogResult.Save;
      Close();
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
