/*
 * Declares per-tenant Rim data keyed by selectedTenantId. It includes an asynchronous check over
 * server information and properties for whether data privacy must be displayed, synchronizing
 * those properties, and dictionaries for data privacy, Impressum and accessibility.
 */
using RimHttpClient.Models;
using QUANOLIO_RICH.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Services
{
    public interface ITenantRimDataService
    {
        Task<bool> DataprivacyNeedsDisplayed(GetServerInformationModel serverInformation, Dictionary<string, string> properties, int selectedTenantId);
        void SynchronizeRimData(Dictionary<string, string> properties, int selectedTenantId);
        Dictionary<string, string> GetDataprivacy(int selectedTenantId);
        Dictionary<string, string> GetImpressum(int selectedTenantId);
        Dictionary<string, string> GetAccessibility(int selectedTenantId);
    }
}
