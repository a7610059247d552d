/*
 * Login window bound to a LoginViewModel that reacts to two of its events: FocusPassword moves the
 * cursor to the password box, and CloseWindow closes this window and opens the main window.
 * Closing the window in any other way ends the whole process.
 */
using DevExpress.Xpf.Editors;
using QUANOLIO_RICH.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Vorgabe.")]
    [SuppressMessage("Style", "IDE0051:unbenutzte private member entfernen", Justification = "Kommt aus dem Designer. Nicht relevant.")]
    public partial class LoginWindow
    {
        /// <summary>
        /// Stays true unless the view model asks to close, so any other close runs Environment.Exit
        /// in LoginWindow_Closing.
        /// </summary>
        private bool ClosedByUser = true;
        private readonly LoginViewModel VM = new LoginViewModel(
            classes.Providers.DependencyContainerRich.Providers);

        public LoginWindow()
        {
            Closing += LoginWindow_Closing;
            InitializeComponent();
            DataContext = VM;
            VM.CloseWindow += VM_CloseWindow;
            VM.FocusPassword += VM_FocusPassword;
        }

        private void VM_FocusPassword(object sender, EventArgs e)
        {
            TbxPassword.Focus();
        }

        private void VM_CloseWindow(object sender, EventArgs e)
        {
            // Runs on the application's dispatcher, so the CloseWindow event can be raised from
            // any thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Cleared before Close, because Close raises Closing at once and the handler would
                // otherwise end the process.
                ClosedByUser = false;
                Close();
                QUANOLIO_RICH.Application.DisplayMainWindow();
            }));
        }

        private void LoginWindow_Closing(object sender, CancelEventArgs e)
        {
            if (ClosedByUser)
            {
                Environment.Exit(0);
            }
        }

        private void TbxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return only moves focus to the login button; it does not click it.
                BtnLogin.Focus();
            }
        }
    }
}
