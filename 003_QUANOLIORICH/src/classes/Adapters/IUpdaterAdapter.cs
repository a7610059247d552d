/*
 * Exposes a database clean-up call and an asynchronous updater start that takes an IRimHttpClient.
 */
using System.Threading.Tasks;
using RimHttpClient;

namespace QUANOLIO_RICH.classes.Adapters;

public interface IUpdaterAdapter
{
    void CleanDatabase();
    Task InitiateUpdater(IRimHttpClient rimClient);
}
