/*
 * Loads the default OAuth settings from oauth.json in the app config folder, reading it through
 * IFileSystem. It returns null when the file is missing, and also when reading or deserialising
 * throws, after logging the error, so callers must handle null.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RimHttpClient.Models;
using Serilog;
using QUANOLIO_RICH.Services;
using System;
using System.IO.Abstractions;

namespace QUANOLIO_RICH.Providers
{
    public class OAuthConfigProvider : IOAuthConfigProvider
    {
        private readonly IDataPathService dataPathService;
        private readonly IFileSystem fileSystem;
        private readonly ILogger logger;

        public OAuthConfigProvider(IServiceProvider services)
        {
            dataPathService = services.GetRequiredService<IDataPathService>();
            fileSystem = services.GetRequiredService<IFileSystem>();
            logger = services.GetRequiredService<ILogger>();
        }

        public OAuthConfig? GetDefaultOAuthConfig()
        {
            try
            {
                string defaultPath = System.IO.Path.Combine(dataPathService.AppConfigPath, "oauth.json");
                if (fileSystem.File.Exists(defaultPath))
                {
                    // Json.NET's default settings map properties by name and ignore JSON fields
                    // that OAuthConfig does not declare.
                    return JsonConvert.DeserializeObject<OAuthConfig>(fileSystem.File.ReadAllText(defaultPath));
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "Fehler beim Auslesen der OAuthConfig");
            }

            return null;
        }
    }
}
