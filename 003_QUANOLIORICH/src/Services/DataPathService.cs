namespace QUANOLIO_RICH.Services
{
    /// <summary>
    /// The folder layout of the older SC class: the app folder in the roaming AppData, with config,
    /// tenants and log below it; each tenant has its folder under tenants, with data and docs.
    /// </summary>
    public class DataPathService : IDataPathService
    {
        public string AppDataPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.AppName);
        public string AppConfigPath => Path.Combine(AppDataPath, "config");
        public string AppTenantsPath => Path.Combine(AppDataPath, "tenants");
        public string AppLogsPath => Path.Combine(AppDataPath, "log");
        public string TenantPath(int tenantId) => Path.Combine(AppTenantsPath, tenantId.ToString("d3"));
        public string TenantDataPath(int tenantId) => Path.Combine(TenantPath(tenantId), "data");
        public string TenantDocsPath(int tenantId) => Path.Combine(TenantPath(tenantId), "docs");
    }
}
