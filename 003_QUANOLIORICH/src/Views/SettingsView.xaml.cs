/*
 * Code-behind for the settings view; it only loads its XAML.
 */
namespace QUANOLIO_RICH.Views;

public partial class SettingsView : System.Windows.Controls.UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
