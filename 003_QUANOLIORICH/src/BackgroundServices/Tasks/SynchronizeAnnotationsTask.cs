/*
 * Pulls annotations changed on the server since the last sync, merges them into the local table,
 * then announces each changed origin. Without a stored sync time the whole table is rebuilt;
 * otherwise annotations the server reports with Anzeigen false are removed and the rest are
 * updated or added. Rows whose Geaendertvonid is not the stored userid and whose Idfraktion is not
 * the stored idfraktion are dropped. Unlike the chat tasks, this task does not check the "Chat"
 * setting.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class SynchronizeAnnotationsTask : TaskBase
    {

        private readonly IUserSettingsProvider userSettings;

        private readonly IMessenger messenger;

        public SynchronizeAnnotationsTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            this.userSettings = services.GetRequiredService<IUserSettingsProvider>();
            this.messenger = services.GetRequiredService<IMessenger>();
        }

        public static RichTask CreateRichTask()
        {
            return new RichTask
            {
                Type = TaskType.SynchronizeAnnotationsTask
            };
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            try
            {
                var lastUpdate = this.userSettings.ReadDateTime("LastUpdateNotizen", DEFAULT_START_DATE).AddDays(-1); //-1 Tag => Zeitzonenproblem
                // Taken before the request, so changes made on the server while it runs fall
                // inside the next window.
                var currentUpdate = DateTime.Now;
             
                var annotations = await this.rimHttpClient.GetAnnotations(lastUpdate);
                // Nothing changed: neither the table nor the stored sync time is touched.
                if (annotations.Count < 1)
                {
                    this.MarkTaskAsDone();
                    return;
                }

                var annotationIdTyps = new List<Tuple<int, int>>();

                using var db = this.dbFactory.CreateDbContext();

                // Only true when no sync time was stored (the default epoch minus one day lies
                // before the epoch) or the stored time is less than a day after the epoch.
                if (lastUpdate < DEFAULT_START_DATE)
                {
                    //Databse is new, no one exists yes
                    db.Annotations.RemoveRange(db.Annotations);
                }
                else
                {
                    var idRichDelete = annotations.Where(a => !a.Anzeigen).Select(a => a.Idrich).ToArray();
                    db.RemoveRange(db.Annotations.Where(a => idRichDelete.Contains(a.Idrich)));
                }

                foreach (var annot in annotations)
                {
                    var dbAnnot = await db.Annotations.SingleOrDefaultAsync(a => a.Idrich == annot.Idrich, cancellationToken);
                    if (dbAnnot != null)
                    {
                        dbAnnot.Update(annot);
                        // In the first-sync branch every stored row is marked for removal; setting
                        // Modified turns that mark into an update for rows the server still
                        // returns.
                        if (lastUpdate < DEFAULT_START_DATE) db.Entry(dbAnnot).State = EntityState.Modified;
                    }
                    else db.Annotations.Add(Annotation.CreateFromModel(annot));

                    // Collects origin id and type of every fetched annotation, hidden ones
                    // included, for the notifications sent after saving.
                    annotationIdTyps.Add(new Tuple<int, int>(annot.Idherkunft, annot.Typherkunft));
                }

                db.Annotations.RemoveRange(db.Annotations.Where(a => a.Geaendertvonid != this.userSettings.ReadInt("userid", 0) && a.Idfraktion != this.userSettings.ReadInt("idfraktion", -1)));

                await db.SaveChangesAsync(CancellationToken.None);

                // Written after the save; if the save fails, this run's changes are requested
                // again on the next run.
                this.userSettings.Write("LastUpdateNotizen", currentUpdate);

                // Sent only after the save, so receivers that read the database see the merged
                // rows.
                foreach (var annot in annotationIdTyps)
                {
                    this.messenger.Send(new AnnotationChangedMessage(annot.Item1, annot.Item2));
                }
            }
            catch (OperationCanceledException)
            {
                // Thrown when we're cancelled
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Fehler beim Abgleich der Notizen");
                this.MarkTaskAsFailed();
            }

            this.MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.SynchronizeAnnotationsTask;
        }
    }
}
