/*
 * Keeps one shared RimHttpClient and the settings it is built from. SetupClient stores the URL,
 * the timeout and a handler with the given proxy, and drops the cached client. The next GetClient
 * then builds a fresh client from those values, using the adapter and connector passed in that
 * call. Later calls return the same instance whatever they pass. CreateProxy builds a proxy that
 * can be handed to SetupClient.
 */
using System.Net.Http;
using LibData.classes.Adapters;
using LibData.classes.Providers;
using RimHttpClient;
using RimHttpClient.Dependencies;

namespace LibData.classes.Providers {
    public class RimHttpClientProvider {
        public static IRimHttpClientProvider Provider = new ProdcutionRimHttpClientProvider();
        public static IRimHttpClient GetClient() {
            return Provider.GetClient(new SCAdapter(), null);
        }
    }

    public class ProdcutionRimHttpClientProvider : IRimHttpClientProvider {
        private IRimHttpClient Client;
        private string Url;
        private int TimeoutSeconds;
        public HttpClientHandler HttpClientHandler { get { return _HttpClientHandler; } }
        private HttpClientHandler _HttpClientHandler;
        private readonly object Lock = new object();

        public IRimHttpClient GetClient(ISCAdapter scAdapter, IAzureConnector azureConnector) {
            lock (Lock)
            {
                if (Client == null)
                {
                    // If SetupClient has not run yet, Url, TimeoutSeconds and the handler are
                    // passed on as null, 0 and null.
                    Client = new RimHttpClient.RimHttpClient(Url, TimeoutSeconds, _HttpClientHandler, scAdapter, azureConnector);
                }

                return Client;
            }
        }

        public void SetupClient(string url, int timeoutSeconds, System.Net.IWebProxy proxy)
        {
            lock (Lock)
            {
                Url = url;
                TimeoutSeconds = timeoutSeconds;
                _HttpClientHandler = new HttpClientHandler {
                    Proxy = proxy ?? System.Net.WebRequest.DefaultWebProxy,
                    UseProxy = true,
                    AllowAutoRedirect = false
                };
                // Forces the next GetClient to rebuild with the new settings. Clients already
                // handed out keep the old handler.
                Client = null;
            }

        }

        public System.Net.IWebProxy CreateProxy(string domain, string host, string user = null, string password = null, string port = null)
        {
            System.Net.IWebProxy proxy;

            // A proxy is built only when both host and port are given. int.Parse throws on a port
            // that is not a whole number, such as "80a".
            if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(port)) // Einstellungen liegen vor -> Proxy wird angelegt
            {
                proxy = new System.Net.WebProxy(host, int.Parse(port));
                if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password))
                {
                    proxy.Credentials = new System.Net.NetworkCredential(user, password, domain);
                } else
                {
                    proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                }
            }
            else
            {
                // Without host and port, the system default proxy is used and given the current
                // user's default credentials.
                proxy = System.Net.WebRequest.DefaultWebProxy;
                proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }

            return proxy;
        }

        public void ClearClient() {
            Client = null;
        }
    }
}
