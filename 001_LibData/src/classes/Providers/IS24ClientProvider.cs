/*
 * Contract that returns an IS24HttpClient and accepts a web proxy.
 */
using System.Net;
using System.Net.Http;

using RimHttpClient;
using RimHttpClient.Dependencies;

namespace LibData.classes.Providers
{
    public interface IS24ClientProvider
    {
        IS24HttpClient GetClient();

        void SetProxy(IWebProxy proxy);
    }
}
