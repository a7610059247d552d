/*
 * Shows the favourites collections through a FavoritenViewModel. Its three constructors make that
 * view model with no argument, with a new item to file into collections, or with the id of a
 * collection to open. The collection list is filtered in XAML through the
 * CollectionsFilteredSorted view source. Each item is judged by FilterCollectionsByName against
 * the text box text, and every edit of that text refreshes the view so the filter runs again.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using QUANOLIO_RICH.ViewModels;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Views
{
    /// <summary>
    /// Interaktionslogik für FavoritenView.xaml
    /// </summary>
    public partial class FavoritenView : UserControl, IDisposable
    {
        public FavoritenView()
        {
            DataContext = new FavoritenViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Files the given object into collections.
        /// </summary>
        public FavoritenView(FavoritesItemModel newItem)
        {
            DataContext = new FavoritenViewModel(newItem);
            InitializeComponent();
        }

        public FavoritenView(int idOpenCollection)
        {
            DataContext = new FavoritenViewModel(idOpenCollection);
            InitializeComponent();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // An item that is not a FavoritesCollectionViewModel reaches the filter as null, and a
            // null text box value is passed as an empty string.
            e.Accepted = FavoritenViewModel.FilterCollectionsByName(e.Item as FavoritesCollectionViewModel, FilterTextBox.Text ?? string.Empty);
        }

        /// <summary>
        /// Refreshing the view makes CollectionViewSource_Filter run again for every item with the
        /// current text.
        /// </summary>
        private void FilterTextBox_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            ((CollectionViewSource)Resources["CollectionsFilteredSorted"]).View.Refresh();
        }

        public void Dispose()
        {
            ((FavoritenViewModel)DataContext).Dispose();
        }
    }
}
