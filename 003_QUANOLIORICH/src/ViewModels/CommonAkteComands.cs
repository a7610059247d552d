/*
 * Handles the file attachments ("Akten") of a record: UploadAkte lets the user pick a file,
 * uploads it to the server, stores the bytes locally, links a Media row to the source record,
 * queues text indexing and then sends an AkteUpdateMessage. ExtensionGroups is shared by the
 * upload dialog filters and by GetExtensionIcon, which maps an extension to an icon. DeleteAkte
 * removes a "RIM" Media row and then its local file. All services are resolved once in the
 * constructor. UI work from the background upload goes through the dispatcher service.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using FontAwesome6;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Exceptions;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Media = QUANOLIO_RICH.Models.dao.Media;

namespace QUANOLIO_RICH.ViewModels
{
    public class CommonAkteComands
    {
        private readonly IStringsProvider strings;
        private readonly IMessageBoxService messageBoxService;
        private readonly ILogger logger;
        private readonly IUserSettingsProvider userSettings;
        private readonly IFileSystem filesystem;
        private readonly IRimHttpClient rimHttpClient;
        private readonly IDocumentsProvider documentsProvider;
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly ZendeNoTaskProvider richTaskProvider;
        private readonly IServiceProvider services;
        private readonly IDispatcherService dispatcherService;
        private readonly IMessenger messenger;
        private readonly IOnlineStatusService onlineStatusService;

        /// <summary>
        /// GetRequiredService throws for any unregistered service, so a missing registration fails
        /// here rather than mid-upload. The provider itself is kept so that UploadAkte can resolve
        /// the open-file dialog service on each call.
        /// </summary>
        public CommonAkteComands(IServiceProvider services)
        {
            strings = services.GetRequiredService<IStringsProvider>();
            messageBoxService = services.GetRequiredService<IMessageBoxService>();
            logger = services.GetRequiredService<ILogger>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            filesystem = services.GetRequiredService<IFileSystem>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            messenger = services.GetRequiredService<IMessenger>();
            onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
            this.services = services;
        }

        /// <summary>
        /// Names the record a file is attached to. TypHerkunft picks the table in UploadAkte (100
        /// is Termine by Id, 200 is Tops by Idsitzung, 505 is Vorgaenge by Idtop), and IdHerkunft
        /// is the key matched there.
        /// </summary>
        public class AkteUploadParameters
        {
            public int IdHerkunft { get; set; }
            public int TypHerkunft { get; set; }

            public AkteUploadParameters(int idHerkunft, int typHerkunft)
            {
                IdHerkunft = idHerkunft;
                TypHerkunft = typHerkunft;
            }
        }

        /// <summary>
        /// The work runs inside Task.Run, so reading the file and the HTTP call stay off the UI
        /// thread. Failures inside the upload try block are logged and shown in a message box
        /// rather than rethrown. Exceptions thrown earlier, such as from int.Parse or opening the
        /// file, fault the returned task.
        /// </summary>
        public Task UploadAkte(AkteUploadParameters parameters)
        {
            return Task.Run(async () =>
            {
                // Forced offline mode ends the call before any dialog opens and before any update
                // message is sent.
                if (onlineStatusService.ForceOfflineMode)
                {
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")));
                    return;
                }
                // Example: a setting of "pdf, png" yields "*.pdf" and "*.png" for the combined
                // filter, plus the groups PDF → "*.pdf" and Bilder → "*.png". Matching against the
                // groups is exact and case-sensitive. An extension found in no group appears only
                // in the combined filter.
                var allowedExtensions = strings.GetRimString("akten.upload.types").Split(',').Select(n => n.Trim()).ToArray();
                Dictionary<string, List<string>> allowedExtensionGroups = [];
                for (int i = 0; i < allowedExtensions.Length; i++)
                {
                    foreach (var group in ExtensionGroups.Where(e => e.Value.Contains(allowedExtensions[i])))
                    {
                        if (allowedExtensionGroups.TryGetValue(group.Key, out var exts))
                        {
                            exts.Add("*." + allowedExtensions[i]);
                        }
                        else
                        {
                            allowedExtensionGroups.Add(group.Key, ["*." + allowedExtensions[i]]);
                        }
                    }
                    // The entry is rewritten only after the group lookup, because the groups hold
                    // bare extensions without "*.".
                    allowedExtensions[i] = "*." + allowedExtensions[i];
                }
                bool fileSelected = false;
                string filename = string.Empty;
                // fileSelected and filename are assigned inside the dispatcher callback and read
                // after Invoke returns.
                dispatcherService.Invoke(() =>
                {
                    var dialogService = services.GetRequiredService<IOpenFileDialogService>();
                    // The filter is a sequence of "label|pattern" pairs. FilterIndex 2 is 1-based,
                    // so it preselects "Alle unterstützten Dateien" instead of "Alle Dateien".
                    dialogService.Filter = "Alle Dateien|*.*|Alle unterstützten Dateien|" + string.Join(";", allowedExtensions);
                    foreach (var group in allowedExtensionGroups)
                    {
                        dialogService.Filter += "|" + group.Key + "|" + string.Join(";", group.Value);
                    }
                    dialogService.FilterIndex = 2;
                    fileSelected = dialogService.ShowDialog();
                    if (fileSelected)
                    {
                        filename = dialogService.File.GetFullName();
                    }
                });
                          
                if (fileSelected)
                {
                    // The limit is in megabytes. The user setting falls back to the server string,
                    // and int.Parse throws if that string is not numeric. Example: 20 gives 20 *
                    // 1024 * 1024 = 20,971,520 bytes. Because maxSize is a long, the product is
                    // computed in long.
                    long maxSize = userSettings.ReadInt("akten.upload.filesize", int.Parse(strings.GetRimString("akten.upload.filesize")));
                    if (filesystem.FileInfo.New(filename).Length > maxSize * 1024 * 1024)
                    {
                        logger.Error($"Die Datei {filename} ist zu groß. {filesystem.FileInfo.New(filename).Length} B");
                        dispatcherService.Invoke(() => messageBoxService.ShowMessage($"Die Datei ist zu groß. Es sind maximal {maxSize} MB erlaubt.", strings.GetString("Hint")));
                        return;
                    }
                    // The whole file is copied into memory so the same bytes can be uploaded and
                    // then saved locally. ToArray returns the full buffer regardless of Position.
                    // Position is reset so the upload reads from the start.
                    using (var fileStream = filesystem.File.OpenRead(filename))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            fileStream.CopyTo(memoryStream);
                            memoryStream.Position = 0;

                            try
                            {
                                using (var db = dbFactory.CreateDbContext())
                                {
                                    // The returned Id keys the local document, the new Media row
                                    // and the indexing task.
                                    var response = await rimHttpClient.UploadAkte(parameters.IdHerkunft, parameters.TypHerkunft, fileStream.Name, memoryStream);
                                    try
                                    {
                                        // If the local save fails, the method returns without
                                        // linking a row, queuing indexing or sending the update
                                        // message. The upload that has already happened is not
                                        // undone here.
                                        documentsProvider.WriteDocument("RIM", response.Id, memoryStream.ToArray());
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error(ex, "Datei konnte nicht gespeichert werden.");
                                        return;
                                    }
                                    // Single throws when no row or more than one row matches, and
                                    // the generic catch below reports that. For any other
                                    // TypHerkunft nothing is linked, but SaveChanges and the
                                    // indexing task still run.
                                    if (parameters.TypHerkunft == 100)
                                    {
                                        var termin = db.Termine.Include(t => t.Akten).Single(t => t.Id == parameters.IdHerkunft);
                                        termin.Akten.Add(Media.CreateMediaFromModel(response));
                                    }
                                    else if (parameters.TypHerkunft == 200)
                                    {
                                        var top = db.Tops.Include(t => t.Akten).Single(t => t.Idsitzung == parameters.IdHerkunft);
                                        top.Akten.Add(Media.CreateMediaFromModel(response));
                                    }
                                    else if (parameters.TypHerkunft == 505)
                                    {
                                        var vorgang = db.Vorgaenge.Include(v => v.Akten).Single(v => v.Idtop == parameters.IdHerkunft);
                                        vorgang.Akten.Add(Media.CreateMediaFromModel(response));
                                    }
                                    db.SaveChanges();
                                    // Queued only after SaveChanges succeeds, so indexing is never
                                    // requested for an upload whose link was not stored.
                                    richTaskProvider.AddTask(CreateTextindexTask.CreateRichTask("RIM", "AK", response.Id));
                                }
                            }
                            catch (RimException ex)
                            {
                                logger.Error(ex, "Datei konnte nicht hochgeladen werden.");
                                // Server code 920 is shown under the "Hint" title instead of
                                // "Error". The text prefers the server's Error field and otherwise
                                // falls back to the exception message.
                                string title = ex.ResponseModel?.Code == 920 ? strings.GetString("Hint") : strings.GetString("Error");
                                dispatcherService.Invoke(() => messageBoxService.ShowMessage(ex.ResponseModel?.Error ?? ex.Message, title));
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex, "Fehler beim Hochladen der Akte");
                                // An offline client gets the generic offline alert instead of the
                                // raw exception text.
                                if (onlineStatusService.IsOnline)
                                {
                                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(ex.Message, strings.GetString("Error")));
                                }
                                else
                                {
                                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Error")));
                                }
                            }
                        }
                    }
                    // This line is also reached after the upload errors caught above, so listeners
                    // refresh the record either way. It is skipped after the early returns: no
                    // file chosen, file too large, local save failed or forced offline mode.
                    messenger.Send(new AkteUpdateMessage(parameters.IdHerkunft, parameters.TypHerkunft));
                }
            });
        }

        /// <summary>
        /// Each access builds a new dictionary, so callers cannot change a shared copy. Keys serve
        /// as dialog filter labels and as the cases in GetExtensionIcon. Values are lowercase
        /// extensions without a dot.
        /// </summary>
        public static Dictionary<string, string[]> ExtensionGroups => new Dictionary<string, string[]>()
            {
                { "Bilder", ["jpg", "jpeg", "jpe", "png", "gif"] },
                { "Dokumente", ["docx", "xlsx", "pptx", "odt", "ods", "odp"] },
                { "PDF", ["pdf"] },
                { "Text", ["txt", "rtf"] }
            };

        /// <summary>
        /// Null and one-character input keep the generic file icon. The input is lowercased but
        /// must not have a leading dot; ".pdf" matches no group. Example: "XLSX" becomes "xlsx",
        /// falls in Dokumente and gets the Excel icon. An unknown extension makes FirstOrDefault
        /// return a default pair with a null Key, which hits the default case.
        /// </summary>
        public static EFontAwesomeIcon GetExtensionIcon(string extension)
        {
            EFontAwesomeIcon icon = EFontAwesomeIcon.Solid_File;
            if (extension != null && extension.Length > 1)
            {
                extension = extension.ToLower();
                string group = ExtensionGroups.FirstOrDefault(e => e.Value.Contains(extension)).Key;
                switch (group)
                {
                    case "Bilder":
                        icon = EFontAwesomeIcon.Solid_FileImage;
                        break;
                    case "Dokumente":
                        switch (extension)
                        {
                            case "docx":
                            case "odt":
                                icon = EFontAwesomeIcon.Solid_FileWord;
                                break;
                            case "xlsx":
                            case "ods":
                                icon = EFontAwesomeIcon.Solid_FileExcel;
                                break;
                            case "pptx":
                            case "odp":
                                icon = EFontAwesomeIcon.Solid_FilePowerpoint;
                                break;
                            default:
                                break;
                        }
                        break;
                    case "PDF":
                        icon = EFontAwesomeIcon.Solid_FilePdf;
                        break;
                    case "Text":
                        icon = EFontAwesomeIcon.Solid_File;
                        break;
                    default:
                        break;
                }
            }
            return icon;
        }

        /// <summary>
        /// Only Media rows of type "RIM" are deleted; an unknown id does nothing. The loaded
        /// Koerperschaften relations are cleared before the row is removed. The database change is
        /// committed before the local file is deleted, so a failed file delete only logs a warning
        /// and leaves the row already gone.
        /// </summary>
        public void DeleteAkte(int id)
        {
            using (var db = dbFactory.CreateDbContext())
            {
                var akte = db.Medias
                    .Include(m => m.Koerperschaften)
                    .SingleOrDefault(m => m.Id == id && m.Typ == "RIM");
                if (akte != null)
                {
                    akte.Koerperschaften.Clear();
                    db.Medias.Remove(akte);
                    db.SaveChanges();
                    try
                    {
                        documentsProvider.DeleteDocument("RIM", id);
                    }
                    catch
                    {
                        logger.Warning("Datei (Akte) konnte nicht gelöscht werden. Typ: 'RIM', ID: " + id.ToString());
                    }
                }
            }
        }
    }
}
