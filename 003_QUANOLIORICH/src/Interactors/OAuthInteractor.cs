/*
 * Signs a user in through Azure OAuth. PerformOAuthLogin asks the Azure connector for an access
 * token using the client id, tenant id and scopes from the given config and the chosen
 * authentication mode. It then stores both the token and the config on the shared credentials
 * service. Any failure is logged and rethrown as an OAuthLoginException with a localized title and
 * the original exception's message.
 */
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient.Models;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using Serilog;
using System;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors
{
    public class OAuthInteractor : IOAuthInteractor
    {
        private readonly IAzureConnectorRich azureConnector;
        private readonly ICredentialsServiceRich credentialsService;
        private readonly ILogger logger;
        private readonly IStringsProvider strings;

        public OAuthInteractor(IServiceProvider services)
        {
            azureConnector = services.GetRequiredService<IAzureConnectorRich>();
            credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
            logger = services.GetRequiredService<ILogger>();
            strings = services.GetRequiredService<IStringsProvider>();
        }

        public async Task<Tuple<string, string>> PerformOAuthLogin(OAuthConfig oAuthConfig, RimHttpClient.Models.AuthenticationMode authenticationMode)
        {
            try
            {
                var authResult = await azureConnector.GetAccessToken(oAuthConfig.ClientId, oAuthConfig.TenantId, oAuthConfig.Scopes, authenticationMode);

                credentialsService.OAuthAccessToken = authResult;
                credentialsService.OAuthConfig = oAuthConfig;

                // The username is read from the connector's AccessToken property, while the
                // identifier comes from the result just returned; the tuple holds the username
                // first and the home account id second.
                return Tuple.Create(azureConnector.AccessToken.Account.Username, authResult.Account.HomeAccountId.Identifier);
            }
            catch (Exception e)
            {
                logger.Error(e, "(Azure) Fehler beim Auslesen des AccessToken");
                throw new OAuthLoginException(strings.GetString("LoginOAuthMicrosoftAuthentication"), e.Message);
            }
        }
    }
}
