/*
 * Interface that exposes the selected tenant and the full tenant list as read-only properties.
 */
using LibData.classes.tools;
using LibData.classes.tools.models;
using System.Collections.Generic;

namespace LibData.classes.Providers
{
    public interface ITenantsProvider
    {
        TenantModel SelectedTenant { get; }
        List<TenantModel> Tenants { get; }
    }
}
