/*
 * Background task that walks every media row flagged as existing, newest export first, and queues
 * follow-up work for each one. It queues a download task when the document is not present locally,
 * and otherwise a full-text index task when no full-text index row exists for that media.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class CheckMediasTask : TaskBase
    {
        private readonly IDocumentsProvider documentsProvider;

        public CheckMediasTask(IServiceProvider services, Dictionary<string, object> parameters, int id)
            : base(services, parameters, id)
        {
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
        }

        public static RichTask CreateRichTask()
        {
            return new() { Type = TaskType.CheckMediasTask };
        }

        public override async System.Threading.Tasks.Task Run(CancellationToken cancellationToken)
        {
            using (var db = dbFactory.CreateDbContext())
            {
                // This is a left join: DefaultIfEmpty keeps media that have no matching
                // Volltextindizes row, and hasVolltext records whether a match was found.
                // AsNoTracking fits because the rows are only read, and AsAsyncEnumerable streams
                // them instead of loading them all at once.
                var medias = (from m in db.Medias
                              join v in db.Volltextindizes
                                on m.MediaId equals v.MediaId into temp
                              from r in temp.DefaultIfEmpty()
                              select new { media = m, hasVolltext = r != null })
                             .AsNoTracking()
                             .Where(vm => vm.media.Existiert)
                             .OrderByDescending(vm => vm.media.Exportiert)
                             .AsAsyncEnumerable();
                await foreach (var result in medias)
                {
                    if (documentsProvider.DocumentExists(result.media) == false)
                    {
                        richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(result.media.Typ, result.media.Doktyp, result.media.Id));
                    }
                    else if (result.hasVolltext == false)
                    {
                        richTaskProvider.AddTask(CreateTextindexTask.CreateRichTask(result.media.Typ, result.media.Doktyp, result.media.Id));
                    }
                }
            }
            // Reached only if the loop finishes; an exception from the query or from a provider
            // skips it.
            MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.CheckMediasTask;
        }
    }
}
