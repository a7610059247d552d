/*
 * Tenant view where pressing Enter in the password box moves focus to the save button.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QUANOLIO_RICH.Views;

public partial class TenantView : UserControl
{
    public TenantView()
    {
        InitializeComponent();
    }

#pragma warning disable //WPF2001

    private void PasswordBoxEdit_KeyDown(object sender, KeyEventArgs e)
    {
        // Only the focus moves; saving is not triggered here.
        if (e.Key == Key.Enter)
            BtnSave.Focus();
    }
}
