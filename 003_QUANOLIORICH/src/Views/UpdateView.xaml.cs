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

    /// <summary>
    /// The update starts as soon as the view is shown.
    /// </summary>
    private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        ((ViewModels.UpdateViewModel)DataContext).UpdateCommand.Execute(null);
    }
}
