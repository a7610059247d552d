/*
 * Refreshes one appointment row, found by Id, and then works through the follow-up download
 * queues. The row is read first to pick a path: rows with an Idfraktion go through
 * DownloadToListTask, and all others go through Updater.UpdateTops. Afterwards three task types
 * are queued, and five queue types are processed in a fixed order through TasksManager, each only
 * when it holds work. Any exception is caught and logged here, so the caller never sees it.
 */
using LibData.classes.dao;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using LibData.Tools.Crypt;
using System;
using System.Linq;
using System.Threading.Tasks;
using LibData.classes.zendeno;
using LibData.classes.Providers;

namespace LibData.Service
{
    public class UpdateTerminTask : ATask
    {
        public int Id { get; set; }

        private readonly ICrypt Encryptor;
        public UpdateTerminTask(int id, ICrypt encryptor, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
            Id = id;
            Encryptor = encryptor;
        }

        public override  async Task Process()
        {
            try
            {
                Termin t;
                // The context is disposed right after the lookup, so afterwards t is only read for
                // its fields. SingleOrDefault throws if several rows share the Id, and that
                // exception lands in the catch below.
                using (var db = RichDbContextProvider.CreateContext())
                {
                    t = db.Termine.SingleOrDefault(t => t.Id == Id);
                }

                if (t.Idfraktion != null)
                {
                    // Download the list from the web but not into the database
                    await new DownloadToListTask(Encryptor, Dependencies, t.Id).Process();
                }
                else
                {
                    var updater = new Updater(RimClient);
                    await updater.UpdateTops(Id);
                }

                // Download documents (include TOPs and Attachments)
                TasksManager.AddTask(TasksManager.TaskType.CheckDocuments);
                TasksManager.AddTask(TasksManager.TaskType.CheckAttachments);
                TasksManager.AddTask(TasksManager.TaskType.DownloadAkten);
                Broadcaster.Raise_CurrentStatusChanged("Dokumente werden heruntergeladen...");
                // The queues run in this order: documents, attachments, Vorgang, media, Akten.
                // DownloadVorgang and DownloadMedia are not queued here, so they run only if
                // earlier work left entries for them.
                if (TasksManager.HasTasks(TasksManager.TaskType.CheckDocuments))
                    await TasksManager.ProcessTasks(TasksManager.TaskType.CheckDocuments);

                if (TasksManager.HasTasks(TasksManager.TaskType.CheckAttachments))
                    await TasksManager.ProcessTasks(TasksManager.TaskType.CheckAttachments);

                if(TasksManager.HasTasks(TasksManager.TaskType.DownloadVorgang))
                    await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadVorgang);

                if (TasksManager.HasTasks(TasksManager.TaskType.DownloadMedia))
                    await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);

                if (TasksManager.HasTasks(TasksManager.TaskType.DownloadAkten))
                    await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadAkten);

                // The success message is written only after every queue has finished. The catch
                // writes its message with false instead.
                RichLogging.Write($"Aktualisiere einzelnen Termin ({Id})...", true);
            }
            catch (Exception ex)
            {
                RichLogging.Write($"Fehler beim Aktualisieren eines einzelnen Termins ({Id})\n{ex.Message}", false);
            }
        }
    }
}
