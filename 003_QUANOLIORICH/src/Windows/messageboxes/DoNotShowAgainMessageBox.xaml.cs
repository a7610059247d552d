/*
 * Shows a modal message with two buttons and reports which one closed it. DisplayDialog blocks in
 * ShowDialog, and each click handler stores its choice in Result before closing, so the value read
 * after ShowDialog returns is the button pressed.
 */
using DevExpress.Xpf.Core;
using System.CodeDom.Compiler;
using System.Resources;
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class DoNotShowAgainMessageBox
    {
        public enum DoNotShowAgainMessageBoxResult : byte
        {
            Ok = 0,
            DoNotShowAgain,
        }

        /// <summary>
        /// Starts as Ok, so closing the window without either button, for example from the title
        /// bar, also reports Ok.
        /// </summary>
        private DoNotShowAgainMessageBoxResult Result = DoNotShowAgainMessageBoxResult.Ok;

        public DoNotShowAgainMessageBox(string message, string title = null)
        {
            InitializeComponent();
            Message.Text = message;
            // A null title leaves the window's existing title in place.
            if (title != null)
            {
                Title = title;
            }
        }

        public DoNotShowAgainMessageBoxResult DisplayDialog()
        {
            ShowDialog();
            return Result;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Result = DoNotShowAgainMessageBoxResult.Ok;
            Close();
        }

        private void ButtonDoNotShowAgain_Click(object sender, RoutedEventArgs e)
        {
            Result = DoNotShowAgainMessageBoxResult.DoNotShowAgain;
            Close();
        }
    }
}
