using System.Windows.Controls;

namespace QUANOLIO_RICH.Views;

/// <summary>
/// Interaction logic for GlobalSettingsView.xaml
/// </summary>
public partial class GlobalSettingsView : UserControl
{
    /// <summary>
    /// No code-behind logic; the view is driven entirely by its XAML bindings.
    /// </summary>
    public GlobalSettingsView()
    {
        InitializeComponent();
    }
}
