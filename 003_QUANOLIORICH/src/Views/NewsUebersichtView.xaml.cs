/*
 * Hosts a news overview whose view model receives the downloads flag; disposing the control
 * disposes that view model.
 */
using System;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    public partial class NewsUebersichtView : UserControl, IDisposable
    {
        public NewsUebersichtView(bool downloads)
        {
            DataContext = new NewsUebersichtViewModel(downloads);
            InitializeComponent();
        }
        /// <summary>
        /// The cast expects DataContext to still be the view model assigned in the constructor.
        /// </summary>
        public void Dispose()
        {
            ((NewsUebersichtViewModel)DataContext).Dispose();
        }
    }
}
