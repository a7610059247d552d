/*
 * Loads new information as soon as it is constructed and passes disposal on to its
 * NeueInformationenViewModel.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views;

public partial class NeueInformationenView : UserControl, IDisposable
{
    public NeueInformationenView()
    {
        // InitializeComponent must run first so that the DataContext is in place before the load
        // command is executed.
        InitializeComponent();
        ((NeueInformationenViewModel)DataContext).LoadNewInformationsCommand.Execute(null);
    }

    public void Dispose()
    {
        ((NeueInformationenViewModel)DataContext).Dispose();
    }
}
