/*
 * Implements ITenantsProvider over the static TenantsList. Each get reads it again, so nothing is
 * cached here.
 */
using LibData.classes.tools;
using LibData.classes.tools.models;
using System.Collections.Generic;

namespace LibData.classes.Providers
{
    public class TenantsProvider : ITenantsProvider
    {
        public TenantModel SelectedTenant => TenantsList.SelectedTenant;

        public List<TenantModel> Tenants => TenantsList.Instance;
    }
}
