/*
 * Holds application-wide static state: version and user-agent strings, data folders, defaults read
 * from config.ini, login credentials and user data fetched from the server. InitApplication must
 * run first: InitPaths picks the data folder (registry value, packaged-app folder or the roaming
 * AppData folder), creates the folder tree and a template config.ini, then LoadAndParseConfigIni
 * fills the Standard* defaults. ClientPath and the temp directories depend on DataPath set there.
 * SetCredentials must precede InitUserData, which may log in again with the stored login and
 * copies the server's user information into UserSettings and the AkteInPapers setting. Version
 * checks compare the stored server version with required versions.
 */
using Microsoft.Win32;
using LibData.classes.zendeno;
using LibData.classes.Exceptions;
using LibData.Data.Settings;
using LibData.classes.Providers;
using LibData.Service;
using LibData.Tools;
using RimHttpClient;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace LibData.zendeNo
{
    public class SC
    {
        /// <summary>
        /// Minimum server versions, passed as requiredVersion to CheckMinRIMVersion or
        /// CheckMinRIMVersionServer.
        /// </summary>
        public class RIMVersions
        {
            public static string ANNOTATION_MIGRATION_2016 = "4.5.2";
            public static string DYNA_PDF_WATERMARK_2021 = "5.0.5";
            public static string CUSTOM_TOPS_HEADER_2022 = "5.1.3";
            public static string DATAPROTECTION_2022 = "5.1.5";
            public static string NEWS_INCREMENTAL_RIMVERSION_2023 = "24.1.0";

        }

        public static string AppFolderName = "winRICH";

        public static string Branding = "original";
        /// <summary>
        /// Every "24" in the version is replaced by "8": with version 25.1.0 the string stays
        /// 25.1.0, while 24.1.0 would become 8.1.0.
        /// </summary>
        public static string UserAgent { get { return "QUANOLIO RICH/" + Version.Replace("24", "8") + " (Branding:" + Branding + ")"; } }
        public static string RimWebviewUserAgent { get { return "QUANOLIO RICH/" + Version.Replace("24", "8") + " (Branding:" + Branding + ";Subtype:RimWebView)"; } }

        private const string Versnr = "25.1.0";
        private const string MIN_RIM_VERSION = "4.9.1b";
        public static string Version { get { return Versnr; } }
        public static string MinRIMVersion { get { return MIN_RIM_VERSION; } }
        private static string[] _startArgs;
        /// <summary>
        /// The setter touches the single instance before storing the arguments.
        /// </summary>
        public static string[] StartArgs { get { return _startArgs; } set { GetInstance(); _startArgs = value; } }
        /// <summary>
        /// Server version stored in UserSettings under "rimversion"; "1.1.1" until one is stored,
        /// so version checks fail for any higher requirement until then.
        /// </summary>
        public static string RIMVersion { get { return UserSettings.ReadString("rimversion", "1.1.1"); } }
        /// <summary>
        /// Stays -1 until InitUserData sets it from the stored "userid".
        /// </summary>
        private int Id = -1;
        private readonly Dictionary<string, string> _ConfigProperties = new Dictionary<string, string>();

        public static int ID { get { return GetInstance().Id; } }
        public static string Login { get { return GetInstance()._Login; } }
        public static string Password { get { return GetInstance()._Password; } }
        public static int Idfraktion { get { return UserSettings.ReadInt("idfraktion", -1); } }
        public static bool ChatIsActive { get { return UserSettings.ReadBool("Chat", false); } }
        public static bool FavoritesAreActive { get { return UserSettings.ReadBool("favorites", false); } }
        private string _Login;
        private string _Password;

        public static string DataPath { get; private set; }
        public static string DataPathConfig { get; private set; }
        public static string DataPathTenants { get; private set; }
        public static string DataPathLog { get; private set; }

        public static bool UserMerged { get; private set; }


        /// <summary>
        /// Defaults for new tenants, empty (timeout 15, log level "Error") until config.ini sets
        /// them.
        /// </summary>
        public static string StandardUrl = "";
        public static string StandardBezeichnung = "";
        public static string StandardProxyHost = "";
        public static string StandardProxyPort = "";
        public static string StandardProxyDomain = "";
        public static int StandardTimeout = 15;
        public static string StandardLogLevel = "Error";

        private string _Clientpath;
        /// <summary>
        /// Falls back to the "tenants" folder under DataPath; without a set value this needs
        /// InitPaths to have run, because Path.Combine throws ArgumentNullException on a null
        /// DataPath.
        /// </summary>
        public static string ClientPath { get { return GetInstance()._Clientpath ?? System.IO.Path.Combine(DataPath, "tenants"); } set { GetInstance()._Clientpath = value; } }

        public static bool BlockOnline { get; set; }

        /// <summary>
        /// Created eagerly; every static member works on this one object, and a separately
        /// constructed SC is never read by them.
        /// </summary>
        private static readonly SC Instance = new SC();

        public SC()
        {

        }
        /// <summary>
        /// 1. Initialise Paths DataPath, DataPathConfig, DataPathTenants, DataPathLog
        /// 2. Load config.ini
        /// </summary>
        public static void InitApplication()
        {
            // InitPaths must come first, because the config file is read from DataPathConfig.
            InitPaths();
            LoadAndParseConfigIni();
        }
        private static void InitPaths()
        {
            // An empty string from the registry lookup means no usable registry value.
            var dataPathFromRegistry = GetDataPathFromRegistry();
            string dataPathMobileDefault;
            try {
                // The packaged-app local folder is tried next; when that API is unavailable it
                // throws, and the roaming AppData folder plus "winRICH" is used.
                dataPathMobileDefault = Windows.Storage.ApplicationData.Current.LocalFolder.Path;
            }catch
            {
                dataPathMobileDefault = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "winRICH");
            }

            DataPath = dataPathFromRegistry == String.Empty ? dataPathMobileDefault : dataPathFromRegistry;

            DataPathConfig = Path.Combine(DataPath, "config");
            DataPathTenants = Path.Combine(DataPath, "tenants");
            DataPathLog = Path.Combine(DataPath, "log");
            // The log folder is handed to Logging before the folders are created, so a failure
            // creating them can already be logged there.
            Logging.LogPath = DataPathLog;

            // DataPath comes first in the list so its children are created beneath an existing
            // folder.
            CreatePathsIfNonExistent(new string[] { DataPath, DataPathConfig, DataPathTenants, DataPathLog });

            CreateConfigIniIfNonExistent();

        }
        private static string GetDataPathFromRegistry()
        {
            try
            {
                // Picks the 64-bit view on a 64-bit OS, so a 32-bit process reads the same key.
                // The key is opened read-only. A value added below is written through a separate
                // writable handle, and a denied write is only logged.
                var rk = RegistryKey
                    .OpenBaseKey(RegistryHive.LocalMachine,
                        (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32).OpenSubKey(@"SOFTWARE\winRICH", false);
                if (rk != null)
                {
                    // A missing "datapath" value makes ToString throw; the outer catch then logs
                    // it and the method returns an empty string.
                    var path = rk.GetValue("datapath").ToString();
                    if (path != null)
                    {
                        // The value "APPDATA" selects the current user's roaming AppData folder
                        // plus AppFolderName instead of a literal path.
                        if (path == "APPDATA")
                        {
                            var appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolderName);
                            var keys = rk.GetValueNames();
                            var foundThisRes = true;
                            if (keys.Length != 0)
                            {
                                // Scans all value names of the key; if any value already equals
                                // this user's AppData path, foundThisRes becomes false and nothing
                                // is written.
                                foreach (var resolution in keys)
                                {
                                    if (appPath.Equals(rk.GetValue(resolution)))
                                    {
                                        foundThisRes = false;
                                        break;
                                    }
                                }
                            }
                            if (foundThisRes)
                            {
                                try
                                {
                                    using (var wk = RegistryKey
                                        .OpenBaseKey(RegistryHive.LocalMachine,
                                            (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32).OpenSubKey(@"SOFTWARE\winRICH", true))
                                    {
                                        // Records this user's path under a new GUID-named value so
                                        // that later runs find it in the scan above.
                                        wk?.SetValue(Guid.NewGuid().ToString(), appPath);
                                    }
                                }
                                catch (Exception we)
                                {
                                    Logging.LogException("Fehler beim Schreiben in die Registry", Logging.LogLevel.Debug, we, true);
                                }
                            }
                            // The AppData path is returned whether or not recording it succeeded.
                            return appPath;
                        }

                        return path;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.LogException("Fehler beim Auslesen der Registry", Logging.LogLevel.Debug, e, true);
            }

            // Reached when the key is absent, the value is missing or reading failed.
            return String.Empty;
        }
        private static void CreatePathsIfNonExistent(string[] paths)
        {
            try
            {
                foreach (var path in paths)
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
            }
            catch (Exception e)
            {
                // Any folder failure is fatal: it is logged as an error and
                // ApplicationInitializationException ends InitApplication before config.ini is
                // handled.
                Logging.LogException($"Fehler beim Erzeugen der Ordnerstruktur unter {DataPath}", Logging.LogLevel.Error, e, true);
                throw new ApplicationInitializationException();
            }
        }
        private static void CreateConfigIniIfNonExistent()
        {
            // An existing config.ini is never overwritten.
            if (!File.Exists(Path.Combine(DataPathConfig, "config.ini")))
            {
                // Each key line in the template starts with '#', so LoadAndParseConfigIni skips
                // them until a user removes that sign.
                string configity = "## Mit dieser Datei haben Sie die Möglichkeit, Standardwerte\r\n" +
                    "## beim Erstellen von Mandanten vorzubelegen. Entfernen\r\n" +
                    "## Sie die '#'-Zeichen aus den Zeilen, zu welchen Sie\r\n" +
                    "## Standardwerte setzen wollen\r\n" +
                    "\r\n" +
                    "## URL zum Ratsinformationssystem\r\n" +
                    "# url = \r\n" +
                    "\r\n" +
                    "## Bezeichnung des Mandanten\r\n" +
                    "# bezeichnung = \r\n" +
                    "\r\n" +
                    "## Proxy Host\r\n" +
                    "# proxy.host = \r\n" +
                    "\r\n" +
                    "## Proxy Port\r\n" +
                    "# proxy.port = \r\n" +
                    "\r\n" +
                    "## Proxy Domain\r\n" +
                    "# proxy.domain = \r\n" +
                    "\r\n" +
                    "## Timeout für Anfragen an den Webserver\r\n" +
                    "# timeout = \r\n" +
                    "\r\n" +
                    "## Log Level (Debug, Warning, Error)\r\n" +
                    "# log.level = ";
                try
                {
                    File.WriteAllText(Path.Combine(DataPathConfig, "config.ini"), configity);
                }
                catch (Exception e)
                {
                    // A failed write is logged at debug level only; LoadAndParseConfigIni then
                    // finds no file and keeps the built-in defaults.
                    Logging.LogException("Fehler beim Erstellen der Datei config.ini", Logging.LogLevel.Debug, e, true);
                }
            }
        }
        private static void LoadAndParseConfigIni()
        {
            var configFileName = Path.Combine(DataPathConfig, "config.ini");
            if (File.Exists(configFileName))
            {
                var sr = new StreamReader(configFileName, Encoding.Default);
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine().Trim();
                    // Lines are trimmed first; lines beginning with ' or # and lines without '='
                    // are skipped.
                    if (!line.StartsWith("'") && !line.StartsWith("#") && line.Contains("="))
                    {
                        var key = Convert.ToString(line.Split('=')[0].Trim());
                        var value = Convert.ToString(line.Split('=')[1].Trim());
                        // Keys are matched case-sensitively; unknown keys are ignored, and a later
                        // line with the same key overwrites an earlier one.
                        switch (key)
                        {
                            case "url":
                                StandardUrl = value;
                                break;
                            case "bezeichnung":
                                StandardBezeichnung = value;
                                break;
                            case "proxy.host":
                                StandardProxyHost = value;
                                break;
                            case "proxy.port":
                                StandardProxyPort = value;
                                break;
                            case "proxy.domain":
                                StandardProxyDomain = value;
                                break;
                            case "timeout":
                                // This local shadows the static field of the same name, hence the
                                // SC. prefix below. A failed parse yields 0, and values not above
                                // zero are ignored: "timeout = 30" sets 30, "timeout = abc" keeps
                                // 15.
                                int StandardTimeout;
                                int.TryParse(value, out StandardTimeout);
                                if (StandardTimeout > 0)
                                    SC.StandardTimeout = StandardTimeout;
                                break;
                            case "log.level":
                                // The level is compared case-insensitively against these three
                                // names; anything else leaves StandardLogLevel unchanged.
                                var logLevels = new string[] { "error", "warning", "debug" };
                                foreach (var logLevel in logLevels)
                                {
                                    if (logLevel == value.ToLower())
                                    {
                                        // Capitalises the first letter: "debug" gives "D" plus
                                        // "ebug", that is "Debug".
                                        StandardLogLevel = char.ToUpper(value[0]) + value.TrimStart(value[0]);
                                        break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kept only in memory; InitUserData uses them for its single re-login.
        /// </summary>
        public static void SetCredentials(string user, string password)
        {
            SC i = GetInstance();
            i._Login = user;
            i._Password = password;
        }

        public static async Task InitUserData(IRimHttpClient rimHttpClient)
        {
            SC i = GetInstance();
            try
            {
                //use http client to get user data
                var retriever = await rimHttpClient.GetUserInformation();

                //User might be logged out, so login again and try once more
                if (retriever.Level == 0)
                {
                    await rimHttpClient.Login(Login, Password);
                    retriever = await rimHttpClient.GetUserInformation();
                }

                if (retriever.UserMerged != null)
                {
                    DateTime date = (DateTime)retriever.UserMerged;
                    // Seconds are removed before comparing, so 12:30:45 counts as 12:30:00; with
                    // no stored "InternetLastChanged" the comparison is against DateTime.MaxValue
                    // and UserMerged stays false.
                    date = date.AddSeconds(-date.Second);
                    UserMerged = date > UserSettings.ReadDateTime("InternetLastChanged", DateTime.MaxValue);
                }
                else
                {
                    UserMerged = false;
                }

                UserSettings.Write("userid", retriever.Id);
                UserSettings.Write("userlabel", retriever.GesamteBezeichnung);
                // A missing Idfraktion is stored as -1, the same default Idfraktion returns when
                // the value is absent.
                UserSettings.Write("idfraktion", (int)(retriever.Idfraktion ?? -1));
                if (retriever.Fraktion != null)
                    UserSettings.Write("fraktion", retriever.Fraktion);
                else
                    UserSettings.Delete("fraktion");
                // Stored as "-1" or "0" through SettingsManager, which saves all settings at once
                // and may raise a change event.
                SettingsManager.SetBoolean(RichSetting.AkteInPapers, retriever.DocumentsPapersAkten ?? false);


                var akte = false;
                var fa = false;
                var fadmin = false;
                var favorites = false;

                akte = retriever.Akte;
                fa = retriever.Fraktionsarbeit;
                fadmin = retriever.Fraktionsadmin;
                favorites = retriever.Favorites;

                UserSettings.Write("akte", akte);
                UserSettings.Write("fraktionsarbeit", fa);
                UserSettings.Write("fraktionsadmin", fadmin);
                UserSettings.Write("favorites", favorites);



                // Each deletion date is written only when the server sends one; an earlier stored
                // date is not removed when the field is null.
                if (retriever.PersDatenGeloeschtAmAnnotations != null)
                {
                    DateTime d = (DateTime)retriever.PersDatenGeloeschtAmAnnotations;
                    UserSettings.Write("persDatenGeloeschtAmAnnotations", d);
                }
                if (retriever.PersDatenGeloeschtAmAkten != null)
                {
                    DateTime d = (DateTime)retriever.PersDatenGeloeschtAmAkten;
                    UserSettings.Write("persDatenGeloeschtAmAkten", d);
                }
                if (retriever.PersDatenGeloeschtAmGroups != null)
                {
                    DateTime d = (DateTime)retriever.PersDatenGeloeschtAmGroups;
                    UserSettings.Write("persDatenGeloeschtAmGroups", d);
                }

                //No permissions for akte or groups -> clear their publicDateTime information
                if (!akte)
                {
                    UserSettings.Delete("LastUpdateAkten");
                    UserSettings.Delete("LastUpdateGruppen");
                }

                //No Permission any Entwürfe -> cleare PublicDateTime information
                if (!fa)
                {
                    UserSettings.Delete("LastUpdateToList");
                }
                //No permission for favorites -> clear their publicDateTime information
                if (!favorites)
                {
                    UserSettings.Delete("LastUpdateFavorites");
                }

                var oldChatIsActive = UserSettings.ReadBool("Chat", false);
                var newChatIsActive = retriever.Chat ?? false;
                // Only on a switch from off to on are the three chat sync markers set to
                // 01.01.1970 and both offline counters to int.MinValue; a user who already had
                // chat keeps the markers.
                if (!oldChatIsActive && newChatIsActive)
                {
                    UserSettings.Write("LastUpdateSystemgroups", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                    UserSettings.Write("LastUpdateChannels", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                    UserSettings.Write("LastUpdateMessages", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                    UserSettings.Write("chat.offline.messages.counter", int.MinValue);
                    UserSettings.Write("chat.offline.channels.counter", int.MinValue);
                }

                UserSettings.Write("Chat", newChatIsActive);

                ZugriffVonTmp = retriever.Zugriffvon;
                ZugriffBisTmp = retriever.Zugriffbis;
                // In forced offline mode the stored menu entries are left unchanged. Otherwise
                // UserSettings.Delete is given the "menu." prefix and true before each server item
                // is written as "menu." plus its key.
                if (!ServiceWorker.forceOfflineMode)
                {
                    UserSettings.Delete("menu.", true);
                    if (retriever.Menuitems != null && retriever.Menuitems.Count > 0)
                    {
                        foreach (KeyValueModel kwp in retriever.Menuitems)
                        {
                            UserSettings.Write("menu." + kwp.Key, kwp.Value);
                        }

                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure, including a failed re-login, is only logged; values written before
                // the failure stay written.
                Logging.Debug("Fehler beim Abfragen der Benutzerdaten:\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }
            // Runs after the catch too, so Id takes the last stored "userid" (0 if none) even when
            // the server call failed.
            i.Id = UserSettings.ReadInt("userid", 0);
        }

        /// <summary>
        /// Default DateTime values until InitUserData copies the server's access window.
        /// </summary>
        public static DateTime ZugriffVonTmp = new DateTime();
        public static DateTime ZugriffBisTmp = new DateTime();


        static SC GetInstance()
        {
            return Instance;
        }

        public static string ConfigProperty(string key, string @default = null)
        {
            var ws = GetInstance();
            if (!ws._ConfigProperties.ContainsKey(key)) return @default;
            return ws._ConfigProperties[key];
        }
        /// <summary>
        /// Erzeugt ein TmpDirectory unter ClientPath/docs/tmp -> bei PdfDrucken kann so TmpDirectory verwendet werden
        /// </summary>
        /// <returns></returns>
        public static DirectoryInfo GetTmpDirectory()
        {

            // Created below ClientPath on first use; any failure while checking or creating
            // returns null, so callers must handle null.
            var ws = new DirectoryInfo(Path.Combine(ClientPath, "docs", "tmp"));
            try
            {
                if (!ws.Exists)
                {
                    Utils.DirectoryCreate(ws);
                }
                return ws;
            }
            catch (Exception)
            {
            }
            return null;
        }
        public static DirectoryInfo GetTopAttachmentsMigrationDirectory()
        {

            // Same pattern as GetTmpDirectory: created if missing, null on any failure.
            var ws = new DirectoryInfo(ClientPath + "docs\\tops_migration");
            try
            {
                if (!ws.Exists)
                {
                    Utils.DirectoryCreate(ws);
                }
                return ws;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Löscht Einträge in der Config Datei, die mit startsWithString beginnen, wenn der Wert weniger als 32 Zeichen hat
        /// </summary>
        /// <param name="startsWithString"></param>
        public static void DeleteFromConfigFile(string startsWithString)
        {
            // Reads config.ini from the application's base directory, not from DataPathConfig.
            string configFile = AppDomain.CurrentDomain.BaseDirectory + "config.ini";
            var saveFile = false;
            if (System.IO.File.Exists(configFile))
            {
                var sr = new System.IO.StreamReader(configFile, System.Text.Encoding.Default);
                var content = sr.ReadToEnd();
                sr.Close();
                // Splitting only on '\n' leaves a trailing '\r' in each line, and it counts toward
                // the length below.
                var lines = content.Split('\n');

                foreach (var line in lines)
                {
                    if (line.Trim().StartsWith(startsWithString))
                    {
                        // Counts the characters after the first '='; without '=' IndexOf returns
                        // -1, so the whole line counts. For "proxy.host = abc\r" this is " abc\r",
                        // 5 characters, below 32, so the line is removed.
                        int len = line.Length - (line.IndexOf("=") + 1);
                        if (len < 32)
                        {
                            // Replace removes every identical occurrence of the line's text from
                            // the content, while the '\n' that ended it stays behind as an empty
                            // line.
                            content = content.Replace(line, "");
                            saveFile = true;
                        }
                    }
                }
                // The file is rewritten only if at least one line was removed.
                if (saveFile)
                {
                    var sw = new System.IO.StreamWriter(configFile, false, System.Text.Encoding.Default);
                    sw.Write(content);
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// Compares the stored "rimversion" (default "1.1.1") with the required version using
        /// S24Version's &gt;= operator, for example against RIMVersions.DATAPROTECTION_2022.
        /// </summary>
        public static bool CheckMinRIMVersion(string requiredVersion)
        {
            var rimVersion = new S24Version(RIMVersion);
            var reqVersion = new S24Version(requiredVersion);
            return rimVersion >= reqVersion;
        }

        /// <summary>
        /// Same comparison, but for a server version passed in rather than the one stored in
        /// UserSettings.
        /// </summary>
        public static bool CheckMinRIMVersionServer(string requiredVersion, string rimVersion)
        {
            var rimVer = new S24Version(rimVersion);
            var reqVersion = new S24Version(requiredVersion);
            return rimVer >= reqVersion;
        }
    }
}
