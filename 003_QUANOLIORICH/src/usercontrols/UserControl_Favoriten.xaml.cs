/*
 * Hosts the favorites view and picks its FavoritenViewModel by constructor: empty, seeded with a
 * new item, or opened on a collection id. The CollectionViewSource resource keyed
 * CollectionsFilteredSorted calls the Filter handler for each collection, and edits to
 * FilterTextBox refresh that view so the filter runs again.
 */
using DevExpress.Xpf.Editors;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.utils;
using QUANOLIO_RICH.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace QUANOLIO_RICH.usercontrols
{
    /// <summary>
    /// Interaction logic for UserControl_Favoriten.xaml
    /// </summary>
    public partial class UserControl_Favoriten : UserControl
    {
        public UserControl_Favoriten()
        {
            InitializeComponent();
            DataContext = new FavoritenViewModel(DependencyContainerRich.Providers);
        }

        public UserControl_Favoriten(RimHttpClient.Models.FavoritesItemModel newItem)
        {
            InitializeComponent();
            DataContext = new FavoritenViewModel(newItem, DependencyContainerRich.Providers);
        }

        /// <summary>
        /// Chains to the parameterless constructor, which already builds a default
        /// FavoritenViewModel that is then replaced here, so this path creates two view models.
        /// </summary>
        public UserControl_Favoriten(int idOpenCollection) : this()
        { 
            DataContext = new FavoritenViewModel(idOpenCollection, DependencyContainerRich.Providers);
        }

        private void CollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            string filterText = FilterTextBox.Text;
            if (filterText != null)
            {
                // e.Item is cast with as, so an item that is not a FavoritesCollectionViewModel
                // reaches FilterCollectionsByName as null.
                e.Accepted = FavoritenViewModel.FilterCollectionsByName(e.Item as FavoritesCollectionViewModel, filterText);
            }
            else
            {
                e.Accepted = true; // No filtering if there is no filter text
            }
        }

        private void FilterTextBox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            (Resources["CollectionsFilteredSorted"] as System.Windows.Data.CollectionViewSource).View.Refresh();
        }
    }
}
