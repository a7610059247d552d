/*
 * Declares tenant operations: checking a URL against tenant settings, checking credentials,
 * creating data paths for a tenant id, deleting a tenant, and applying server information and a
 * property map to the selected tenant.
 */
using RimHttpClient.Models;
using QUANOLIO_RICH.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors
{
    public interface ITenantInteractor
    {
        Task<VerifyUrlContainer> VerifyUrl(string url, TenantSettingsModel settings);
        Task CheckLogin(string username, string password);
        void CreateDataPaths(int id);
        void DeleteTenant(int id);
        Task SyncTenantDataprivacyData(GetServerInformationModel serverInformation, Dictionary<string, string> properties, int selectedTenantId);
        void SyncTenantRimData(Dictionary<string, string> properties, int selectedTenantId);
    }
}
