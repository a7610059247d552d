/*
 * Declares the app's data, config, tenants and logs paths, and for each tenant id a tenant path,
 * data path and docs path.
 */
namespace QUANOLIO_RICH.Services
{
    public interface IDataPathService
    {
        string AppDataPath { get; }
        string AppConfigPath { get; }
        string AppTenantsPath { get; }
        string AppLogsPath { get; }
        string TenantPath(int tenantId);
        string TenantDataPath(int tenantId);
        string TenantDocsPath(int tenantId);
    }
}
