using System.Diagnostics;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Views;
using QUANOLIO_RICH.Windows;

namespace QUANOLIO_RICH.Commands
{
    /// <summary>
    /// PDFs and links open in the document tab; other files are decrypted to the temp folder and
    /// then opened with the shell or saved where the user chooses.
    /// </summary>
    public partial class MediaCommands : IMediaCommands
    {
        private readonly IServiceProvider services;
        private readonly IMessenger messenger;
        private readonly ITempFileService tempFileService;
        private readonly IFileSystem fileSystem;

        public MediaCommands(IServiceProvider services)
        {
            this.services = services;
            messenger = services.GetRequiredService<IMessenger>();
            tempFileService = services.GetRequiredService<ITempFileService>();
            fileSystem = services.GetRequiredService<IFileSystem>();
        }

        [RelayCommand]
        private void OpenSingleMedia(Media media)
        {
            // Any non-empty Linktype is treated as a link. new Uri throws if Link is not an
            // absolute URI.
            if (media.Linktype != string.Empty)
            {
                messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(DokumentView), new Uri(media.Link), $"Link {media.Link}")));
            }
            else if (media.Dateiname.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(DokumentView), media, $"Media id={media.Id} typ={media.Typ}")));
            }
            else
            {
                OpenOrSaveFile(media);
            }
        }

        [RelayCommand]
        private void OpenComposedMedia(Media media)
        {
            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(DokumentView), media, $"Media composed={media.Betreff} {media.Name}")));
        }

        private void OpenOrSaveFile(Media media)
        {
            var dialog = new OpenOrSaveFileDialog(media) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();
            // Abort returns before anything is decrypted, so no temp file is written.
            if (dialog.Result == OpenOrSaveFileDialogResult.Abort)
            {
                return;
            }

            // Both opening and saving work from the decrypted copy in the temp folder.
            string tempFile = tempFileService.DecryptMedia(media);
            if (dialog.Result == OpenOrSaveFileDialogResult.SafeAndOpen)
            {
                // Opened with whatever program the shell associates with the file's extension.
                Process.Start(new ProcessStartInfo(tempFile) { UseShellExecute = true });
                return;
            }

            var saveDialog = services.GetRequiredService<ISaveFileDialogService>();
            string extension = Path.GetExtension(dialog.Filename);
            // Example: "a.docx" gives the filter "*.docx|*.docx". A name without an extension
            // gives "*|*".
            saveDialog.Filter = $"*{extension}|*{extension}";
            saveDialog.DefaultFileName = dialog.Filename;
            if (saveDialog.ShowDialog())
            {
                // The last argument true overwrites an existing file at the chosen path.
                fileSystem.File.Copy(tempFile, saveDialog.File.GetFullName(), true);
            }
        }
    }
}
