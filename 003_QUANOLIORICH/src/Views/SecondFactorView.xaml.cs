using Microsoft.Web.WebView2.Core;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUANOLIO_RICH.Views;

public partial class SecondFactorView : UserControl
{
    public SecondFactorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The second factor is prepared (QR code or e-mail) as soon as the view is shown.
    /// </summary>
    private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        ((ViewModels.SecondFactorViewModel)DataContext).StartCommand.Execute(null);
    }

#pragma warning disable //WPF2001

    /// <summary>
    /// Resets any zoom change back to 100%, so the sign-in page keeps a fixed zoom level.
    /// </summary>
    private void WebView2_ZoomFactorChanged(object sender, EventArgs e)
    {
        ((Microsoft.Web.WebView2.Wpf.WebView2)sender).ZoomFactor = 1;
    }

    /// <summary>
    /// Enter moves focus to the check button instead of submitting the code directly.
    /// </summary>
    private void SecondFactorTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            CheckCodeButton.Focus();
    }
}
