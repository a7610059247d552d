/*
 * Declares one asynchronous step, MigrateFromStore, which returns a Task with no result.
 */
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Services
{
    public interface IStoreMigrationService
    {
        Task MigrateFromStore();
    }
}
