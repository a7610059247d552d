/*
 * Sends one locally created chat message to the server and replaces the local row with the
 * server's version. A reply carries its parent id in the request, a top-level message does not. If
 * the server returns a different id, the local row is deleted and inserted again under that id.
 * The task does nothing beyond marking itself done while the "Chat" setting is off.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class PostMessageTask : TaskBase
    {

        private readonly IUserSettingsProvider userSettings;

        private readonly int messageId;

        public PostMessageTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            this.userSettings = services.GetRequiredService<IUserSettingsProvider>();

            this.messageId = (int)(Int64)parameters["id"];
        }

        public static RichTask CreateRichTask(int messageId)
        {
            return new RichTask
            {
                Type = TaskType.PostMessageTask,
                Parameters = new Dictionary<string, object>() { { "id", messageId } }
            };
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            if (!this.userSettings.ReadBool("Chat", false))
            {
                this.MarkTaskAsDone();
                return;
            }

            try
            {
                using var db = this.dbFactory.CreateDbContext();
                var dbMessage = await db.Messages.SingleAsync(m => m.Id == this.messageId, cancellationToken);

                // Placeholder only; both branches below replace it with an anonymous object.
                var requestObject = new object();

                // A null IdParent means a top-level message, so the request object has no parent
                // property at all rather than one holding null.
                if (!dbMessage.IdParent.HasValue)
                {
                    requestObject = new
                    {
                        IdChannel = dbMessage.IdChannel,
                        Text = dbMessage.Text
                    };
                }
                else
                {
                    requestObject = new
                    {
                        IdChannel = dbMessage.IdChannel,
                        Text = dbMessage.Text,
                        IdParent = dbMessage.IdParent
                    };
                }

                var wsMessage = await this.rimHttpClient.PostMessage(requestObject);

                dbMessage.Update(wsMessage);
                // The key of a tracked entity cannot be changed in EF Core, hence remove and save,
                // set the new id, then add and save as a fresh row.
                if (dbMessage.Id != wsMessage.Id)
                {
                    db.Messages.Remove(dbMessage);
                    await db.SaveChangesAsync(CancellationToken.None);

                    dbMessage.Id = wsMessage.Id;

                    db.Messages.Add(dbMessage);
                    await db.SaveChangesAsync(CancellationToken.None);
                }

                // Persists the copied fields when the id did not change; after re-keying nothing
                // is left pending.
                await db.SaveChangesAsync(CancellationToken.None);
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
                this.logger.Error(ex, "Fehler beim Posten der Message");
                this.MarkTaskAsFailed();
            }

            this.MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.PostMessageTask;
        }
    }
}
