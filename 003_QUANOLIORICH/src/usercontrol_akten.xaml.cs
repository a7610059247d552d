/*
 * Hosts the Akten view. The constructor builds an AktenViewModel from the shared
 * DependencyContainerRich providers and makes it the data context for the bindings. It then starts
 * LoadAkten on a thread-pool task so that the constructor returns without waiting for the load.
 */
using System.Windows;
using System.Windows.Controls;
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.classes.Providers.Abstract;
using LibData.classes.values;
using LibData.Tools;
using RimHttpClient;
using static QUANOLIO_RICH.ViewModels.HistoryItemViewModel;
using static QUANOLIO_RICH.PdfTool;
using Microsoft.EntityFrameworkCore;
using S24Server;
using RimHttpClient.classes;
using QUANOLIO_RICH.UI;
using System.Windows.Documents;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.classes.Providers;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for UserControl_Akten.xaml
    /// </summary>
    public partial class UserControl_Akten : UserControl
    {
        public AktenViewModel AktenViewModel { get; private set; }
        public UserControl_Akten()
        {
            InitializeComponent();
            AktenViewModel = new AktenViewModel(DependencyContainerRich.Providers);
            DataContext = AktenViewModel;
            // The task is neither awaited nor stored, so the control appears at once and its
            // bindings have to show data that arrives later.
            Task.Run(() =>
            {
                AktenViewModel.LoadAkten();
            });
        }

        
    }
}
