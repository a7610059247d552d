/*
 * Syncs chat system groups from the server while the Chat user setting is on. Run fetches groups
 * changed since the stored timestamp, drops duplicate ids, then deletes, updates or creates each
 * local group along with its member Koerperschaften, removing a deleted group's channels as well.
 * All changes go out in one SaveChangesAsync, and only after that is the server time stored as the
 * next starting point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Task of type DownloadSystemgroupsTask, created through CreateRichTask without parameters.
    /// </summary>
    public class DownloadSystemgroupsTask : TaskBase
    {
        readonly IUserSettingsProvider userSettings;
        public DownloadSystemgroupsTask(IServiceProvider services, Dictionary<string, object> parameters, int id) :
            base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }
        
        public static RichTask CreateRichTask()
        {
            RichTask task = new()
            {
                Type = TaskType.DownloadSystemgroupsTask
            };
            return task;
        }
        
        public override async Task Run(CancellationToken cancellationToken)
        {
            // Cancellation and HTTP errors are rethrown without marking the task. Other exceptions
            // are logged and marked failed, after which MarkTaskAsDone is still reached.
            try
            {
                // With chat off, the task ends as done without contacting the server or changing
                // the stored timestamp.
                if (!userSettings.ReadBool("Chat", false))
                {
                    MarkTaskAsDone();
                    return;
                }
                // One minute of overlap before the stored time; the upserts below tolerate seeing
                // a group again.
                DateTime lastUpdate = userSettings.ReadDateTime("LastUpdateSystemgroups", DEFAULT_START_DATE).AddMinutes(-1);
                RimHttpClient.Models.PaginationModel<RimHttpClient.Models.Chat.SystemgroupModel> data = await rimHttpClient.GetSystemgroups(lastUpdate, true);
                // Pages may contain a group more than once, so only the first occurrence of each
                // Id is kept, for example ids [4,7,4] become [4,7].
                List<RimHttpClient.Models.Chat.SystemgroupModel> groups = [.. (await data.GetCompleteData(rimHttpClient)).GroupBy(s => s.Id).Select(g => g.First())];
                // If nothing changed, the task finishes without opening a context and leaves
                // LastUpdateSystemgroups untouched, so the next run queries from the same point.
                if (groups.Count == 0)
                {
                    MarkTaskAsDone();
                    return;
                }
                using QUANOLIO_RICH.Database.RichDbContextBase db = dbFactory.CreateDbContext();
                foreach (RimHttpClient.Models.Chat.SystemgroupModel model in groups)
                {
                    // A deleted group loses its member links and every channel whose IdSystemgroup
                    // matches, then is removed. Ids unknown locally are skipped.
                    if (model.GeloeschtAm.HasValue)
                    {
                        Systemgroup? deletedSystemgroup = await db.Systemgroups
                            .Include(s => s.Koerperschaften)
                            .SingleOrDefaultAsync(s => s.Id == model.Id, cancellationToken);
                        if (deletedSystemgroup != null)
                        {
                            deletedSystemgroup.Koerperschaften.Clear();
                            db.Channels.RemoveRange(db.Channels.Where(c => c.IdSystemgroup == deletedSystemgroup.Id));
                            db.Systemgroups.Remove(deletedSystemgroup);
                        }
                        continue;
                    }

                    Systemgroup? systemgroup = await db.Systemgroups
                        .Include(s => s.Koerperschaften)
                            .SingleOrDefaultAsync(s => s.Id == model.Id, cancellationToken);
                    // An existing group has its membership replaced by model.Members. Ids without
                    // a local Koerperschaft are dropped, and new groups are linked the same way.
                    if (systemgroup != null)
                    {
                        systemgroup.Update(model);
                        systemgroup.Koerperschaften.Clear();
                        systemgroup.Koerperschaften.AddRange(db.Koerperschaften.Where(k => model.Members.Contains(k.Id)));
                        continue;
                    } 
                    systemgroup = Systemgroup.CreatFromModel(model);
                    db.Systemgroups.Add(systemgroup);
                    systemgroup.Koerperschaften.AddRange(db.Koerperschaften.Where(k => model.Members.Contains(k.Id)));
                    
                }
                // One save covers all groups. If it throws, nothing is written and the timestamp
                // stays, so the whole batch is fetched again next run.
                await db.SaveChangesAsync(CancellationToken.None);
                userSettings.Write("LastUpdateSystemgroups", data.ServerDateTime);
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
                logger.Error(e, "Fehler beim Abgleich der Systemgroups");
                MarkTaskAsFailed();
            }
            MarkTaskAsDone();
        }
        
        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadSystemgroupsTask;
        }
    }
}
