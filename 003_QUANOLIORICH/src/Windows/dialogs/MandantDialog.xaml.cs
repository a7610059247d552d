/*
 * Hosts a MandantViewModel for creating or editing a tenant, using the tenant-taking constructor
 * only when a tenant is passed. It reacts to the view model's CloseWindow and ExitApplication
 * events, and it ends the whole process when the window closes while no tenants exist and the view
 * model asks to exit.
 */
using DevExpress.Xpf.Core;
using LibData.classes.tools;
using LibData.classes.tools.models;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace QUANOLIO_RICH.windows.dialogs
{
    /// <summary>
    /// Interaction logic for MandantDialog.xaml
    /// </summary>
    public partial class MandantDialog : ThemedWindow
    {
        private readonly MandantViewModel VM;

        public MandantDialog(TenantModel tenant)
        {
            this.InitializeComponent();

            if (tenant != null)
                VM = new MandantViewModel(DependencyContainerRich.Providers, tenant);
            else
                VM = new MandantViewModel(DependencyContainerRich.Providers);

            DataContext = VM; // für Binding benötigt

            // The handlers are attached after VM is assigned, because the view model can raise
            // these events later from its own commands.
            VM.CloseWindow += VM_CloseWindow;
            VM.ExitApplication += VM_ExitApplication;

            Closing += MandantDialog_Closing;
        }

        private void MandantDialog_Closing(object sender, CancelEventArgs e)
        {
            // Closing the dialog with an empty tenant list would leave nothing to work with, so
            // the process ends when ExitOnClose is also set.
            if (TenantsList.Instance.Count == 0 && VM.ExitOnClose)
                Environment.Exit(0);
        }

        private void VM_ExitApplication(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        private void VM_CloseWindow(object sender, EventArgs e)
        {
            // The close is marshalled onto the UI dispatcher because CloseWindow may be raised off
            // the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Close();
            }));
        }

        private void PasswordBoxEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter moves focus to the save button instead of submitting directly.
                BtnSave.Focus();
            }
        }
    }
}
