/*
 * Hosts a TagesordnungViewModel for the given idTermin, created before InitializeComponent, and
 * hands its own disposal on to that view model.
 */
using System;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    public partial class TagesordnungView : UserControl, IDisposable
    {
        public TagesordnungView(int idTermin)
        {
            DataContext = new TagesordnungViewModel(idTermin);
            InitializeComponent();
        }
        public void Dispose()
        {
            ((TagesordnungViewModel)DataContext).Dispose();
        }
    }
}
