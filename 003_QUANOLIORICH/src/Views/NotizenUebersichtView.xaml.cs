using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUANOLIO_RICH.Views;

public partial class NotizenUebersichtView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the XAML-defined tree; named elements exist only after it.
    /// </summary>
    public NotizenUebersichtView()
    {
        InitializeComponent();
    }
}
