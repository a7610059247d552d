/*
 * Collects a file path or URL plus a comment for attaching an external document. In file mode, the
 * path comes from a file dialog that opens on a click or a left mouse press. In link mode, chosen
 * by setting IsLink before the window loads, the text box is editable and the browse button is
 * hidden. OK stays enabled only while the path text is non-empty.
 */
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for TopsAttachExternalDocument.xaml
    /// </summary>
    public partial class TopsAttachExternalDocument : ThemedWindow
    {
        /// <summary>
        /// Id, IdSitzung and Sortierung are only stored here for the caller; no code in this window
        /// reads them.
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        public int IdSitzung
        {
            get;
            set;
        }

        public int Sortierung
        {
            get;
            set;
        }

        public string Filename
        {
            get
            {
                return TbxFilename.Text;
            }
            // Presetting a filename enables OK and hides the browse button, so the preset path
            // cannot be replaced through the file dialog.
            set
            {
                TbxFilename.Text = value;
                BtnOk.IsEnabled = true;
                BtnShowFileDialog.Visibility = Visibility.Collapsed;
            }
        }

        public string Comment
        {
            get
            {
                return TbxComment.Text;
            }
            set
            {
                TbxComment.Text = value;
            }
        }

        public bool IsLink
        {
            get;
            set;
        }

        public TopsAttachExternalDocument()
        {
            Loaded += TopsAttachExternalDocument_Loaded;

            InitializeComponent();

            ThemeManager.SetThemeName(this, Application.TouchMode ? $"{Application.DxThemeName};Touch" : Application.DxThemeName);
        }

        public void TopsAttachExternalDocument_Loaded(object sender, RoutedEventArgs e)
        {
            // IsLink is read here rather than in the constructor, so it takes effect when it is
            // set after construction but before the window is shown.
            if (IsLink)
            {
                Title = Application.GetString("LocalAttachmentsAttachFile");
                LblName.Content = "URL";
                TbxFilename.IsReadOnly = false;
                BtnShowFileDialog.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ShowFileDialog_Click(object sender, object e)
        {
            var diag = new OpenFileDialog();
            diag.Multiselect = false;
            var result = diag.ShowDialog();
            // ShowDialog returns a nullable bool; a cancel gives false and leaves the text
            // unchanged.
            if (result.Value)
            {
                TbxFilename.Text = diag.FileName;
            }
        }

        private void ShowFileDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsLink &&
                e.LeftButton == MouseButtonState.Pressed &&
                BtnShowFileDialog.Visibility != Visibility.Collapsed)
            {
                // The mouse handler passes null event args, which ShowFileDialog_Click does not
                // use.
                ShowFileDialog_Click(sender, null);
            }
        }

        public void TbxFilename_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TbxFilename.Text.Length > 0)
            {
                BtnOk.IsEnabled = true;
            }
            else
            {
                BtnOk.IsEnabled = false;
            }
        }
    }
}
