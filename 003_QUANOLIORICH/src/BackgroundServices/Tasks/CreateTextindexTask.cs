/*
 * Builds or refreshes the full-text index for one stored PDF document, selected by typ, doktyp and
 * id. Run looks up the matching Media row and announces it through the messenger. It then reads
 * the stored file through documentsProvider and extracts its text with the DevExpress PDF
 * processor. The text is upserted into the single Volltextindex row for that MediaId. If
 * extraction fails, an empty text is stored instead, so the media still gets an index row. A
 * missing Media row is only logged.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System.IO;
using Task = System.Threading.Tasks.Task;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class CreateTextindexTask : TaskBase
    {
        private readonly IDocumentsProvider documentsProvider;
        private readonly IMessenger messenger;

        /// <summary>
        /// typ, doktyp and docId together select one Media row, while the stored file is located by
        /// typ and docId alone.
        /// </summary>
        private readonly string typ;
        private readonly string doktyp;
        private readonly int docId;

        public CreateTextindexTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            typ = (string)parameters["typ"];
            doktyp = (string)parameters["doktyp"];
            // The boxed value is unboxed as long and then narrowed, so a boxed int under "id"
            // would throw InvalidCastException here.
            docId = (int)((long)parameters["id"]);
        }

        /// <summary>
        /// The dictionary keys must match the ones the constructor reads, or the constructor throws
        /// KeyNotFoundException.
        /// </summary>
        public static RichTask CreateRichTask(string typ, string doktyp, int id)
        {
            return new RichTask()
            {
                Type = TaskType.CreateTextindexTask,
                Parameters = new Dictionary<string, object>()
                {
                    { "typ", typ },
                    { "doktyp", doktyp },
                    { "id", id }
                }
            };
        }
        public override Task Run(CancellationToken cancellationToken)
        {
            // A token that is already cancelled throws here, synchronously to the caller, before
            // any Task is created.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.Run(async () =>
            {
                using (RichDbContextBase db = dbFactory.CreateDbContext())
                {
                    try
                    {
                        // Single throws InvalidOperationException on zero or several matches. That
                        // exception is caught by the outer handler, which logs it and then falls
                        // through to MarkTaskAsDone.
                        Media? media = db.Medias.Single(m => m.Typ == typ && m.Doktyp == doktyp && m.Id == docId);
                        cancellationToken.ThrowIfCancellationRequested();
                        messenger.Send(new DocsServiceWorkerStatus(media, true));
                        try
                        {
                            using (Stream stream = documentsProvider.ReadDocument(typ, docId))
                            {
                                cancellationToken.ThrowIfCancellationRequested();

                                string volltext = String.Empty;
                                using (DevExpress.Pdf.PdfDocumentProcessor processor = new DevExpress.Pdf.PdfDocumentProcessor())
                                {
                                    processor.LoadDocument(stream);
                                    // Text holds the extracted text of the whole loaded document
                                    // and is copied out before the processor is disposed.
                                    volltext = processor.Text;
                                }
                                cancellationToken.ThrowIfCancellationRequested();
                                // The flag is set only after extraction succeeded and is saved by
                                // the SaveChanges below, in the same save as the index text.
                                media.Volltexterstellt = true;

                                // This is an upsert keyed on MediaId. SingleOrDefaultAsync throws
                                // if two rows already exist for one media, which sends the run
                                // into the failure path below.
                                Volltextindex? volltextindex = await db.Volltextindizes.SingleOrDefaultAsync(v => v.MediaId == media.MediaId);
                                if (volltextindex != null)
                                {
                                    volltextindex.Volltext = volltext;
                                }
                                else
                                {
                                    db.Volltextindizes.Add(new Volltextindex() { MediaId = media.MediaId, Volltext = volltext });
                                }
                                db.SaveChanges();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // The cancellation is rethrown so the general handler below cannot
                            // swallow it, and MarkTaskAsDone is then not reached.
                            throw;
                        }
                        catch (Exception e)
                        {
                            logger.Warning(e, $"Volltext konnte nicht erstellt werden Id {id}, Typ {typ}, Doktyp {doktyp}");

                            // The failure path writes an empty text so the media still has an
                            // index row. A later successful run overwrites it through the same
                            // upsert.
                            Volltextindex? volltextindex = await db.Volltextindizes.SingleOrDefaultAsync(v => v.MediaId == media.MediaId);
                            if (volltextindex != null)
                            {
                                volltextindex.Volltext = String.Empty;
                            }
                            else
                            {
                                db.Volltextindizes.Add(new Volltextindex() { MediaId = media.MediaId, Volltext = String.Empty });
                            }
                            db.SaveChanges();
                        }

                    }
                    catch (InvalidOperationException ex)
                    {
                        logger.Warning(ex, $"Media id: {docId}, typ: {typ}, Doktyp: {doktyp} existiert nicht");
                    }

                }
                // This is reached after success, after an extraction failure and after a missing
                // Media row, but not after cancellation.
                MarkTaskAsDone();
            }, cancellationToken);
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.CreateTextindexTask;
        }
    }
}
