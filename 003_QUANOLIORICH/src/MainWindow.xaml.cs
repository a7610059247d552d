using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Views;
using System.ComponentModel;
using System.Windows;
using Settings = QUANOLIO_RICH.Properties.Settings;

namespace QUANOLIO_RICH;

/// <summary>
/// The start window: hosts the navigation frame that the view models route through, and keeps
/// its placement in the user settings.
/// </summary>
public partial class MainWindow : ThemedWindow
{
    /// <summary>
    /// Resolves its service from App.ServiceProvider, so the provider must be built before this
    /// window is created.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        // Registers this instance right after InitializeComponent, so the service can reach the
        // window before Loaded fires.
        App.ServiceProvider.GetRequiredService<IMainWindowService>().SetMainWindow(this);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        var settings = Settings.Default;
        // A stored width or height of zero means no placement was saved yet, and the window keeps
        // its XAML size and position.
        if (settings.Width > 0 && settings.Height > 0)
        {
            Left = settings.Left;
            Top = settings.Top;
            Width = settings.Width;
            Height = settings.Height;
        }
        // Left and Top are set before maximizing so the window maximizes on the screen where it
        // was last shown.
        if (settings.Maximized)
        {
            Left = settings.MaximizedLeft;
            Top = settings.MaximizedTop;
            WindowState = WindowState.Maximized;
        }
    }

    private void NavigationFrame_Loaded(object sender, RoutedEventArgs e)
    {
        ((MainWindowViewModel)DataContext).NavigationFrameLoadedCommand.Execute(null);
    }

    /// <summary>
    /// Asks before closing while a tenant is signed in and its setting wants it; then stores the
    /// placement and disposes the open view.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        var services = App.ServiceProvider;
        // The conditions short-circuit: the question appears only when an encryption key is set
        // and the confirm setting is on. Any answer other than Yes keeps the window open.
        if (services.GetRequiredService<ICredentialsServiceRich>().EncryptionKey != null
            && services.GetRequiredService<ZendeNoSettingsProvider>().GetBoolean(RichSettingKey.ProgramBehaviorConfirmClosing)
            && services.GetRequiredService<IMessageBoxService>().ShowMessage(
                services.GetRequiredService<IStringsProvider>().GetString("ProgramCloseQuestion"), Title, MessageButton.YesNo) != MessageResult.Yes)
        {
            // Returning here leaves the stored placement and the open view untouched.
            e.Cancel = true;
            return;
        }

        var settings = Settings.Default;
        // RestoreBounds holds the normal-state bounds even while maximized, so the saved size is
        // the one restored after un-maximizing.
        settings.Maximized = WindowState == WindowState.Maximized;
        if (settings.Maximized)
        {
            settings.MaximizedLeft = RestoreBounds.Left;
            settings.MaximizedTop = RestoreBounds.Top;
        }
        settings.Left = RestoreBounds.Left;
        settings.Top = RestoreBounds.Top;
        settings.Width = RestoreBounds.Width;
        settings.Height = RestoreBounds.Height;
        settings.Save();

        (NavigationFrame.Content as IDisposable)?.Dispose();
    }
}
