/*
 * Defines the shared base for queued background tasks and the factory that turns a stored RichTask
 * record back into a runnable task. Each subclass gets the HTTP client, a database context
 * factory, the logger and the task provider from the service provider. It reports its outcome
 * through MarkTaskAsDone or MarkTaskAsFailed, both keyed by the record id. ToRichTask and
 * CreateFromRichTask convert between a task object and its record, with GetTaskType supplying the
 * type for the record and for the log lines.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using Serilog;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Members take implicit values 0 to 16 in declaration order, so inserting or reordering
    /// members shifts the number of each later one. Some names differ from the class they create:
    /// GetToTask builds GetTopsTask and DownloadMediaTask builds DownloadDocumentTask.
    /// </summary>
    public enum TaskType
    {
        GetToTask,
        DownloadMediaTask,
        CreateTextindexTask,
        DownloadVorgangTask,
        CheckMediasTask,
        CommitAnnotationTask,
        DeleteAnnotationTask,
        SynchronizeAnnotationsTask,
        DownloadAktenTask,
        DownloadGruppenTask,
        DownloadToListTask,
        DownloadNewsTask,
        DownloadSystemgroupsTask,
        PostChannelTask,
        PostMessageTask,
        PatchMessageTask,
        DeleteMessageTask
    }

    public abstract class TaskBase
    {
        /// <summary>
        /// SynchronizeAnnotationsTask uses this as the default for an unset sync time and compares
        /// against it to detect a first run.
        /// </summary>
        public static readonly DateTime DEFAULT_START_DATE = DateTime.UnixEpoch;

        protected readonly IRimHttpClient rimHttpClient;
        protected readonly IDbContextFactory<RichDbContextBase> dbFactory;
        protected readonly ILogger logger;
        protected readonly ZendeNoTaskProvider richTaskProvider;

        protected readonly Dictionary<string, object> parameters;
        /// <summary>
        /// Id of the stored task record; MarkTaskAsDone and MarkTaskAsFailed report against it.
        /// </summary>
        protected readonly int id;

        protected abstract TaskType GetTaskType();

        public abstract Task Run(CancellationToken cancellationToken);

        protected TaskBase(IServiceProvider services, Dictionary<string, object> parameters, int id)
        {
            this.rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            this.dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            this.logger = services.GetRequiredService<ILogger>();
            this.richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();

            this.parameters = parameters;
            this.id = id;
        }

        protected void MarkTaskAsDone()
        {
            this.richTaskProvider.MarkTaskAsDone(this.id);
            logger.Information($"Task {this.id} - {this.GetTaskType()} fertig");
        }

        /// <summary>
        /// Records a further attempt on the task record instead of completing it.
        /// </summary>
        protected void MarkTaskAsFailed()
        {
            logger.Error($"Task {this.id} - {this.GetTaskType()} fehlgeschalgen");
            this.richTaskProvider.AddAttemptToTask(this.id);
        }

        /// <summary>
        /// Hands back the same parameters dictionary instance, not a copy, so changes to it show on
        /// both sides.
        /// </summary>
        public RichTask ToRichTask()
        {
            return new RichTask
            {
                Id = this.id,
                Type = this.GetTaskType(),
                Parameters = this.parameters
            };
        }

        /// <summary>
        /// Each TaskType member has a case here, so the default only fires for values outside the
        /// enum, such as an unmapped number cast to TaskType.
        /// </summary>
        public static TaskBase CreateFromRichTask(IServiceProvider services, RichTask richTask)
        {
            switch (richTask.Type)
            {
                case TaskType.GetToTask: return new GetTopsTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DownloadMediaTask: return new DownloadDocumentTask(services, richTask.Parameters, richTask.Id);
                case TaskType.CreateTextindexTask: return new CreateTextindexTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DownloadVorgangTask: return new DownloadVorgangTask(services, richTask.Parameters, richTask.Id);
                case TaskType.CheckMediasTask: return new CheckMediasTask(services, richTask.Parameters, richTask.Id);
                case TaskType.CommitAnnotationTask: return new CommitAnnotationTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DeleteAnnotationTask: return new DeleteAnnotationTask(services, richTask.Parameters, richTask.Id);
                case TaskType.SynchronizeAnnotationsTask: return new SynchronizeAnnotationsTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DownloadAktenTask: return new DownloadAktenTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DownloadGruppenTask: return new DownloadGruppenTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DownloadToListTask: return new DownloadToListTask(services, richTask.Parameters, richTask.Id);
                // The implementation is chosen when the task object is created: a stored
                // rimversion at or above NEWS_MULTICATEGORY_RIMVERSION_2025 yields the
                // multi-category task, anything else the incremental one.
                case TaskType.DownloadNewsTask:
                    {
                        var userProvider = services.GetRequiredService<IUserSettingsProvider>();
                        var currentVersion = new S24Version(userProvider.ReadString("rimversion", ""));

                        if (currentVersion >= MinimalRimVersions.NEWS_MULTICATEGORY_RIMVERSION_2025)
                        {
                            return new DownloadNewsTaskMultiCategory(services, richTask.Parameters, richTask.Id);
                        }
                        else
                        {
                            return new DownloadNewsTaskIncremental(services, richTask.Parameters, richTask.Id);
                        }
                    }
                case TaskType.DownloadSystemgroupsTask: return new DownloadSystemgroupsTask(services, richTask.Parameters, richTask.Id);
                case TaskType.PostChannelTask: return new PostChannelTask(services, richTask.Parameters, richTask.Id);
                case TaskType.PostMessageTask: return new PostMessageTask(services, richTask.Parameters, richTask.Id);
                case TaskType.PatchMessageTask: return new PatchMessageTask(services, richTask.Parameters, richTask.Id);
                case TaskType.DeleteMessageTask: return new DeleteMessageTask(services, richTask.Parameters, richTask.Id);
                default: throw new ArgumentException("Ungültiger TaskType");
            }
        }
    }
}
