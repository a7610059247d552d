using LibData.classes;
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.zendeNo;
using System.Threading.Tasks;

namespace LibData.Service
{
    /// <summary>
    /// Handelt das Herunterladen und Verarbeiten Presssemitteilungen.
    /// </summary>
    public class DownloadNewsTask : ATask
    {

        public DownloadNewsTask(classes.Providers.IDependencyContainer dependencies, classes.dao.RichTask task) : base(dependencies, task)
        {
        }

        /// <summary>
        /// Führt einen inkrementellen Abgleich der Pressemitteilungen durch.
        /// </summary>
        public override async Task Process()
        {
            // Servers below the required version get no incremental news sync; the job then does
            // nothing.
            if (SC.CheckMinRIMVersion(SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023))
            {
                if (Dependencies.UserSettings.ReadBool("IncrementalNewsAvailable", false))
                {
                    // The updater uses a shared client from the provider rather than the task's
                    // dependencies.
                    Updater updater = new Updater(RimHttpClientProvider.GetClient());
                    await updater.UpdateNewsIncremental();

                    //Falls für die Aktualisierung neue Attachments geladen werden müssen
                    TasksManager.AddTask(TasksManager.TaskType.CheckAttachments);
                    // The attachment check runs right after the update so attachments it queues
                    // can be downloaded in the next step.
                    await TasksManager.ProcessTasks(TasksManager.TaskType.CheckAttachments);


                    //Falls für die Aktualisierung neue Attachments geladen werden müssen
                    if (TasksManager.HasRecentTasks(TasksManager.TaskType.DownloadMedia))
                    {
                        // Downloads run only when media tasks were queued recently, avoiding an
                        // empty pass.
                        await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);
                    }


                    //Für Burger-Menü-Benachrichtigungen
                    Broadcaster.Raise_BurgerMenuItemCountChanged(BurgeMenuItemCountChangedItem.News);
                    // Both counters are raised because news updates can change the news count and
                    // the downloaded-files count.
                    Broadcaster.Raise_BurgerMenuItemCountChanged(BurgeMenuItemCountChangedItem.Downloads);
                }
            }


        }

    }
}
