/*
 * Hosts a VorgangViewModel built from a key-to-id map and disposes it together with the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views
{
    public partial class VorgangView : UserControl, IDisposable
    {
        public VorgangView(Dictionary<string, int> parameters)
        {
            // The keys are checked in the order idtop, iditsitzung, idsitzung, and the first one
            // present fills only its own constructor slot; for example {idsitzung: 7} gives (null,
            // 7, null). If no key matches, DataContext stays unset.
            if (parameters.TryGetValue("idtop", out int idtop))
                DataContext = new VorgangViewModel(idtop, null, null);
            else if (parameters.TryGetValue("iditsitzung", out int iditsitzung))
                DataContext = new VorgangViewModel(null, null, iditsitzung); // iditsitzung mit Wert (Abruf aus Sitzungen)
            else if (parameters.TryGetValue("idsitzung", out int idsitzung))
                DataContext = new VorgangViewModel(null, idsitzung, null);

            InitializeComponent();

        }
        public void Dispose()
        {
            ((VorgangViewModel)DataContext).Dispose();
        }
    }
}
