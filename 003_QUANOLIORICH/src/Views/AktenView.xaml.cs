/*
 * Hosts the files list: creates its view model, loads files at construction and passes Dispose on
 * to the view model.
 */
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    public partial class AktenView : UserControl, IDisposable
    {
        public AktenView()
        {
            DataContext = new AktenViewModel();
            InitializeComponent();
            ((AktenViewModel)DataContext).LoadAktenCommand.Execute(null);
        }

        public void Dispose()
        {
            ((AktenViewModel)DataContext).Dispose();
        }
    }
}
