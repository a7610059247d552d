/*
 * Adds a settable Interval to the worker contract, with empty marker interfaces for the Favoriten
 * and chat updaters.
 */
namespace QUANOLIO_RICH.BackgroundServices
{
    public interface IWebServiceUpdater : IServiceWorker
    {
        int Interval { get; set; }
    }
}

namespace QUANOLIO_RICH.BackgroundServices
{
    public interface IFavoritenWebserviceUpdater : IWebServiceUpdater { }
    public interface IChatWebserviceUpdater : IWebServiceUpdater { }
}
