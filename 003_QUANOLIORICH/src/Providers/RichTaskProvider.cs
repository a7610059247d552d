/*
 * Stores background tasks as RichTask rows and serves them to the task runner. AddTask queues a
 * task unless an open one with the same type and parameters exists. GetTasks hands out eligible
 * tasks as TaskBase objects, and AddAttemptToTask and MarkTaskAsDone record how each run went. A
 * task stays eligible while it is not done and either has fewer than three attempts or had its
 * last attempt more than a day ago. RemoveDoneTasks deletes finished rows in bulk.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace QUANOLIO_RICH.Providers
{
    public class RichTaskProvider : ZendeNoTaskProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IServiceProvider services;
        private readonly ILogger logger;

        public RichTaskProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            logger = services.GetRequiredService<ILogger>();
            this.services = services;
        }

        public void AddAttemptToTask(int id)
        {
            using var context = dbFactory.CreateDbContext();
            // Single throws for an unknown id. LastAttempt is stored in UTC so that it compares
            // correctly with the UtcNow cutoff in the eligibility filters.
            var task = context.RichTasks.Single(t => t.Id == id);
            task.Attempts++;
            task.LastAttempt = DateTime.UtcNow;
            context.SaveChanges();
        }

        public void AddTask(RichTask task)
        {
            using var context = dbFactory.CreateDbContext();
            // Only open tasks count as duplicates, so the same task may be queued again once the
            // earlier one is marked done.
            if (context.RichTasks.Any(r => !r.Done && r.Type == task.Type && r.Parameters.Equals(task.Parameters)))
            {
                logger.Information("Identischer RichTask existiert bereits");
                return;
            }
            context.RichTasks.Add(task);
            context.SaveChanges();
        }

        public List<TaskBase> GetTasks(TaskType type)
        {
            using var context = dbFactory.CreateDbContext();
            // The rows are only converted, not changed, hence AsNoTracking. Ordering by Id makes
            // older tasks run first. Example: a task with 3 attempts, last tried 2 hours ago, is
            // skipped until its last attempt is more than 24 hours old.
            return context.RichTasks.AsNoTracking().Where(r => r.Type == type && !r.Done && (r.Attempts < 3 || r.LastAttempt < DateTime.UtcNow.AddDays(-1))).OrderBy(r => r.Id).Select(r => TaskBase.CreateFromRichTask(services, r)).ToList();
        }

        public bool HasRichTasks()
        {
            using var context = dbFactory.CreateDbContext();
            return context.RichTasks.Any(r => !r.Done && (r.Attempts < 3 || r.LastAttempt < DateTime.UtcNow.AddDays(-1)));
        }

        public bool HasRichTasks(TaskType type)
        {
            using var context = dbFactory.CreateDbContext();
            return context.RichTasks.Any(r => r.Type == type && !r.Done && (r.Attempts < 3 || r.LastAttempt < DateTime.UtcNow.AddDays(-1)));
        }

        public bool HasRichTasksWithoutDocs()
        {
            using var context = dbFactory.CreateDbContext();
            // Same eligibility rule as HasRichTasks, but download, text-index and media-check
            // tasks are ignored.
            return context.RichTasks.Any(r => r.Type != TaskType.DownloadMediaTask && r.Type != TaskType.CreateTextindexTask && r.Type != TaskType.CheckMediasTask && !r.Done && (r.Attempts < 3 || r.LastAttempt < DateTime.UtcNow.AddDays(-1)));
        }

        public void MarkTaskAsDone(int id)
        {
            using var context = dbFactory.CreateDbContext();
            context.RichTasks.Single(r => r.Id == id).Done = true;
            context.SaveChanges();
        }

        public void RemoveDoneTasks()
        {
            using var context = dbFactory.CreateDbContext();
            // ExecuteDelete runs one DELETE in the database, without loading the rows and without
            // needing SaveChanges.
            context.RichTasks.Where(r => r.Done).ExecuteDelete();
        }

        public bool HasTaskWithParameters(TaskType type, Dictionary<string, object> parameters)
        {
            using var context = dbFactory.CreateDbContext();
            return context.RichTasks.Any(r => !r.Done && r.Type == type && r.Parameters.Equals(parameters));
        }
    }
}
