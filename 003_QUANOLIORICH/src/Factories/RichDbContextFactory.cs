/*
 * Creates a new RichDbContext for the current tenant, passing the tenant's data path and the
 * encryption key from the credentials service. The services are resolved on every CreateDbContext
 * call, so a tenant change is picked up by the next context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using System;

namespace QUANOLIO_RICH.Factories
{
    public class RichDbContextFactory : IDbContextFactory<RichDbContextBase>
    {
        private readonly IServiceProvider services;

        public RichDbContextFactory(IServiceProvider services)
        {
            this.services = services;
        }

        public RichDbContextBase CreateDbContext() => new RichDbContext(
            services.GetRequiredService<IDataPathService>().TenantDataPath(services.GetRequiredService<ITenantProvider>().CurrentTenantId),
            services.GetRequiredService<ICredentialsServiceRich>().EncryptionKey
        );
    }
}
