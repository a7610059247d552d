/*
 * Shows a Vorgang within its Top by binding to a view model created in LoadVorgang; LoadAkten then
 * runs the view model's LoadAkten on a background thread.
 */
using DevExpress.Xpf.Core;
using LibData;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for UserControl_Vorgang.xaml
    /// </summary>
    public partial class UserControl_Vorgang : UserControl
    {
        public Vorgang Vorgang { get; private set; }

        public Top Top { get; private set; }

        private ViewModels.VorgangViewModel VM;

        public UserControl_Vorgang()
        {
            InitializeComponent();
        }

        public async void LoadAkten()
        {
            // LoadVorgang must run first, since VM is only assigned there; running on the thread
            // pool keeps the UI thread free while loading.
            await Task.Run(() => VM.LoadAkten());
        }

        public void LoadVorgang(Vorgang v, Top t)
        {
            Vorgang = v;
            Top = t;
            VM = new ViewModels.VorgangViewModel(v, t);
            DataContext = VM;
        }
    }
}
