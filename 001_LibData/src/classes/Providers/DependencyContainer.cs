/*
 * Supplies the production dependencies through one static IDependencyContainer that can be
 * swapped. The three provider properties forward to the static Provider fields of their own
 * classes, so reassigning those fields changes what this container returns. The adapter and file
 * system properties build a new instance on every read.
 */
using System.IO.Abstractions;
using LibData.classes.Adapters;
using RimHttpClient;

namespace LibData.classes.Providers {
    public class DependencyContainer {
        public static IDependencyContainer Providers = new ProductionDependencyContainer();
    }

    public class ProductionDependencyContainer : IDependencyContainer { 
        public ZendeNoDbContextProvider RichDbContextProvider => LibData.classes.Providers.RichDbContextProvider.Provider;

        public IRimHttpClientProvider RimHttpClientProvider => LibData.classes.Providers.RimHttpClientProvider.Provider;

        public IS24ClientProvider S24ClientProvider => S24HttpClientProvider.Provider;

        /// <summary>
        /// A new SCAdapter is built on each read, but the provider only uses it when it has no
        /// cached client yet.
        /// </summary>
        public IRimHttpClient RimHttpClient => RimHttpClientProvider.GetClient(SCAdapter, null);

        public IS24HttpClient S24HttpClient => S24HttpClientProvider.GetClient();

        public ISCAdapter SCAdapter => new SCAdapter();

        public ITenantsAdapter TenantsAdapter => new TenantsAdapter();

        public IUserSettingsAdapter UserSettings => new UserSettingsAdapter();

        public ILoggingAdapter LoggingAdapter => new LoggingAdapter();

        public IFileSystem Filesystem => new FileSystem();

        public IServiceWorkerAdapter ServiceWorkerAdapter => new ServiceWorkerAdapter();
    }
}
