/*
 * Declares one method that creates an IRimHttpClient for callers.
 */
using RimHttpClient;

namespace QUANOLIO_RICH.Factories
{
    public interface IRimHttpClientFactory
    {
        IRimHttpClient CreateRimHttpClient();
    }
}
