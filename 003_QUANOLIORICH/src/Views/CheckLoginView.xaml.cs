using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUANOLIO_RICH.Views;

/// <summary>
/// Interaction logic for CheckLoginView.xaml
/// </summary>
public partial class CheckLoginView : UserControl
{
    public CheckLoginView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The login checks start as soon as the view is shown.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        ((ViewModels.CheckLoginViewModel)DataContext).LoginCommand.Execute(null);
    }

    /// <summary>
    /// Enter only moves focus to the button; it does not start the re-encryption itself.
    /// </summary>
    private void TbxReEncryptPassword_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            ReEncryptButton.Focus();
        }
    }
}
