/*
 * Stores app-wide settings as one JSON dictionary in global_settings.json under the app config
 * path. Every get and set rereads the file, with no cached copy, and a set rewrites the whole file
 * with the merged dictionary. Read and write errors are logged and not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Serilog;
using QUANOLIO_RICH.Services;

namespace QUANOLIO_RICH.Providers;

public class GlobalSettingsProvider : IGlobalSettingsProvider
{
    private readonly IFileSystem filesystem;
    private readonly ILogger logger;
    private readonly string globalSettingsPath;

    public GlobalSettingsProvider(IServiceProvider services)
    {
        filesystem = services.GetRequiredService<IFileSystem>();
        logger = services.GetRequiredService<ILogger>();

        IDataPathService dataPathService = services.GetRequiredService<IDataPathService>();
        globalSettingsPath = Path.Combine(dataPathService.AppConfigPath, "global_settings.json");
    }

    /// <summary>
    /// Returns null both when the file is missing and when reading or parsing fails, so callers
    /// can't tell the two apart.
    /// </summary>
    private Dictionary<GlobalSetting, object>? ReadSettings()
    {
        if (!filesystem.File.Exists(globalSettingsPath))
        {
            return null;
        }

        try
        {
            string fileJson = filesystem.File.ReadAllText(globalSettingsPath);
            var settings = JsonConvert.DeserializeObject<Dictionary<GlobalSetting, object>>(fileJson);
            return settings;
        }
        catch (Exception e)
        {
            logger.Error(e, $"Fehler beim Lesen der Globalen Einstellungen");
            return null;
        }
    }
    
    /// <summary>
    /// Falls back to defaultValue when there is no readable file, no entry for key, or the stored
    /// value's runtime type after deserialization is not T.
    /// </summary>
    public T GetGlobalSetting<T>(GlobalSetting key, T defaultValue)
    {
        var settings = ReadSettings();
        if (settings == null) return defaultValue;

        if (settings.TryGetValue(key, out var value) && ((value is T) is true))
        {
            T val = (T)value;
            return val;
        }

        return defaultValue;
    }

    public void SetGlobalSetting(GlobalSetting key, object value)
    {
        Dictionary<GlobalSetting, object> settings;
        if (!filesystem.File.Exists(globalSettingsPath))
        {
            settings = [];
        }
        else
        {
            // If the existing file cannot be read, settings restart empty and the rewrite keeps
            // only the new key.
            settings = ReadSettings() ?? [];
        }

        // Adds the key, or overwrites its existing value.
        if (!settings.TryAdd(key, value))
        {
            settings[key] = value;
        }
        
        string output = JsonConvert.SerializeObject(settings);
        try
        {
            filesystem.File.WriteAllText(globalSettingsPath, output);
        }
        catch (Exception e)
        {
            logger.Error(e, $"Fehler beim schreiben der Globalen Einstellungen");
        }
    }
}
