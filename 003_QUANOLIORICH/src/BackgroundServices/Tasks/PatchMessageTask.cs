/*
 * Pushes the current text of one locally stored chat message to the server and copies the server's
 * returned message back into the local row. The task only acts when the "Chat" user setting is on;
 * otherwise it is marked done at once. Cancellation and HTTP errors propagate to the caller
 * without touching the task record, while any other error is logged and counted as an attempt.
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
    public class PatchMessageTask : TaskBase
    {

        private readonly IUserSettingsProvider userSettings;

        private readonly int messageId;

        public PatchMessageTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            this.userSettings = services.GetRequiredService<IUserSettingsProvider>();

            // The value under "id" must be a boxed Int64; any other boxed type fails this cast
            // with InvalidCastException.
            this.messageId = (int)(Int64)parameters["id"];
        }

        public static RichTask CreateRichTask(int messageId)
        {
            return new RichTask
            {
                Type = TaskType.PatchMessageTask,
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
                // SingleAsync throws when no row, or more than one, has this id; that lands in the
                // general catch below.
                var dbMessage = await db.Messages.SingleAsync(m => m.Id == this.messageId, cancellationToken);
                // The stored row takes the server's copy; it is already tracked under the same id.
                dbMessage.Update(await this.rimHttpClient.PatchMessage(dbMessage.Id, dbMessage.Text));

                // Not cancellable: the server already holds the patch, so the local copy is saved
                // regardless.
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
                this.logger.Error(ex, "Fehler beim Patchen der Message");
                this.MarkTaskAsFailed();
            }

            this.MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.PatchMessageTask;
        }
    }
}
