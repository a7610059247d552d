using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUANOLIO_RICH.Views;

public partial class NeueInformationenView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the XAML-defined tree; named elements exist only after it.
    /// </summary>
    public NeueInformationenView()
    {
        InitializeComponent();
    }
}
