/*
 * Runs the search view. A RechercheViewModel built from the shared providers is the data context,
 * and the search box gets keyboard focus once the control has loaded. Pressing Enter in the box
 * copies its text into SearchTerm and runs SearchCmd.
 */
using System.Windows;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.classes.Providers;
using System.Windows.Input;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaktionslogik für UserControl_Recherche.xaml
    /// </summary>
    public partial class UserControl_Recherche : UserControl
    {
        private readonly RechercheViewModel ViewModel = new RechercheViewModel(DependencyContainerRich.Providers);
        
        public UserControl_Recherche()
        {
            // Focus is set in the Loaded handler because the text box can only take focus once the
            // control is in the visual tree.
            Loaded += UserControl_Recherche_Loaded;
            InitializeComponent();

            DataContext = ViewModel;
        }

        public void UserControl_Recherche_Loaded(object sender, RoutedEventArgs e)
        {
            this.TbxSuchbegriff.Focus();
        }

        private void TbxSuchbegriff_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                ViewModel.SearchTerm = TbxSuchbegriff.Text;
                ViewModel.SearchCmd.Execute(null);
            }
        }
    }
}
