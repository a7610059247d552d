/*
 * Base class for queued background jobs. A subclass implements Process. The constructors keep the
 * dependency container, and when a RichTask is given they copy its Id and Attempts into TaskId and
 * Attemps. The protected properties expose the container's HTTP client, database context provider
 * and logging adapter.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using RimHttpClient;
using System.Threading.Tasks;

namespace LibData.Service
{
    public abstract class ATask
    {
        public int Count;
        public int Total;

        public int Attemps;
        public int TaskId;
        protected IDependencyContainer Dependencies;

        public abstract Task Process();

        public ATask(IDependencyContainer dependencies, RichTask task)
        {
            this.Dependencies = dependencies;
            this.TaskId = task.Id;
            this.Attemps = task.Attempts;
        }

        /// <summary>
        /// Without a RichTask, TaskId and Attemps keep their default of 0.
        /// </summary>
        public ATask(IDependencyContainer dependencies)
        {
            this.Dependencies = dependencies;
        }


        protected IRimHttpClient RimClient { get { return Dependencies.RimHttpClient; } }
        protected ZendeNoDbContextProvider RichDbContextProvider { get { return Dependencies.RichDbContextProvider; } }
        protected classes.Adapters.ILoggingAdapter LoggingAdapter { get { return Dependencies.LoggingAdapter; } }
    }
}
