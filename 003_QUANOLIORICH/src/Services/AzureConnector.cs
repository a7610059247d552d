using Microsoft.Identity.Client;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Services
{
    /// <summary>
    /// Signs in through MSAL as a public client: silently with a cached account where the mode
    /// allows it, otherwise interactively in the system browser.
    /// </summary>
    public class AzureConnector : IAzureConnectorRich
    {
        public AuthenticationResult AccessToken { get; private set; }
        public IPublicClientApplication PublicClientApp { get; private set; }

        public async Task<AuthenticationResult?> GetAccessToken(Guid clientId, Guid tenantId, List<string> scopes, AuthenticationMode authenticationMode)
        {
            // Rebuilt only when missing or when the client id differs, so the token cache and its
            // accounts carry over between calls. The tenant id is not compared.
            if (PublicClientApp == null || PublicClientApp.AppConfig.ClientId != clientId.ToString())
            {
                PublicClientApp = PublicClientApplicationBuilder.Create(clientId.ToString())
                    .WithAuthority(AzureCloudInstance.AzurePublic, tenantId)
                    .WithRedirectUri("http://localhost")
                    .Build();
            }

            var accounts = (await PublicClientApp.GetAccountsAsync()).ToList();
            // FIRST_KNOWN_ACCOUNT tries only the first cached account and ALL_KNOWN_ACCOUNTS tries
            // each in turn. Any other mode skips silent sign-in.
            var candidates = authenticationMode switch
            {
                AuthenticationMode.FIRST_KNOWN_ACCOUNT => accounts.Take(1),
                AuthenticationMode.ALL_KNOWN_ACCOUNTS => accounts,
                _ => Enumerable.Empty<IAccount>()
            };
            foreach (var account in candidates)
            {
                try
                {
                    // The first silent success is kept in AccessToken and returned.
                    // MsalUiRequiredException moves on to the next account, while other exceptions
                    // propagate.
                    return AccessToken = await PublicClientApp.AcquireTokenSilent(scopes, account).ExecuteAsync();
                }
                catch (MsalUiRequiredException)
                {
                }
            }

            var interactive = PublicClientApp.AcquireTokenInteractive(scopes);
            // Only ANY_ACCOUNT forces the account picker. Other modes use MSAL's default prompt.
            if (authenticationMode == AuthenticationMode.ANY_ACCOUNT)
                interactive = interactive.WithPrompt(Prompt.SelectAccount);
            return AccessToken = await interactive.ExecuteAsync();
        }
    }
}
