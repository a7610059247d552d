/*
 * Makes S24HttpClient instances through a static provider that can be swapped. The production
 * provider keeps one HttpClientHandler and builds a new client around it on each GetClient call.
 * SetProxy replaces the handler, so only clients created afterwards use the new proxy, and they do
 * not follow redirects.
 */
using System.Net.Http;
using RimHttpClient;
using RimHttpClient.Dependencies;
using LibData.classes.Adapters;
using LibData.classes.Providers;
using LibData.zendeNo;

namespace LibData.classes.Providers {
    public class S24HttpClientProvider {
        public static IS24ClientProvider Provider = new ProductionS24ClientProvider();
        public static IS24HttpClient GetClient() {
            return Provider.GetClient();
        }
    }

    public class ProductionS24ClientProvider : IS24ClientProvider {
        private HttpClientHandler _HttpClientHandler = new HttpClientHandler();
        public IS24HttpClient GetClient() {
            return new RimHttpClient.S24HttpClient(_HttpClientHandler, SC.UserAgent);
        }

        public void SetProxy(System.Net.IWebProxy proxy)
        {
            _HttpClientHandler = new HttpClientHandler {
                Proxy = proxy ?? System.Net.WebRequest.DefaultWebProxy,
                UseProxy = true,
                AllowAutoRedirect = false
            };
        }
    }
}
