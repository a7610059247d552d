/*
 * Wraps the static SC class as an ISCAdapter instance. Each member reads SC directly with no
 * caching, so values always reflect SC's current state.
 */
using System.IO;

using LibData.zendeNo;

using RimHttpClient.Dependencies;

namespace LibData.classes.Adapters
{
    public class SCAdapter : ISCAdapter, ISettingsClass
    {
        public int ID { get => SC.ID; }
        /// <summary>
        /// Reads SC.Idfraktion; the two names differ in case.
        /// </summary>
        public int IdFraktion { get => SC.Idfraktion; }
        public string DataPathTenants { get => SC.DataPathTenants; }
        public bool ChatIsActive { get => SC.ChatIsActive; }

        public bool CheckMinRIMVersion(string requiredVersion)
        {
            return SC.CheckMinRIMVersion(requiredVersion);
        }

        public bool CheckMinRIMVersionServer(string requiredVersion, string rimVersion)
        {
            return SC.CheckMinRIMVersionServer(requiredVersion, rimVersion);
        }

        public bool FavoritesAreActive => SC.FavoritesAreActive;

        public DirectoryInfo GetTmpDirectory()
        {
            return SC.GetTmpDirectory();
        }

        public string Version => SC.Version;
        public string MinRIMVersion => SC.MinRIMVersion;

        /// <summary>
        /// The only setter here; assigning it changes SC.ClientPath for all users of SC.
        /// </summary>
        public string ClientPath { get => SC.ClientPath; set => SC.ClientPath = value; }
        public string StandardUrl => SC.StandardUrl;
        public string StandardBezeichnung => SC.StandardBezeichnung;
        public string StandardProxyHost => SC.StandardProxyHost;
        public string StandardProxyPort => SC.StandardProxyPort;
        public string StandardProxyDomain => SC.StandardProxyDomain;
        public int StandardTimeout => SC.StandardTimeout;
        public string StandardLogLevel => SC.StandardLogLevel;
        public string DataPathConfig => SC.DataPathConfig;
        /// <summary>
        /// UserAgent, Login and Password are not declared in ISCAdapter, so a reference typed as
        /// ISCAdapter sees them only if ISettingsClass declares them.
        /// </summary>
        public string UserAgent => SC.UserAgent;
        public string Login => SC.Login;
        public string Password => SC.Password;
    }
}
