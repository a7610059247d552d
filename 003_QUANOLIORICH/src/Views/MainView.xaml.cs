/*
 * Main user control whose Dispose passes disposal on to its DataContext, which must implement
 * IDisposable.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUANOLIO_RICH.Views;

public partial class MainView : UserControl, IDisposable
{
    public MainView()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        ((IDisposable)DataContext).Dispose();
    }
}
