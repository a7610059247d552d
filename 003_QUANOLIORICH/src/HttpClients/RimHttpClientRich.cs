/*
 * RimHttpClient subclass wired from the service provider. The credentials service, its
 * current-tenant timeout, the app user agent and the Azure connector are resolved once, when the
 * instance is constructed.
 */
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Dependencies;
using QUANOLIO_RICH.Services;
using System;

namespace QUANOLIO_RICH.HttpClients
{
    public class RimHttpClientRich(IServiceProvider services)
        : RimHttpClient.RimHttpClient(
            services.GetRequiredService<ICredentialsServiceRich>(),
            services.GetRequiredService<ICredentialsServiceRich>().GetCurrentTenantTimetout(),
            App.UserAgent,
            services.GetRequiredService<IAzureConnectorRich>()
        )
    { }
}
