/*
 * Notes overview control that opens a modal settings dialog owned by its window and reloads the
 * view model's data after a save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.windows.dialogs;

namespace QUANOLIO_RICH.Views;

public partial class NotizenUebersichtView : UserControl
{
    public NotizenUebersichtView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Reloads only when the dialog was saved.
    /// </summary>
    private void OpenSettings_Click(object sender, RoutedEventArgs e)
    {
        // Window.GetWindow returns null when the control is not yet inside a window, in which case
        // the dialog has no owner.
        var dialog = new NotizenUebersichtSettingsDialog { Owner = Window.GetWindow(this) };
        if (dialog.DisplayDialog() == NotizenUebersichtSettingsDialog.NotizenUebersichtSettingsDialogResult.Save)
        {
            ((NotizenUebersichtViewModel)DataContext).LoadCommand.Execute(null);
        }
    }
}
