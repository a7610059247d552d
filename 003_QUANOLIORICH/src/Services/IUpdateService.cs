/*
 * Declares one asynchronous step, UpdateApp, which returns a Task.
 */
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Services
{
    public interface IUpdateService
    {
        Task UpdateApp();
    }
}
