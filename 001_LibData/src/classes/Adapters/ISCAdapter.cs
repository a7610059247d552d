/*
 * Instance contract over application settings, extending ISettingsClass so one object can go to
 * code that needs either. It exposes data and config paths, a temporary directory, feature flags,
 * an ID and IdFraktion, version strings, two bool-returning minimum-version checks, and Standard
 * defaults for URL, proxy, timeout and log level. ClientPath is the only settable member.
 */
using System.IO;

using RimHttpClient.Dependencies;

namespace LibData.classes.Adapters
{
    public interface ISCAdapter : ISettingsClass
    {
        public string DataPathTenants { get; }

        public DirectoryInfo GetTmpDirectory();

        public bool ChatIsActive { get; }

        public int ID { get; }

        public int IdFraktion { get; }

        public bool CheckMinRIMVersion(string requiredVersion);
        public bool CheckMinRIMVersionServer(string requiredVersion, string rimVersion);

        public bool FavoritesAreActive { get; }

        public string Version { get; }

        public string MinRIMVersion { get; }

        public string ClientPath { get; set; }

        public string StandardUrl { get; }
        public string StandardBezeichnung { get; }
        public string StandardProxyHost { get; }
        public string StandardProxyPort { get; }
        public string StandardProxyDomain { get; }
        public int StandardTimeout { get; }
        public string StandardLogLevel { get; }
        public string DataPathConfig { get; }
    }
}
