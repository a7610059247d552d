/*
 * The work runs inside Task.Run on the thread pool. It first checks the chat setting, then deletes
 * on the server, then removes the local row through a fresh context from dbFactory. Cancellation
 * and HTTP errors escape to the caller. Any other failure is logged and the task is marked failed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using task = System.Threading.Tasks.Task;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Deletes one chat message on the server and then in the local database when the chat
    /// setting is on.
    /// </summary>
    public class DeleteMessageTask : TaskBase
    {
        private readonly IUserSettingsProvider userSettings;
        /// <summary>
        /// The same id is sent to the server and used to look up the local Messages row.
        /// </summary>
        private readonly int messageId;

        public DeleteMessageTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            // The value is unboxed as long before narrowing, so a boxed int under "id" would throw
            // InvalidCastException.
            messageId = (int)((long)parameters["id"]);
        }

        public static RichTask CreateRichTask(int messageId)
        {
            return new RichTask()
            {
                Type = TaskType.DeleteMessageTask,
                Parameters = new Dictionary<string, object>()
                {
                    { "id", messageId }
                }
            };
        }
        public override async task Run(CancellationToken cancellationToken)
        {
            await task.Run(async () =>
            {
                // With chat off, the task ends as done without contacting the server, so the
                // queued deletion is dropped rather than kept for later.
                if (!userSettings.ReadBool("Chat"))
                {
                    MarkTaskAsDone();
                    return;
                }
                try
                {
                    // The server call comes first, so a failure there leaves the local message.
                    await rimHttpClient.DeleteMessage(messageId);
                    using (RichDbContextBase db = dbFactory.CreateDbContext())
                    {
                        Message? dbmsg = await db.Messages.SingleOrDefaultAsync(m => m.Id == messageId);
                        // A message already missing locally is not an error, because the server
                        // deletion has already succeeded at this point.
                        if (dbmsg != null)
                        {
                            db.Messages.Remove(dbmsg);
                            await db.SaveChangesAsync();
                        }
                    }

                }
                catch (OperationCanceledException)
                {
                    // The exception is rethrown so the general handler below cannot turn a
                    // cancellation into a logged failure.
                    throw;
                }
                catch (HttpRequestException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.Error(e, "Fehler beim Löschen der Message");
                    MarkTaskAsFailed();
                }
                // This also runs after MarkTaskAsFailed in the handler above.
                MarkTaskAsDone();
            }, cancellationToken);
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DeleteMessageTask;
        }
    }
}
