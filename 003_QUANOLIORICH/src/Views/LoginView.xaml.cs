using System.Windows.Controls;
using System.Windows.Input;

namespace QUANOLIO_RICH.Views;

/// <summary>
/// The login screen (the older LoginWindow) for LoginViewModel.
/// </summary>
public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Enter only moves focus to the login button; it does not log in by itself.
    /// </summary>
    private void TbxPassword_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            BtnLogin.Focus();
    }
}
