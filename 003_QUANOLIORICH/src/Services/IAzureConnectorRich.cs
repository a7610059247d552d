/*
 * Extends IAzureConnector with the MSAL AuthenticationResult and IPublicClientApplication from
 * Microsoft.Identity.Client.
 */
using Microsoft.Identity.Client;
using RimHttpClient.Dependencies;

namespace QUANOLIO_RICH.Services
{
    public interface IAzureConnectorRich : IAzureConnector
    {
        AuthenticationResult AccessToken { get; }
        IPublicClientApplication PublicClientApp { get; }
    }
}
