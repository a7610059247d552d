/*
 * Shows a headline, a description and a block of text in a modal dialog. Ok is the enum's only
 * value, so DisplayDialog returns Ok however the window is closed.
 */
using System.Windows;

namespace QUANOLIO_RICH.windows.messageboxes
{
    public partial class TextBoxMessageBox
    {
        public enum TextBoxMessageBoxResult : byte
        {
            Ok = 0,
        }

        private TextBoxMessageBoxResult Result = TextBoxMessageBoxResult.Ok;

        public TextBoxMessageBox(string headline, string description, string content)
        {
            InitializeComponent();
            Title = headline;
            TbDescription.Text = description;
            TbContent.Text = content;
        }

        public TextBoxMessageBoxResult DisplayDialog()
        {
            ShowDialog();
            return Result;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Result = TextBoxMessageBoxResult.Ok;
            Close();
        }
    }
}
