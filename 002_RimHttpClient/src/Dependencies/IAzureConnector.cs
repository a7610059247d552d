/*
 * Contract for fetching a Microsoft Identity access token for a client, tenant and scopes; the
 * result can be null.
 */
using Microsoft.Identity.Client;
using RimHttpClient.Models;

namespace RimHttpClient.Dependencies
{
    public interface IAzureConnector
    {
        Task<AuthenticationResult?> GetAccessToken(Guid clientId, Guid tenantId, List<string> scopes, AuthenticationMode authenticationMode);
    }
}
