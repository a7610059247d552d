/*
 * Contract for building proxies, configuring an HTTP client with URL, timeout and proxy, getting a
 * client from a settings adapter and connector, and clearing it.
 */
using System.Net;
using System.Net.Http;

using LibData.classes.Adapters;

using RimHttpClient;
using RimHttpClient.Dependencies;

namespace LibData.classes.Providers
{
    public interface IRimHttpClientProvider
    {
        HttpClientHandler HttpClientHandler { get; }

        IRimHttpClient GetClient(ISCAdapter scAdapter, IAzureConnector azureConnector);

        void SetupClient(string url, int timeoutSeconds, IWebProxy proxy);

        IWebProxy CreateProxy(string domain, string host, string? user = null, string? password = null, string? port = null);

        void ClearClient();
    }
}
