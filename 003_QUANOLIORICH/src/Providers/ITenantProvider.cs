/*
 * Declares tenant storage as TenantModel records keyed by int id. It tracks current and last
 * tenant ids and supports save, select, delete and new-id issuing.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.Models;

namespace QUANOLIO_RICH.Providers
{
    public interface ITenantProvider
    {
        int LastTenantId { get; }
        int CurrentTenantId { get; set; }
        List<TenantModel> GetTenants();
        void SaveTenant(TenantModel tenant);
        void SetTenantSelected(int id);
        void DeleteTenant(int id);
        int GetNewTenantId();
    }
}
