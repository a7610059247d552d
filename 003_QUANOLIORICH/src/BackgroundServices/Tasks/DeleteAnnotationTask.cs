/*
 * Sends the removal of one annotation, identified by its idrich string, to the server through
 * rimHttpClient, with no local database work.
 */
using QUANOLIO_RICH.Models.dao;
using task = System.Threading.Tasks.Task;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class DeleteAnnotationTask : TaskBase
    {
        private readonly string idRich;

        public DeleteAnnotationTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            idRich = (string)parameters["idrich"];
        }

        /// <summary>
        /// The key "idrich" must match the one the constructor reads.
        /// </summary>
        public static RichTask CreateRichTask(string idRich)
        {
            return new RichTask()
            {
                Type = TaskType.DeleteAnnotationTask,
                Parameters = new Dictionary<string, object>()
                {
                    {"idrich", idRich }
                }
            };
        }

        public override async task Run(CancellationToken cancellationToken)
        {
            try
            {
                // A one-element collection expression is passed, so each task removes exactly one
                // annotation.
                await rimHttpClient.DeleteAnnotations([idRich]);
            }
            catch (OperationCanceledException)
            {
                // Cancellation and HTTP errors propagate to the caller without marking the task.
                // Any other exception is logged and the task is marked failed, after which
                // MarkTaskAsDone still runs.
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Löschung v. Notiz nicht übertragen: " + idRich);
                MarkTaskAsFailed();
            }
            MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DeleteAnnotationTask;
        }
    }
}
