/*
 * Shows the sharing options for one media record, with a text filter over the listed sharing
 * containers. The constructor builds the view model before InitializeComponent and then runs its
 * load command. Each edit in the filter box refreshes the "SharingContainersFiltered" view, which
 * re-runs the filter: it keeps items whose Bezeichnung contains the text, ignoring case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Views
{
    public partial class AkteFreigabenView : UserControl
    {
        public AkteFreigabenView(Media akte)
        {
            DataContext = new AkteFreigabenViewModel(akte);

            // The view model's load command runs only once the controls exist, with no parameter.
            InitializeComponent();
            ((AkteFreigabenViewModel)DataContext).LoadKoerperschaftenCommand.Execute(null);
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Empty text accepts every item. Whitespace-only text goes to the helper, which also
            // accepts everything.
            if (FilterTextBox.Text != string.Empty)
            {
                e.Accepted = FilterSharingContainerByNames((SharingContainer)e.Item, FilterTextBox.Text);
            }
            else
            {
                e.Accepted = true;
            }
        }

        static bool FilterSharingContainerByNames(SharingContainer sharingContainer, string filterText)
        {
            if (string.IsNullOrWhiteSpace(filterText))
            {
                return true;
            }
            filterText = filterText.ToLower();
            // For example, the filter "AMT" matches the Bezeichnung "Gesundheitsamt". A null
            // Bezeichnung is rejected.
            return sharingContainer.Bezeichnung?.ToLower().Contains(filterText) ?? false;
        }

        /// <summary>
        /// The view does not watch the text box, so Refresh is needed to run
        /// CollectionViewSource_Filter again on every item.
        /// </summary>
        private void FilterTextBox_TextChanged(object sender, EditValueChangedEventArgs e)
        {
            ((CollectionViewSource)Resources["SharingContainersFiltered"]).View.Refresh();
        }
    }
}
