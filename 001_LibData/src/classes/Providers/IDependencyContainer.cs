/*
 * Single access point for shared services: the database context provider, HTTP client providers
 * and clients, the settings, tenant, user-settings and logging adapters, the file system
 * abstraction and the service worker. Members are get-only here, so callers cannot replace
 * services through this interface.
 */
using System.IO.Abstractions;
using System.Net.Http;

using LibData.classes.Adapters;

using RimHttpClient;
using RimHttpClient.Dependencies;

namespace LibData.classes.Providers
{
    public interface IDependencyContainer
    {
        ZendeNoDbContextProvider RichDbContextProvider { get; }

        IRimHttpClientProvider RimHttpClientProvider { get; }

        IS24ClientProvider S24ClientProvider { get; }

        IRimHttpClient RimHttpClient { get; }

        IS24HttpClient S24HttpClient { get; }

        ISCAdapter SCAdapter { get; }

        ITenantsAdapter TenantsAdapter { get; }

        IUserSettingsAdapter UserSettings { get; }

        ILoggingAdapter LoggingAdapter { get; }

        IFileSystem Filesystem { get; }

        IServiceWorkerAdapter ServiceWorkerAdapter { get; }
    }
}
