/*
 * Asks whether a media item should be saved, or saved and then opened, and offers a file name
 * built from the item. Result is set when the button is clicked, just before the window closes.
 */
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Windows
{
    public partial class OpenOrSaveFileDialog : ThemedWindow
    {
        public string Filename { get; set; }

        public OpenOrSaveFileDialogResult Result { get; private set; }

        public OpenOrSaveFileDialog(Media m)
        {
            InitializeComponent();
            // Items of type "RIM" keep their Name unchanged.
            if (m.Doktyp == "RIM") // messages
            {
                Filename = m.Name;
            }
            else // files
            {
                // The extension is the text after the last dot of Dateiname. Name "Bericht" with
                // Dateiname "scan.PDF" gives "Bericht.PDF", while Name "bericht.pdf" stays as it
                // is.
                var extension = m.Dateiname.Split('.').Last();
                Filename = m.Name;
                if (!Filename.ToLower().EndsWith(extension.ToLower()))
                {
                    Filename += "." + extension;
                }
            }
            // Set last: Filename raises no change notice, so the binding must read it once filled.
            DataContext = this;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so anything but true leads to Safe.
            if (rbOpen.IsChecked == true)
            {
                Result = OpenOrSaveFileDialogResult.SafeAndOpen;
            }
            else
            {
                Result = OpenOrSaveFileDialogResult.Safe;
            }
            Close();
        }
    }
}
