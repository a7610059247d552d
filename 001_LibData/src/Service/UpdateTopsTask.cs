/*
 * Refreshes the agenda items of one appointment and then runs any pending follow-up download
 * queues, reporting progress through RichLogging and Broadcaster status messages. The appointment
 * row is read only to build the date-and-committee label used in each message. After
 * Updater.UpdateTops, the Vorgang queue runs whenever it has tasks. The media and document queues
 * run only when HasRecentTasks reports entries for them.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class UpdateTopsTask : ATask
    {
        public int Id { get; set; }

        public UpdateTopsTask(int id, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
            Id = id;
        }

        public override async Task Process()
        {

            Termin t;
            using (var db = RichDbContextProvider.CreateContext())
            {
                // SingleOrDefault throws when several rows match. There is no try/catch in this
                // method, so any exception reaches the caller.
                t= db.Termine.SingleOrDefault(t => t.Id == Id);
            }

            // The label joins the Beginn date, formatted as dd.MM.yyyy, with Gremium, and every
            // status message below reuses it.
            var tBeginn = t.Beginn.ToString("dd.MM.yyyy");
            var tGremium = t.Gremium;
                      
            var msg = $"Termin \"{tBeginn} - {tGremium}\" wird aktualisiert...";

            Tools.RichLogging.Write(msg, true);
            Broadcaster.Raise_CurrentStatusChanged(msg);

            var updater = new Updater(RimClient);
            await updater.UpdateTops(Id);

            if (TasksManager.HasTasks(TasksManager.TaskType.DownloadVorgang))
            {
                Tools.RichLogging.Write($"Vorgänge zu Termin \"{tBeginn} - {tGremium}\" werden aktualisiert...", true);
                Broadcaster.Raise_CurrentStatusChanged($"Termin \"{tBeginn} - {tGremium}\" wird aktualisiert - Vorgänge laden...");
                await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadVorgang);
            }           

            // Unlike the Vorgang check above, media and documents are gated by HasRecentTasks, and
            // each of them signals StartedMediasDownload before processing.
            if(TasksManager.HasRecentTasks(new TasksManager.TaskType[] { TasksManager.TaskType.DownloadMedia }))
            {                
                Broadcaster.Raise_CurrentStatusChanged($"Termin \"{tBeginn} - {tGremium}\" wird aktualisiert - Dokumente laden");
                Broadcaster.Raise_StartedMediasDownload();
                await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);
            }

            // Eigentliche Dokumente herunterladen
            if (TasksManager.HasRecentTasks(new TasksManager.TaskType[] { TasksManager.TaskType.CheckDocuments }))
            {
                Broadcaster.Raise_StartedMediasDownload();
                await TasksManager.ProcessTasks(TasksManager.TaskType.CheckDocuments);
            }

            // The finished event fires only when Broadcaster.DocumentsDownloadStatus is set, even
            // if a start event was raised above.
            if (Broadcaster.DocumentsDownloadStatus)
            {
                Broadcaster.Raise_FinishedMediasDownload();
            }
        }
    }
}
