/*
 * Keeps the client's local copies of tenant server data in step with a server-information
 * response. It caches the data-privacy notice in data/strings/ds.json, writes the imprint and
 * accessibility links to impressum.json and accessibility.json, and derives user settings from the
 * server's properties and version. All files sit under the client path from the settings adapter.
 * The adapters, HTTP client and file system are read from the injected container on every access,
 * while user settings go through the static UserSettings store. Public overloads only choose which
 * property dictionary to read and then forward to shared methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.tools;
using LibData.classes.tools.ext;
using LibData.classes.tools.models;
using LibData.Tools;
using LibData.Tools.Logging;
using LibData.Tools.ext;
using LibData.zendeNo.SC;
using RimHttpClient;
using RimHttpClient.Models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.an;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.utils;
using QUANOLIO_RICH.classes.xml;
using S24Strings = QUANOLIO_RICH.Properties.S24Strings;

namespace QUANOLIO_RICH.classes.Services;

public class TenantRimDataService: ITenantRimDataService
{
    /// <summary>
    /// Single backing store for the properties below; each property reads it again on every access
    /// instead of caching the member.
    /// </summary>
    private readonly IDependencyContainerRich Dependencies;

    private LibData.classes.Adapters.ISCAdapter SettingsClass => Dependencies.SCAdapter;
    private IRimHttpClient RimClient => Dependencies.RimHttpClient;
    private LibData.classes.Adapters.ILoggingAdapter LoggingAdapter => Dependencies.LoggingAdapter;
    private IStringsAdapter Strings => Dependencies.StringsAdapter;
    private IFileSystem Filesystem => Dependencies.Filesystem;
    
    public TenantRimDataService(IDependencyContainerRich dependencies)
    {
        Dependencies = dependencies;
    }
    
    public async Task<bool> SynchronizeDataprivacy(GetServerInformationModel serverInformation)
    {
        // Properties is a dictionary, so SingleOrDefault matches at most one key. When
        // datenschutz.url is absent, the default pair's Value is null, which the private method
        // treats as no URL.
        return await SynchronizeDataprivacy(serverInformation.Datenschutzstatus, serverInformation.Datenschutzhash,
            serverInformation.Properties.SingleOrDefault(p => p.Key == "datenschutz.url").Value);
    }
    
    /// <summary>
    /// Same as the overload above, but reads the URL from a separately supplied dictionary instead
    /// of the one inside the server information.
    /// </summary>
    public async Task<bool> SynchronizeDataprivacy(GetServerInformationModel serverInformation, Dictionary<string, string> properties)
    {
        return await SynchronizeDataprivacy(serverInformation.Datenschutzstatus, serverInformation.Datenschutzhash,
            properties.SingleOrDefault(k => k.Key == "datenschutz.url").Value);
    }
    
    /// <summary>
    /// Statuses null, 0 and 1 rebuild ds.json, status -1 deletes it, and any other status changes
    /// nothing. Returns true only for status 1 when the new change key (the hash, or the URL when
    /// the hash is null) differs from the stored one: stored "abc" and new "abd" gives true. A
    /// missing file counts as a stored null, so status 1 with any non-null key returns true on the
    /// first run.
    /// </summary>
    private async Task<bool> SynchronizeDataprivacy(int? datenschutzstatus, string datenschutzhash, string dataprotectionValue)
    {
        if (datenschutzstatus is null or 0 or 1)
        {
            Dictionary<string, string> savedStrings = null;
            string savedHash = null;

            // The previous hash is captured before the file is rewritten below; read afterwards,
            // it would always equal the new key and the change check could never succeed.
            if (Filesystem.File.Exists(Path.Combine(SettingsClass.ClientPath, "data", "strings", "ds.json")))
            {
                savedStrings = new JsonConfig(Filesystem).ReadJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "ds.json"), true);
                savedHash = savedStrings["datenschutz.hash"];
            }

            string datenschutzTitel;
            string datenschutzText;

            // A server hash means the notice text comes from the server, with a local fallback for
            // the title and a null text when those keys are missing.
            if (datenschutzhash != null)
            {
                try
                {
                    var strings = await RimClient.GetStrings("datenschutz");
                    datenschutzTitel = strings.ContainsKey("datenschutz.title")
                        ? strings["datenschutz.title"]
                        : Strings.GetString("DataPrivacyStatementTitle");
                    datenschutzText = strings.ContainsKey("datenschutz.text") ? strings["datenschutz.text"] : null;
                }
                catch (Exception e)
                {
                    // Returning here skips the write, so the previous ds.json stays untouched and
                    // the caller gets false.
                    LoggingAdapter.LogException("Fehler beim Abrufen der Strings", LogLevel.ERROR, e);
                    return false;
                }
            }
            else
            {
                // Without a hash, the notice is built from local strings, with the URL appended as
                // an HTML link when one is given.
                datenschutzTitel = Strings.GetString("DataPrivacyStatementTitle");

                datenschutzText = Strings.GetString("DataPrivacyAlertShowUrlDescription");

                if (!String.IsNullOrEmpty(dataprotectionValue))
                {
                    datenschutzText += " <a href=\"" + dataprotectionValue + "\">" + dataprotectionValue + "</a>";
                }
            }

            // The URL serves as the change key when the server sends no hash, so a changed URL is
            // detected just like a changed hash.
            savedStrings = new Dictionary<string, string>
            {
                { "datenschutz.hash", datenschutzhash ?? dataprotectionValue},
                { "datenschutz.text", datenschutzText },
                { "datenschutz.title", datenschutzTitel }
            };

            new JsonConfig(Filesystem).WriteJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "ds.json"), savedStrings, true);

            if (datenschutzstatus == 1 && savedHash != (datenschutzhash ?? dataprotectionValue))
            {
                return true;
            }
        }
        else if (datenschutzstatus == -1)
        {
            Filesystem.File.Delete(Path.Combine(SettingsClass.ClientPath, "data", "strings", "ds.json"));
        }

        return false;
    }

    public void SynchronizeRimData(GetServerInformationModel serverInformation, TenantModel tenant)
    {
        SynchronizeRimData(serverInformation.Properties, tenant);
    }
    
    /// <summary>
    /// impressum.json gets the URL when the key is present. Without it, the file is emptied only
    /// for a tenant that carries Info; otherwise any existing file is left as it was.
    /// accessibility.json is rewritten on every call, empty when its key is absent.
    /// </summary>
    public void SynchronizeRimData(Dictionary<string, string> properties, TenantModel tenant)
    {
        if (properties.ContainsKey("seite.impressum.url"))
        {
	        Dictionary<string, string> file = new Dictionary<string, string>
	        {
		        {"impressum.url", properties["seite.impressum.url"]}
	        };
	        new JsonConfig(Filesystem).WriteJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "impressum.json"), file, true);
        }
        else if (tenant?.Info != null)
        {	        
	        new JsonConfig(Filesystem).WriteJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "impressum.json"), new Dictionary<string, string>(), true);
        }

        if (properties.ContainsKey("barrierefreiheit.url"))
        {
	        Dictionary<string, string> file = new Dictionary<string, string>
	        {
		        {"barrierefreiheit.url", properties["barrierefreiheit.url"]}
	        };
	        new JsonConfig(Filesystem).WriteJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "accessibility.json"), file, true);
        }
        else
        {	        
	        new JsonConfig(Filesystem).WriteJsonConfig(Path.Combine(SettingsClass.ClientPath, "data", "strings", "accessibility.json"), new Dictionary<string, string>(), true);
        }
    }
    
    public void SynchronizeRICHSettings(GetServerInformationModel serverInformation, Dictionary<string, string> properties, bool hasSecondFactor)
    {
        // The three deleted keys are removed on every call and not written back anywhere in this
        // method.
        UserSettings.Write("HasSecondFactor", hasSecondFactor);

        UserSettings.Delete("availability.rich.export");
        UserSettings.Delete("availability.rich.print");
        UserSettings.Delete("akten.upload.filesize");
        
        // Only when the server version is known, the server has reached the 2016 annotation
        // migration and the local client has not, the notes timestamp is reset to 01.01.1970
        // 00:00.
        if (serverInformation.RimVersion != null && SettingsClass.CheckMinRIMVersionServer(RIMVersions.ANNOTATION_MIGRATION_2016, serverInformation.RimVersion) && !SettingsClass.CheckMinRIMVersion(RIMVersions.ANNOTATION_MIGRATION_2016))
        {
            UserSettings.Write("LastUpdateNotizen", LibData.Tools.Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
        }
        S24Version rimVersion = new S24Version(serverInformation.RimVersion);
        // Majors 7 to 22 are raised by 16, so a server reporting 8.x is stored as 24.x and 22.x as
        // 38.x; majors 6 and below or 23 and above are stored unchanged.
        if (rimVersion.Major > 6 && rimVersion.Major < 23)
        {
            rimVersion.Major += 16;
        }
        UserSettings.Write("rimversion", rimVersion.ToString());
        // Mandant is written even when the licence name is null, whereas lizenzname keeps its
        // previous value in that case.
        UserSettings.Write("Mandant", serverInformation.Lizenzname);
        if (serverInformation.Lizenzname != null)
        {   
            UserSettings.Write("lizenzname", serverInformation.Lizenzname);            
        }
        // Newer servers store properties under a "properties." prefix, after stale prefixed rows
        // are removed. Older servers write unprefixed keys taken from serverInformation.Properties
        // and ignore the properties argument.
        if (SettingsClass.CheckMinRIMVersionServer(RIMVersions.DATAPROTECTION_2022, serverInformation.RimVersion))
        {
            using (var context = Dependencies.RichDbContextProvider.CreateContext())
            {
	            List<string> dictionaryStringKeys = new List<string>();
	            foreach (var resourceDictionary in Dependencies.ResourcesAdapter.GetMergedDictionaries())
	            {
		            foreach (var key in resourceDictionary.Keys)
		            {
			            dictionaryStringKeys.Add(key.ToString());
		            }
	            }

                var rimPropertyNames = properties.Select(p => "properties." + p.Key).ToArray();
                // Deletes prefixed settings whose key the server no longer sends: stored
                // properties.a and properties.b with only "a" incoming leaves properties.a.
                // SaveChanges commits the removal before the writes below.
                context.UserSettings.RemoveRange(context.UserSettings.Where(u => u.Name.StartsWith("properties.") && !rimPropertyNames.Contains(u.Name)));
                context.SaveChanges();
            }
            foreach (var prop in properties)
            {
                // Values are typed by trying int first, then bool, then keeping the string. "42"
                // becomes 42, "1" becomes the int 1 rather than true, and "True" becomes true
                // because bool.TryParse ignores case.
                if (int.TryParse(prop.Value, out var val))
                {
                    UserSettings.Write("properties." + prop.Key, val);
                }
                else if (bool.TryParse(prop.Value, out var bVal))
                {
                    UserSettings.Write("properties." + prop.Key, bVal);
                }
                else
                {
                    UserSettings.Write("properties." + prop.Key, prop.Value);
                }
            }
        }
        else 
        {
            foreach (var prop in serverInformation.Properties)
            {
                if (int.TryParse(prop.Value, out var val))
                {
                    UserSettings.Write(prop.Key, val);
                }
                else if (bool.TryParse(prop.Value, out var bVal))
                {
                    UserSettings.Write(prop.Key, bVal);
                }
                else
                {
                    UserSettings.Write(prop.Key, prop.Value);
                }
            }

            if (serverInformation.Properties.Where(p => p.Key == "documents.papers.akten").Count() == 0)
            {
                //to ensure documents.papers.akten doesn't survive when changing tenants
                UserSettings.Delete("documents.papers.akten"); 
            }
        }
        // The explicit flag wins when set. Otherwise the property must equal "true" exactly, so
        // "True" gives false; a null Properties or a missing key also gives false.
        UserSettings.Write("showvideoconferencelink", serverInformation.ShowVideoconferenceLink ?? serverInformation.Properties?.SingleOrDefault(k => k.Key == "showvideoconferencelink").Value == "true");
    }
}
