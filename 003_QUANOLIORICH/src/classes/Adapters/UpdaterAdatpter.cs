/*
 * Wraps the static Updater. CleanDatabase is forwarded as is, while InitiateUpdater builds a new
 * Updater around the given HTTP client, stores it in the shared Application.UpdaterInstance and
 * then awaits its Run.
 */
using LibData.zendeNo;
using RimHttpClient;
using System;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.classes.Adapters
{
    public class UpdaterAdatpter : IUpdaterAdapter
    {
        public void CleanDatabase()
        {
            Updater.CleanDatabase();
        }

        public async Task InitiateUpdater(IRimHttpClient rimClient)
        {
            Application.UpdaterInstance = new Updater(rimClient);
            await Application.UpdaterInstance.Run();
        }
    }
}
