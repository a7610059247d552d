/*
 * Keeps per-tenant local copies of the data privacy texts, the imprint link and the accessibility
 * link as JSON files in a "strings" folder under the tenant's data path. WriteJsonConfig stores
 * every value as Base64 of its UTF-8 bytes and ReadJsonConfig decodes it again, so the Get methods
 * return plain text, or an empty dictionary when the file is missing. DataprivacyNeedsDisplayed
 * compares the stored hash with the server's, rewrites ds.json and decides whether the statement
 * must be shown. SynchronizeRimData writes or deletes the two link files, depending on which
 * properties the server sent.
 */
using QUANOLIO_RICH.Providers;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Serilog;
using IFileSystem = System.IO.Abstractions.IFileSystem;
using Microsoft.Extensions.DependencyInjection;
using static System.Net.Mime.MediaTypeNames;
using Serilog.Events;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Services
{
    public class TenantRimDataService : ITenantRimDataService
    {
        readonly IDataPathService dataPathService;

        readonly IFileSystem fileSystem;

        readonly ILogger logger;

        readonly RimHttpClient.IRimHttpClient rimHttpClient;

        readonly IStringsProvider strings;

        public TenantRimDataService(IServiceProvider services)
        {
            dataPathService = services.GetRequiredService<IDataPathService>();
            fileSystem = services.GetRequiredService<IFileSystem>();
            logger = services.GetRequiredService<ILogger>();
            rimHttpClient = services.GetRequiredService<RimHttpClient.IRimHttpClient>();
            strings = services.GetRequiredService<IStringsProvider>();
        }

        public async Task<bool> DataprivacyNeedsDisplayed(GetServerInformationModel serverInformation, Dictionary<string,string> properties, int selectedTenantId)
        {
            var serverSaveLevel = serverInformation.Datenschutzstatus;
            var serverHash = serverInformation.Datenschutzhash;
            // The lookup yields a default pair with a null Value when the key is absent; keys are
            // unique, so it cannot throw.
            var dataprivacyValue = properties.SingleOrDefault(k => k.Key == "datenschutz.url")
                        .Value;
            // Level null, 0 or 1 refreshes the local copy, -1 deletes it, and any other level
            // leaves ds.json untouched.
            if (serverSaveLevel == null || serverSaveLevel == 0 || serverSaveLevel == 1)
            {
                var localstrings = GetDataprivacy(selectedTenantId);
                // The old hash is read before ds.json is rewritten, so the comparison is made
                // against the previously stored value, which is null when no file exists.
                string savedHash = localstrings.SingleOrDefault(k => k.Key == "datenschutz.hash").Value;

                string title, text;
                // With a server hash the texts are fetched from the server. If that fetch fails,
                // the method returns false and keeps the old ds.json.
                if (serverHash != null)
                {
                    try
                    {
                        var datastrings = await rimHttpClient.GetStrings("datenschutz");
                        title = datastrings.TryGetValue("datenschutz.title", out var t) ? t : strings.GetString("DataPrivacyStatementTitle");
                        text = datastrings.TryGetValue("datenschutz.text", out var tx) ? tx : string.Empty;
                    }
                    catch (Exception ex)
                    {
                        logger.Warning(ex, "Fehler beim Abrufen der Strings");

                        return false;
                    }
                }
                else
                {
                    // Without a server hash, a local description is used, with the configured URL
                    // appended as a link when one is set.
                    title = strings.GetString("DataPrivacyStatementTitle");
                    text = strings.GetString("DataPrivacyAlertShowUrlDescription");
                    if (!string.IsNullOrEmpty(dataprivacyValue))
                    {
                        text += $" <a href=\"{dataprivacyValue}\">{dataprivacyValue}</a>";
                    }
                }
                // The stored hash is the server hash, else the URL, else empty, so without a
                // server hash a changed URL counts as a new version.
                localstrings = new()
                {
                    { "datenschutz.hash", serverHash ?? dataprivacyValue ?? string.Empty },
                    { "datenschutz.text", text },
                    { "datenschutz.title", title },
                };
                // Example: level 1 with saved "abc" and server "abd" returns true; a second call
                // then finds "abd" stored and returns false. Level 0 refreshes the file but always
                // returns false.
                WriteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "ds.json"), localstrings);

                // return whether needs to be displayed
                return serverSaveLevel == 1 && savedHash != (serverHash ?? dataprivacyValue ?? string.Empty);
            }
            else if (serverSaveLevel == -1)
            {
                DeleteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "ds.json"));
            }
            return false;
        }
        public Dictionary<string, string> GetAccessibility(int selectedTenantId)
        {
            return ReadJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "accessibility.json")) ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> GetDataprivacy(int selectedTenantId)
        {
            return ReadJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "ds.json")) ?? new Dictionary<string, string>();

        }
        public Dictionary<string, string> GetImpressum(int selectedTenantId)
        {
            return ReadJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "impressum.json")) ?? new Dictionary<string, string>();
        }

        public void SynchronizeRimData(Dictionary<string, string> properties, int selectedTenantId)
        {
            // A missing property deletes the file, so links the server no longer sends disappear
            // locally too.
            if (properties.TryGetValue("seite.impressum.url", out string impressumData))
            {
                Dictionary<string, string> impressum = new() { { "impressum.url", impressumData } };
                WriteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "impressum.json"), impressum);
            }
            else
            {
                DeleteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "impressum.json"));
            }
            if (properties.TryGetValue("barrierefreiheit.url", out string accessibilityData))
            {
                Dictionary<string, string> accessibility = new() { { "barrierefreiheit.url", accessibilityData } };
                WriteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "accessibility.json"), accessibility);
            }
            else
            {
                DeleteJsonConfig(Path.Combine(dataPathService.TenantDataPath(selectedTenantId), "strings", "accessibility.json"));
            }
        }

        /// <summary>
        /// Deletes the file if it is there; a tenant may have no strings folder yet.
        /// </summary>
        private void DeleteJsonConfig(string path)
        {
            if (fileSystem.File.Exists(path))
            {
                fileSystem.File.Delete(path);
            }
        }

        private void WriteJsonConfig(string path, Dictionary<string, string> dict)
        {
            var file = fileSystem.FileInfo.New(path);
            // CreateDirectory also creates missing parent folders, so a new tenant without a
            // "strings" folder works.
            if (file.Directory != null && !file.Directory.Exists)
            {
                fileSystem.Directory.CreateDirectory(file.Directory.FullName);
            }
            // Only the values are encoded, not the keys; for example, "Hi" is stored as "SGk=".
            dict = dict.ToDictionary(
                        k => k.Key,
                        v =>
                        {
                            return Convert.ToBase64String(Encoding.UTF8.GetBytes(v.Value));

                        }
                    );
            string jsonString = JsonConvert.SerializeObject(dict);
            fileSystem.File.WriteAllText(path, jsonString);
        }

        private Dictionary<string,string>? ReadJsonConfig(string path)
        {
            if (!fileSystem.File.Exists(path))
            {
                return null;
            }
            // A file containing the JSON literal null yields null here. Malformed JSON or an
            // invalid Base64 value throws instead.
            Dictionary<string,string>? dataprotection_file = JsonConvert.DeserializeObject<Dictionary<string,string>?>(fileSystem.File.ReadAllText(path));
            if (dataprotection_file == null)
            {
                return null;
            }
            return dataprotection_file.ToDictionary(
                        k => k.Key,
                        v => Encoding.UTF8.GetString(Convert.FromBase64String(v.Value))
                    );
        }
    }
}
