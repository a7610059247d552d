using Microsoft.Identity.Client;
using QUANOLIO_RICH.Models;
using RimHttpClient.Models;
using System.Net;

namespace QUANOLIO_RICH.Services
{
    /// <summary>
    /// Holds the signed-in tenant's connection data for the session. Logs nothing, since the
    /// logger asks it for the tenant id on every event.
    /// </summary>
    public class CredentialsServiceRich : ICredentialsServiceRich
    {
        private int? tenantId;
        private int timeout;

        public string RimUrl { get; set; }
        public string WsToken { get; set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public IWebProxy Proxy { get; set; }
        public AuthenticationResult OAuthAccessToken { get; set; }
        public OAuthConfig OAuthConfig { get; set; }
        public byte[] EncryptionKey { get; set; }

        public void SetCredentials(TenantModel tenant, string password, int timetout, IWebProxy proxy)
        {
            tenantId = tenant.Id;
            RimUrl = tenant.Url;
            Login = tenant.Login;
            Password = password;
            timeout = timetout;
            Proxy = proxy;
        }

        public void ClearCredentials()
        {
            tenantId = null;
            timeout = 0;
            RimUrl = WsToken = Login = Password = null;
            Proxy = null;
            OAuthAccessToken = null;
            OAuthConfig = null;
            EncryptionKey = null;
        }

        /// <summary>
        /// Three digits, as the log file names use it ("tenant_007").
        /// </summary>
        public string GetCurrentTenantId() => tenantId?.ToString("d3");

        public int GetCurrentTenantTimetout() => timeout;

        /// <summary>
        /// Host and port give an explicit proxy, with the given login when user and password are
        /// both set, else the logged-on user's; without them the system proxy is used.
        /// </summary>
        public IWebProxy CreateProxy(string host, string port, string username, string password, string domain)
        {
            IWebProxy proxy;
            if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(port))
            {
                proxy = new WebProxy(host, int.Parse(port));
                proxy.Credentials = !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password)
                    ? new NetworkCredential(username, password, domain)
                    : CredentialCache.DefaultCredentials;
            }
            else
            {
                proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            return proxy;
        }
    }
}
