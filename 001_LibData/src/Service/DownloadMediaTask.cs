/*
 * Fetches one media file, identified by Typ and Id, from the server and converts it to PDF where
 * needed. It writes the file through the encryptor to its local media path and stores the byte
 * count on the database row. Progress is broadcast when a total is known. After saving, an update
 * event is raised for type D (document) or A (attachment). If no row matches, nothing is fetched
 * and success is still logged; any other failure is logged and rethrown.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LibData.Tools;
using LibData.Tools.Crypt;
using RimHttpClient;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class DownloadMediaTask : ATask
    {
        public string Typ { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Writes the final bytes to the media path.
        /// </summary>
        private readonly ICrypt Encryptor;

        /// <summary>
        /// count and total default to -1. Progress is broadcast only when Total &gt; 0, so the
        /// defaults switch it off.
        /// </summary>
        public DownloadMediaTask(string typ, int documentId, ICrypt encryptor, IDependencyContainer dependencies, RichTask task, int count=-1, int total=-1) : base(dependencies, task)
        {
            this.Typ = typ;
            this.Id = documentId;
            this.Encryptor = encryptor;
            this.Count = count;
            this.Total = total;
        }

        /// <summary>
        /// Without a RichTask, Count and Total stay 0, so no progress is broadcast.
        /// </summary>
        public DownloadMediaTask(string typ, int documentId, ICrypt encryptor, IDependencyContainer dependencies) : base(dependencies)
        {
            this.Typ = typ;
            this.Id = documentId;
            this.Encryptor = encryptor;
        }

        public override async Task Process()
        {
            // Declared outside the try so the catch block can name the media in its log line.
            string mediaName = "";
            Media media = null;
            byte[] bytes = null;
            try
            {

                using (var db = RichDbContextProvider.CreateContext())
                {
                    // SingleOrDefault throws if more than one row matches Id and Typ, which lands
                    // in the outer catch.
                    media = db.Medias.SingleOrDefault(m => m.Id == Id && m.Typ == Typ);
                    if (media != null)
                    {
                        mediaName = media.Name;
                        if (this.Total > 0)
                            Broadcaster.Raise_ProcessMediasDownload(Count, Total, media.Typ,media.Name);
                        var file = new FileInfo(Utils.GetMediaPath(media.Typ, media.Id, true));
                        // The folder is created first so the encrypted write has somewhere to go.
                        if (!Directory.Exists(file.DirectoryName))
                            Utils.DirectoryCreate(new DirectoryInfo(file.DirectoryName));
                        bytes = await RimClient.GetMedia(media.Typ, media.Id, media.Doktyp);
                        var pdf = new MemoryStream(bytes);
                        try
                        {
                            // Conversion is skipped for Typ RIM, Doktyp X, and file names ending
                            // in pdf (checked case-insensitively). For example, Typ D with
                            // "brief.docx" is converted.
                            if (media.Typ != "RIM" && media.Doktyp != "X" && !media.Dateiname.ToLower().EndsWith("pdf"))
                            {
                                pdf = PdfUtil.ConvertToPdf(pdf);
                                bytes = new byte[pdf.Length + 1];
                                pdf.Read(bytes, 0, bytes.Length);
                            }

                        }
                        catch (Exception e)
                        {
                            // A conversion error is only logged. Processing goes on with whatever
                            // bytes holds at that moment, normally the downloaded original.
                            Logging.LogException($"Fehler beim Konvertieren in PDF (id: {media.Id}, betreff: {media.Name}, dateiname: {media.Dateiname}): {e.Message}", Logging.LogLevel.Error, e);
                        }
                        Encryptor.WriteFile(bytes, file.FullName);
                        media.Dateigroesse = bytes.Length;
                        db.SaveChanges();
                        if (media.Typ == "D")
                            Broadcaster.Raise_UpdatedDocument(media.Id);
                        else if (media.Typ == "A")
                            Broadcaster.Raise_UpdatedAttachment(media.Id);
                    }
                }
            }

            catch (Exception e)
            {
                var pdfUsage = "";
                // The non-PDF hint is added only when the row had been found before the failure.
                if (media != null && !media.Dateiname.ToLower().EndsWith("pdf"))
                    pdfUsage = " Datei ist kein PDF.";
                RichLogging.Write($"Datei ({this.Id}, {this.Typ}) NICHT erfolgreich geladen: \"{mediaName}\": {e.Message}{pdfUsage}", false);
                throw e;
            }
            // Also reached when no row matched, because that case throws nothing.
            RichLogging.Write($"Datei ({this.Id}, {this.Typ}) erfolgreich geladen: \"{mediaName}\"");
        }
    }
}
