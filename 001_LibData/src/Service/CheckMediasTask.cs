/*
 * Queues a DownloadMedia task for each media row marked Existiert whose local file is missing.
 * Rows are checked in descending order of Exportiert.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LibData.Tools;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class CheckMediasTask : ATask
    {
        public CheckMediasTask(IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {

        }

        public override async Task Process()
        {
            Media[] medias;
            using (var db = RichDbContextProvider.CreateContext())
            {
                // The rows are copied into an array so the context is disposed before the slower
                // file checks run on a worker thread.
                medias = db.Medias.Where(m => m.Existiert).OrderByDescending(m => m.Exportiert).ToArray();
            }
            await Task.Run(() =>
            {
                foreach (var media in medias)
                {
                    if (!File.Exists(Utils.GetMediaPath(media.Typ, media.Id, true)))
                    {
                        // Parameters are "key=value" strings. DownloadVorgangTask looks queued
                        // tasks up by the same id and typ keys.
                        TasksManager.AddTask(TasksManager.TaskType.DownloadMedia, media.Name, new[] { "id=" + media.Id, "typ=" + media.Typ });
                    }
                }
            });
        }
    }
}
