/*
 * Produces a new RimHttpClient on each call, using the credentials service, the current tenant's
 * timeout and the app's user agent, with null as the last dependency.
 */
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using QUANOLIO_RICH.Services;
using System;

namespace QUANOLIO_RICH.Factories
{
    public class RimHttpClientFactory : IRimHttpClientFactory
    {
        private readonly ICredentialsServiceRich credentialsService;

        public RimHttpClientFactory(IServiceProvider services)
        {
            credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        }

        public IRimHttpClient CreateRimHttpClient() => new RimHttpClient.RimHttpClient(
            credentialsService,
            credentialsService.GetCurrentTenantTimetout(),
            App.UserAgent,
            null
        );
    }
}
