/*
 * Lets the user open or save a stored media file. The constructor works out a display filename,
 * its extension, the stored path and a temp path. The button handler decrypts the stored file into
 * the temp path, then either opens it with the shell or copies it to a place the user picks. The
 * window closes with a true dialog result either way.
 */
using DevExpress.Xpf.Core;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace QUANOLIO_RICH
{
    /// <summary>
    /// Interaction logic for OpenOrSaveFile.xaml
    /// </summary>
    public partial class OpenOrSaveFile : ThemedWindow
    {
        private string FilepathOrigin { get; set; }

        private string FilepathTmp { get; set; }

        private string Extension { get; set; }

        public string Filename { get; set; }

        public OpenOrSaveFile(Media m)
        {
            InitializeComponent();
            DataContext = this;

            // For RIM documents the name is used as it is, and the extension is read from the name
            // itself.
            if ("RIM".Equals(m.Doktyp))
            {
                Filename = m.Name;
                Extension = Utils.GetExtension(Filename);
            }
            else
            {
                Extension = Utils.GetExtension(m.Dateiname);
                Filename = m.Name;
                // The check ignores case, so the extension is appended only once: if Extension is
                // ".pdf", "Report" becomes "Report.pdf" while "Report.PDF" stays as it is.
                if (!Filename.ToLower().EndsWith(Extension.ToLower()))
                {
                    Filename += Extension;
                }
            }

            FilepathOrigin = Utils.GetMediaPath(m.Typ, m.Id, true);
            FilepathTmp = Path.Combine(SC.GetTmpDirectory().FullName, Utils.GetCleanFilename(Filename));

            ThemeManager.SetThemeName(this, Application.TouchMode ? $"{Application.DxThemeName};Touch" : Application.DxThemeName);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var fiTmp = new FileInfo(FilepathTmp);
            if (!fiTmp.Directory.Exists)
            {
                Utils.DirectoryCreate(fiTmp.Directory);
            }

            var fiOrg = new FileInfo(FilepathOrigin);
            // The stored file is read through the application encryptor, and the whole stream goes
            // into a byte array of the stream's length, which is then written unencrypted to the
            // temp path.
            var br = new BinaryReader(Application.Encryptor.ReadFile(fiOrg.FullName));
            var bin = new byte[Convert.ToInt32(br.BaseStream.Length - 1) + 1];
            br.Read(bin, 0, bin.Length);
            br.Close();

            File.WriteAllBytes(fiTmp.FullName, bin);

            if (rbOpen.IsChecked.GetValueOrDefault())
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(FilepathTmp) { UseShellExecute = true });
            }
            else
            {
                var diag = new System.Windows.Forms.SaveFileDialog();
                diag.Filter = $"*{Extension}|*{Extension}";
                diag.FileName = Filename;
                var result = diag.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK && diag.FileName != "")
                {
                    var fiDest = new FileInfo(diag.FileName);
                    if (!fiDest.Directory.Exists)
                    {
                        Utils.DirectoryCreate(fiDest.Directory);
                    }

                    // Saving copies the temp file and overwrites any file already at the chosen
                    // path.
                    File.Copy(fiTmp.FullName, fiDest.FullName, true);
                }
            }

            DialogResult = true;
            Close();
        }
    }
}
