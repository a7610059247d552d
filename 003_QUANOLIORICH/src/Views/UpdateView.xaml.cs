namespace QUANOLIO_RICH.Views;

public partial class UpdateView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// InitializeComponent builds the XAML-defined tree; named elements exist only after it.
    /// </summary>
    public UpdateView()
    {
        InitializeComponent();
    }
}
