/*
 * Downloads one document from the server, writes it through documentsProvider and records its byte
 * size on the matching Media row. It then queues a CreateTextindexTask for the same typ, doktyp
 * and id, so the index is built from the stored file. A DocsServiceWorkerStatus with false is sent
 * before the download. A MediaLoadedMessage is sent after the task is marked done.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class DownloadDocumentTask : TaskBase
    {

        private readonly IDocumentsProvider documentsProvider;
        private readonly IMessenger messenger;

        private readonly string typ;
        private readonly string doktyp;
        private readonly int docId;

        public DownloadDocumentTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            typ = (string)parameters["typ"];
            doktyp = (string)parameters["doktyp"];
            docId = (int)((long)parameters["id"]);
        }

        public static RichTask CreateRichTask(string typ, string doktyp, int id)
        {
            // The task type is TaskType.DownloadMediaTask, the same value that GetTaskType
            // returns.
            return new RichTask()
            {
                Type = TaskType.DownloadMediaTask,
                Parameters = new Dictionary<string, object>()
                {
                    { "typ", typ },
                    { "doktyp", doktyp },
                    { "id", id }
                }
            };
        }
        public override async Task Run(CancellationToken cancellationToken)
        {
            // Negative ids finish at once, with no lookup, no download and no text-index task.
            if (docId < 0)
            {
                MarkTaskAsDone();
                return;
            }
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // The id is copied out of the context scope so the message sent after disposal
                // does not touch the tracked entity.
                int mediaId;
                // Scope for DBContext
                using (RichDbContextBase db = dbFactory.CreateDbContext())
                {
                    // SingleAsync throws InvalidOperationException when no row matches. That lands
                    // in the general handler, which logs it and marks the task failed.
                    Media? media = await db.Medias.SingleAsync(m => m.Typ == typ && m.Doktyp == doktyp && m.Id == docId, cancellationToken);
                    mediaId = media.MediaId;
                    messenger.Send(new DocsServiceWorkerStatus(media, false));
                    byte[] document = await rimHttpClient.GetMedia(typ, docId, doktyp);

                    // This check comes after the download but before the write, so a cancelled
                    // task leaves no new file.
                    cancellationToken.ThrowIfCancellationRequested();
                    documentsProvider.WriteDocument(typ, docId, document);
                    media.Dateigroesse = document.Length;
                    // CancellationToken.None is passed so that, once the file is written, the size
                    // update cannot be interrupted by cancellation, which keeps the row and the
                    // file in step.
                    await db.SaveChangesAsync(CancellationToken.None);
                }
                // The text-index task is queued only after the save, so it finds both the file and
                // the updated row.
                richTaskProvider.AddTask(CreateTextindexTask.CreateRichTask(typ, doktyp, docId));
                MarkTaskAsDone();
                messenger.Send(new MediaLoadedMessage(mediaId));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, $"Fehler beim runterladen des Dokuments id: {docId}, typ: {typ}, doktyp: {doktyp}");
                MarkTaskAsFailed();
            }
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadMediaTask;
        }
    }
}
