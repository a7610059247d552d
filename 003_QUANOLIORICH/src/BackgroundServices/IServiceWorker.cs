/*
 * Declares a disposable start and stop contract for background workers, plus empty marker
 * interfaces for the data and docs workers.
 */
using System;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices
{
    public interface IServiceWorker : IDisposable
    {
        void Start();
        Task Stop();
    }
}

namespace QUANOLIO_RICH.BackgroundServices
{
    public interface IDataServiceWorker : IServiceWorker { }
    public interface IDocsServiceWorker : IServiceWorker { }
}
