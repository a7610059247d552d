/*
 * Search view that starts a search when Enter is pressed in the search box, copying the box text
 * into the view model first.
 */
using QUANOLIO_RICH.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUANOLIO_RICH.Views;

public partial class RechercheView : UserControl
{
    public RechercheView()
    {
        InitializeComponent();
    }

#pragma warning disable //WPF2001

    private void TbxSuchbegriff_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            // Any other DataContext makes the key press do nothing.
            if (DataContext is RechercheViewModel vm)
            {
                vm.SearchTerm = TbxSuchbegriff.Text;

                vm.SearchCommand.Execute(null);
            }
        }
    }
}
