/*
 * Keeps the program's settings in memory and stores only non-default values in the RichPreferences
 * table. A private constructor reads the stored preferences and builds the default table in
 * InitOrgList, which may ask the server for one date. It then creates one Setting per default key,
 * using the stored value where a row with that enum name exists. Static getters and setters reach
 * the lazily created instance. Each assignment to Setting.Value calls Save, which writes every
 * setting back and deletes rows that equal their default. Reload, RestoreDefaults and Reset
 * replace or clear that instance.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Service;
using LibData.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Data.Settings
{
    public class SettingsManager
    {

        /// <summary>
        /// Shared defaults for six keys, readable without building an instance; InitOrgList copies
        /// these six into OrgList, so a change here also changes what Save treats as default.
        /// </summary>
        public static Dictionary<RichSetting, string> Defaults = new Dictionary<RichSetting, string>
        {
            { RichSetting.AkteShow, "False" },
            { RichSetting.AkteInPapers, "True" },
            { RichSetting.TermineFilterFraktionen, "[]" },
            { RichSetting.TermineFilterGremium, "[]" },
            { RichSetting.TermineFilterSonstige, "[]" },
            { RichSetting.NotizenUebersichtChannelCount, "25" }
        };

        /// <summary>
        /// While true, Save returns at once: setters still change the in-memory value and still
        /// raise change events, but nothing is written to the database.
        /// </summary>
        public static bool SaveLock = false;

        private const string DateFormat = "dd.MM.yyyy";
        /// <summary>
        /// Fills OrgList with the default for every managed key; only keys added here get a
        /// Setting, so a key missing here makes GetSetting throw KeyNotFoundException. Each key
        /// must be added once, because Dictionary.Add throws on duplicates.
        /// </summary>
        private async Task InitOrgList()
        {
            OrgList.Add(RichSetting.ProgramBehaviorConfirmClosing, "True");

            OrgList.Add(RichSetting.ProgramBehaviorConfirmDataUpdate, "0");
            // Fallback start for DataUpdateHistoryFromDate: the current day minus six months,
            // formatted dd.MM.yyyy, used unless the server gives a TermineAb date.
            var monthAgo = DateTime.Now.AddMonths(-6).ToString(DateFormat);
            try
            {
                var serverInfo = await RimHttpClientProvider.GetClient().GetServerInformation();
                var termineAb = serverInfo?.TermineAb;
                if (termineAb != null)
                {
                    // A TermineAb date from the server replaces the six-month fallback, in the
                    // same dd.MM.yyyy format.
                    monthAgo = ((DateTime)termineAb).ToString(DateFormat);
                }
            }
            catch (Exception e)
            {
                // A failed server call is logged as a warning and does not abort construction; the
                // six-month fallback stays.
                Logging.LogException($"Fehler beim Auslesen der Einstellung \"termineAb\" vom RIM", Logging.LogLevel.Warn, e, true);
            }

            OrgList.Add(RichSetting.DataUpdateHistoryFromDate, monthAgo);

            OrgList.Add(RichSetting.TermineWochenVoraus, "8");

            OrgList.Add(RichSetting.FrontpageProtocolsCount, "5");
            OrgList.Add(RichSetting.InitialiseTopExtensionsFolded, "True");
            OrgList.Add(RichSetting.DontDisplayPapersPackage, "ask");

            OrgList.Add(RichSetting.DocumentCollectionCriticalSize, "102400");
            OrgList.Add(RichSetting.DocumentCollectionMaxSize, "5120");

            OrgList.Add(RichSetting.DocumentInitialZoom, "100");
            OrgList.Add(RichSetting.DocumentBookmarksPosition, "right");
            OrgList.Add(RichSetting.DocumentBookmarksWidth, "200");
            OrgList.Add(RichSetting.DocumentSideNoteVisible, "False");
            OrgList.Add(RichSetting.DocumentThumbnailsEnabled, "True");

            OrgList.Add(RichSetting.AttachmentsInVorlage, "False");

            OrgList.Add(RichSetting.NewInformationsSortOrder, "AktualisiertDESC");
            OrgList.Add(RichSetting.NewInformationsWeeksCount, "2");

            OrgList.Add(RichSetting.AlertedLargeDocumentCollection, "0");

            OrgList.Add(RichSetting.ProcessVolltextIndexOnce, "False");

            OrgList.Add(RichSetting.DownloadMissingVorgaengeOnce, "False");

            OrgList.Add(RichSetting.TermineFilterNurEigene, "0");
            OrgList.Add(RichSetting.TermineFilterGremium, Defaults[RichSetting.TermineFilterGremium]);
            OrgList.Add(RichSetting.TermineFilterSonstige, Defaults[RichSetting.TermineFilterSonstige]);
            OrgList.Add(RichSetting.TermineFilterFraktionen, Defaults[RichSetting.TermineFilterFraktionen]);

            OrgList.Add(RichSetting.AkteShow, Defaults[RichSetting.AkteShow]);
            OrgList.Add(RichSetting.AkteInPapers, Defaults[RichSetting.AkteInPapers]);

            OrgList.Add(RichSetting.NotizenUebersichtChannelCount, Defaults[RichSetting.NotizenUebersichtChannelCount]);
        }

        /// <summary>
        /// Default value per key, built once per instance; Save compares current values against it
        /// to decide whether a row is kept or deleted.
        /// </summary>
        private readonly Dictionary<RichSetting, string> OrgList = new Dictionary<RichSetting, string>();

        /// <summary>
        /// Current value per key; holds exactly the keys of OrgList.
        /// </summary>
        private readonly Dictionary<RichSetting, Setting> List = new Dictionary<RichSetting, Setting>();

        /// <summary>
        /// A null list means the stored preferences are read from the database, keyed by
        /// Bezeichnung (the enum name) with Einstellung as value; RestoreDefaults passes an empty
        /// list so every key takes its default.
        /// </summary>
        private SettingsManager(Dictionary<string, string> list = null)
        {
            if (list == null)
            {
                try
                {
                    using (var db = RichDbContextProvider.CreateContext())
                        list = db.RichPreferences.ToDictionary(p => p.Bezeichnung, p => p.Einstellung);
                }
                catch (Exception)
                {
                    // If the database cannot be read, every setting starts from its default.
                    list = new Dictionary<string, string>();
                }
            }

            
            // InitOrgList is asynchronous but a constructor cannot await, so it runs on a pool
            // thread and the constructor blocks until OrgList and List are filled; an exception
            // escaping it surfaces from Wait as an AggregateException.
            Task.Run(async () =>
            {
                await InitOrgList();
                foreach (var item in OrgList)
                {
                    Add(list, item.Key, item.Value);
                }
            }).Wait();
        }

        private void Add(Dictionary<string, string> list, RichSetting key, string defaultValue)
        {
            // A stored value is looked up by the key's enum name; for example, a row named
            // TermineWochenVoraus with "12" overrides the default "8". The Setting constructor
            // sets the value directly, so no Save or change event happens while loading.
            var setting = list.Keys.Contains(key.ToString()) ? new Setting(key, list[key.ToString()]) : new Setting(key, defaultValue);

            List.Add(key, setting);
        }

        private static SettingsManager _Instance = null;
        /// <summary>
        /// Builds the instance on first access, which reads the database and may contact the
        /// server.
        /// </summary>
        private static SettingsManager Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new SettingsManager();
                return _Instance;
            }
        }

        /// <summary>
        /// Writes every setting in one database context and one SaveChanges call; the lock on the
        /// instance serialises concurrent Save calls.
        /// </summary>
        public static void Save()
        {
            if (SettingsManager.SaveLock)
                return;
            var manager = Instance;
            lock (manager)
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    foreach (var item in manager.List)
                    {
                        RichPreference pref = db.RichPreferences.SingleOrDefault(p => p.Bezeichnung == item.Key.ToString());

                        // A value equal to its default has no row (an existing one is removed).
                        // DataUpdateHistoryFromDate is exempt: its default is recomputed from the
                        // current date or server at each construction, so it is always stored.
                        if (item.Key != RichSetting.DataUpdateHistoryFromDate && item.Value.Value == manager.OrgList[item.Key])
                        {
                            if (pref != null)
                                db.RichPreferences.Remove(pref);
                        }
                        else if (pref == null)
                        {
                            pref = new RichPreference()
                            {
                                Bezeichnung = item.Key.ToString(),
                                Einstellung = item.Value.Value
                            };
                            db.RichPreferences.Add(pref);
                        }
                        else
                            pref.Einstellung = item.Value.Value;
                    }
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Rebuilds the instance from the database, dropping any unsaved in-memory state.
        /// </summary>
        public static void Reload()
        {
            _Instance = new SettingsManager();
        }

        public static void RestoreDefaults()
        {
            // All settings take their defaults in memory; database rows stay until the next Save,
            // which then deletes every row whose setting still equals its default.
            _Instance = new SettingsManager(new Dictionary<string, string>());
        }

        public static Setting GetSetting(RichSetting key)
        {
            // Throws KeyNotFoundException for a key without a default in InitOrgList.
            return Instance.List[key];
        }

        public static void SetBoolean(RichSetting key, bool? value)
        {
            // Stores "-1" for true and "0" for false; value must not be null, as value.Value
            // throws InvalidOperationException on null. Like every setter here, this triggers
            // Save.
            GetSetting(key).Value = value.Value ? "-1" : "0";
        }

        public static void SetInteger(RichSetting key, int value)
        {
            GetSetting(key).Value = value.ToString();
        }

        public static void SetDouble(RichSetting key, double value)
        {
            GetSetting(key).Value = value.ToString();
        }

        public static void SetValue(RichSetting key, string value)
        {
            GetSetting(key).Value = value;
        }

        public static bool GetBoolean(RichSetting key)
        {
            return GetValue(key).ParseBoolean();
        }

        public static int GetInteger(RichSetting key)
        {
            // Throws FormatException if the stored text is not an integer, for example a value
            // edited in the database.
            return int.Parse(GetValue(key));
        }

        public static double GetDouble(RichSetting key)
        {
            // Parses with the current culture, the same culture SetDouble uses for ToString.
            return double.Parse(GetValue(key));
        }

        public static string GetValue(RichSetting key)
        {
            return GetSetting(key).Value;
        }
        /// <summary>
        /// Only clears the instance; the next access reloads it from the database.
        /// </summary>
        public static void Reset()
        {
            _Instance = null;
        }
    }

    /// <summary>
    /// One named value; every assignment to Value persists the whole manager.
    /// </summary>
    public class Setting
    {
        public RichSetting Key { get; set; }
        private string _Value;
        public string Value
        {
            get
            {
                return _Value;
            }

            // Save runs on every assignment, even when the value is unchanged; the change event is
            // raised only when the text differs, and only after Save.
            set
            {
                var changed = this._Value != value;
                this._Value = value;
                SettingsManager.Save();
                if (changed)
                    Broadcaster.Raise_RichSettingChanged(Key);
            }
        }

        public Setting(RichSetting key, string value)
        {
            this.Key = key;
            this._Value = value;
        }
    }
}
