/*
 * Hosts a news detail for the given id; the control owns its view model and disposes it together
 * with itself.
 */
using System;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    public partial class NewsDetailView : UserControl, IDisposable
    {
        public NewsDetailView(int id)
        {
            DataContext = new NewsDetailViewModel(id);
            InitializeComponent();
        }
        public void Dispose()
        {
            ((NewsDetailViewModel)DataContext).Dispose();
        }
    }
}
