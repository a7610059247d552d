/*
 * Shared connection state: server URL, webservice token, proxy, OAuth token and OAuth settings are
 * writable, while Login and Password are read-only here.
 */
using Microsoft.Identity.Client;
using RimHttpClient.Models;
using System.Net;

namespace RimHttpClient.Dependencies
{
    public interface ICredentialsService
    {
        string RimUrl { get; set; }
        string WsToken { get; set; }
        string Login { get; }
        string Password { get; }
        IWebProxy Proxy { get; set; }
        AuthenticationResult OAuthAccessToken { get; set; }
        OAuthConfig OAuthConfig { get; set; }
    }
}
