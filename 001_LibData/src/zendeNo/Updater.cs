/*
 * Keeps a local Entity Framework Core database in step with a remote server reached through an
 * IRimHttpClient, and queues follow-up work in TasksManager. Run drives one pass: it reads the
 * server information, removes data outside the access period, refreshes Termine, news, Gremien,
 * Fraktionen, Koerperschaften and new-information items, then adds download tasks. Each method
 * opens its own short-lived context from RichDbContextProvider, so no tracked entities are shared
 * between methods. Markers in UserSettings, such as InternetLastChanged, LastUpdateNews and
 * NewsInitialSync, decide which steps run on the next pass. The static CleanDatabase removes
 * media, Tops, Beratungen and log rows that nothing references any more.
 */
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Data.Settings;
using LibData.zendeNo.DAO;
using LibData.Service;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using RimHttpClient.Models.News;
using RimHttpClient.Models.Top;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using static LibData.Service.TasksManager;

namespace LibData.zendeNo
{
    /// <summary>
    /// Holds one injected server client, a Status text that raises StatusChanged on every
    /// assignment, and an IsRunning flag behind a lock so other threads can poll it while Run is
    /// awaiting.
    /// </summary>
    public class Updater
    {
        /// <summary>
        /// Receives the new Status text each time the Status setter runs.
        /// </summary>
        public delegate void StatusChangedEventHandler(string status);
        readonly private object IsRunningLock = new object();
        /// <summary>
        /// The explicit accessors forward to the private delegate field so the Status setter can
        /// raise it with a null-conditional invoke; handlers run in subscription order on the
        /// thread that set Status.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged { add { StatusChangedEvent += value; } remove { StatusChangedEvent -= value; } }
        private StatusChangedEventHandler StatusChangedEvent;

        private string _status;
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                // There is no equality check, so assigning the same text again still notifies
                // every handler.
                _status = value;
                StatusChangedEvent?.Invoke(_status);
            }
        }
        /// <summary>
        /// Set once in the constructor and used by every instance method for all remote reads; the
        /// static methods do not use it.
        /// </summary>
        private readonly RimHttpClient.IRimHttpClient RimClient;
        private bool _IsRunning;

        public bool IsRunning
        {
            get
            {
                // Reads and writes share IsRunningLock, so a reader on another thread sees the
                // latest value Run has set.
                lock (IsRunningLock)
                {
                    return _IsRunning;
                }
            }
            set
            {
                lock (IsRunningLock)
                {
                    _IsRunning = value;
                }
            }
        }

        public Updater(RimHttpClient.IRimHttpClient client)
        {
            this.RimClient = client;
        }

        /// <summary>
        /// Runs one full update pass. IsRunning is true from the first statement to the last, and
        /// the catch-all below means it is reset to false even when a step throws out of the try
        /// block.
        /// </summary>
        public async Task Run()
        {
            IsRunning = true;
            try
            {

                // Server information is fetched first; if this call throws, the catch logs the
                // message and nothing else in the pass runs.
                var serverInformation = await RimClient.GetServerInformation();
                var lastChangedRemote = serverInformation.LastChanged;
                // On a first run the stored value is missing and DateTime.MinValue is compared
                // instead, so the full refresh branch below runs unless the server also reports
                // that value.
                DateTime lastChangedLocal = UserSettings.ReadDateTime("InternetLastChanged", DateTime.MinValue);

                Tools.Logging.Debug("Updater.Run() gestartet.");
                // Awaited before the period check and the merged-user check further down, which
                // read values from the same type.
                await SC.InitUserData(RimClient);

                UserSettings.Write("InternetLastUpdate", serverInformation.LastUpdate);
                Status = "Daten werden geladen...";

                // A one-off "datefrom" config entry overrides the history start: it is parsed as
                // dd.MM.yyyy, raised to 01.01.1970 if earlier, stored, and then removed from the
                // config file so it applies only once. Example: "15.03.1965" is stored as
                // "01.01.1970", while "15.03.2015" is stored unchanged.
                string qDate = SC.ConfigProperty("datefrom", null);
                if (qDate != null)
                {

                    DateTime datefrom = Tools.Utils.ParseDate(qDate, "dd.MM.yyyy");
                    datefrom = datefrom < new DateTime(1970, 1, 1) ? new DateTime(1970, 1, 1) : datefrom;

                    // The value is set with SaveLock raised and written by the explicit Save
                    // afterwards; DeleteDataNotInPeriod uses the same sequence.
                    SettingsManager.SaveLock = true;
                    SettingsManager.SetValue(RichSetting.DataUpdateHistoryFromDate, datefrom.ToString("dd.MM.yyyy"));
                    SettingsManager.SaveLock = false;
                    SettingsManager.Save();
                    SC.DeleteFromConfigFile("datefrom");


                }
                // Pruning runs before any download, so records outside the current access period
                // are gone before fresh data is merged in.
                DeleteDataNotInPeriod(SC.ZugriffVonTmp, SC.ZugriffBisTmp);

                // The incremental news path needs both a minimum server version and a working
                // endpoint probe. Once a probe succeeds the flag is stored, and nothing in this
                // method sets it back to false.
                var incrementalNewsAvailable = SC.CheckMinRIMVersion(SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023);

                if (incrementalNewsAvailable)
                {
                    incrementalNewsAvailable = await IncrementalNewsEndpointAvaiable();
                }


                if (incrementalNewsAvailable)
                {
                    UserSettings.Write("IncrementalNewsAvailable", true);
                }

                // Termine, Gremien, Fraktionen and Koerperschaften are refreshed only when the
                // server's LastChanged differs from the stored value or SC.UserMerged is set. The
                // full news download runs inside this branch only when the incremental path is not
                // in use.
                if (lastChangedLocal != lastChangedRemote || SC.UserMerged)
                {
                    await UpdateTermine();
                    if (!SC.CheckMinRIMVersion(SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023) ||
                        !UserSettings.ReadBool("IncrementalNewsAvailable", false))
                    {
                        await UpdateNews();
                    }
                    await UpdateGremien();
                    await UpdateFraktionen();
                    await UpdateKoerperschaften();
                }

                // UpdateNewInformationItems returns void, so it is not awaited here and its
                // database work can overlap with the steps that follow.
                UpdateNewInformationItems();

                if (SC.CheckMinRIMVersion(SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023) &&
                    UserSettings.ReadBool("IncrementalNewsAvailable", false))
                {
                    // On the first incremental run, InitialNewsSync sends the locally read flags
                    // to the server before any incremental data is merged. If it throws, Run's
                    // catch skips the flag write, and the sync is tried again on the next run.
                    if (!UserSettings.ReadBool("NewsInitialSync", false))
                    {
                        await InitialNewsSync();

                        UserSettings.Write("NewsInitialSync", true);
                    }

                    await UpdateNewsIncremental();
                }

                // These calls only add tasks; nothing in Run waits for the tasks to finish.
                if (SC.ChatIsActive)
                {
                    TasksManager.AddTask(TasksManager.TaskType.DownloadSystemgroups);
                }

                TasksManager.AddTask(TasksManager.TaskType.CheckDocuments);
                TasksManager.AddTask(TasksManager.TaskType.CheckAttachments);

                if (UserSettings.ReadBool("akte", false))
                {
                    TasksManager.AddTask(TasksManager.TaskType.DownloadAkten);
                    TasksManager.AddTask(TasksManager.TaskType.DownloadGruppen);
                }

                if (UserSettings.ReadBool("fraktionsarbeit", false))
                {
                    TasksManager.AddTask(TasksManager.TaskType.DownloadToList, "", new string[] { "id=" + (-1).ToString() });
                }

                // The LastChanged marker is written only when the pass reaches this point. If an
                // earlier awaited step throws out of Run, the old marker stays and the full
                // refresh is tried again on the next run.
                UserSettings.Write("InternetLastChanged", serverInformation.LastChanged);
                UserSettings.Write("LastUpdated", DateTime.Now);

                Tools.Logging.Debug("Updater.Run() beendet.");
            }
            catch (Exception ex)
            {
                Tools.Logging.Error("Updater.Run(): " + ex.Message);
            }

            IsRunning = false;
        }

        /// <summary>
        /// Remove Data that is not in the iRIS period.
        /// </summary>
        public void DeleteDataNotInPeriod(DateTime zugriffVon, DateTime zugriffBis)
        {
            try
            {
                // The period applied last time is kept in UserSettings. Pruning runs only when
                // either bound passed in differs from it, so repeated calls with the same period
                // cost just two setting reads.
                var dtVon = UserSettings.ReadDateTime("RimZugriffVon", default(DateTime));
                var dtBis = UserSettings.ReadDateTime("RimZugriffBis", default(DateTime));

                if (zugriffVon != dtVon || zugriffBis != dtBis)
                {
                    using (var db = RichDbContextProvider.CreateContext())
                    {
                        // A news item is removed when its validity window reaches outside the
                        // period on either side. Example: with a period 01.01.2020–31.12.2024, an
                        // item valid from 01.06.2024 to 30.06.2025 is deleted because GueltigBis
                        // is later than the end.
                        db.NewsItems.RemoveRange(db.NewsItems.Where(n => n.GueltigVon < zugriffVon || n.GueltigBis > zugriffBis));
                        // Termine are chosen by Beginn only. The Include chains load each Top's
                        // Vorgang with its Beratungsfolge, Genehmigungsvermerk and Vorlagen, so
                        // these dependents can be removed explicitly before their parents.
                        foreach (var termin in db.Termine.Include(t => t.Tops)
                            .ThenInclude(to => to.Vorgang).ThenInclude(v => v.Beratungsfolge)
                            .Include(t => t.Tops)
                            .ThenInclude(to => to.Vorgang).ThenInclude(v => v.Genehmigungsvermerk)
                            .Include(t => t.Tops)
                            .ThenInclude(to => to.Vorgang).ThenInclude(v => v.Vorlagen)
                            .Include(t => t.Genehmigungsvermerke)
                            .Include(t => t.Vorlagen)
                            .Where(t => t.Beginn < zugriffVon || t.Beginn > zugriffBis))
                        {
                            termin.Vorlagen.Clear();
                            // Removal goes from child to parent: Beratungen, Genehmigungsvermerk,
                            // the Vorgang's Vorlagen links, the Vorgang, the Top, and last the
                            // Termin. All of it is written by the single SaveChanges after the
                            // loop.
                            foreach (var top in termin.Tops)
                            {

                                var vg = top.Vorgang;
                                // A Top without a Vorgang is removed on its own.
                                if (vg != null)
                                {
                                    db.Beratungen.RemoveRange(vg.Beratungsfolge);
                                    if (vg.Genehmigungsvermerk != null)
                                    {
                                        db.Genehmigungsvermerke.Remove(vg.Genehmigungsvermerk);
                                    }
                                    vg.Vorlagen.Clear();
                                    db.Vorgaenge.Remove(vg);
                                }
                                db.Tops.Remove(top);
                            }
                            db.Termine.Remove(termin);
                        }
                        db.SaveChanges();
                    }
                    // File cleanup runs only after the database save, and only when the period
                    // changed.
                    DeleteUnrefFiles();
                    // The history start moves forward to the new period start when that start is
                    // later, and never moves back. Example: a stored 01.01.2019 with zugriffVon
                    // 01.01.2021 saves "01.01.2021"; with zugriffVon 01.01.2018 the setting is
                    // left as it is.
                    var datefrom = DateTime.Parse(SettingsManager.GetValue(RichSetting.DataUpdateHistoryFromDate));
                    if (zugriffVon.CompareTo(datefrom) > 0)
                    {
                        SettingsManager.SaveLock = true;
                        SettingsManager.SetValue(RichSetting.DataUpdateHistoryFromDate, zugriffVon.ToString("dd.MM.yyyy"));
                        SettingsManager.SaveLock = false;
                        SettingsManager.Save();
                    }

                    // The period is recorded last. If anything above throws, the catch logs it and
                    // the next call with the same period tries the whole pruning again.
                    UserSettings.Write("RimZugriffVon", zugriffVon);
                    UserSettings.Write("RimZugriffBis", zugriffBis);
                }
            }
            catch (Exception cEx)
            {
                Tools.Logging.Error("Fehler beim Löschen von Daten:");
                Tools.Logging.Error(cEx.Message);
                Tools.Logging.Error(cEx.StackTrace);
            }
        }

        /// <summary>
        /// Checks the docs and atts folders against Medias rows of Typ "D" and "A". A failure is
        /// logged as a warning and is not rethrown to DeleteDataNotInPeriod.
        /// </summary>
        private void DeleteUnrefFiles()
        {
            //Dateien löschen?
            try
            {
                DeleteUnrefFilesOfType("D", "docs");
                DeleteUnrefFilesOfType("A", "atts");
            }
            catch (Exception core)
            {
                Tools.Logging.LogException("Fehler beim Löschen unreferenzierter Dateien", Tools.Logging.LogLevel.Warn, core, true);
            }
        }

        /// <summary>
        /// Deletes each file in the direct subfolders of ClientPath/docs/&lt;folder&gt; whose name,
        /// with ".pdfx" removed, is not the Id of a Medias row with the given Typ and ForceUpdate
        /// false. Files lying directly in the folder, and deeper levels, are not visited. Example:
        /// "17/123.pdfx" is kept only if such a row has Id 123. A row with ForceUpdate true does
        /// not keep its file. CleanDatabase also calls this method.
        /// </summary>
        public static void DeleteUnrefFilesOfType(string typ, string folder)
        {
            var serverPath = Path.Combine(SC.ClientPath, "docs", folder);

            DirectoryInfo di = new DirectoryInfo(serverPath);

            string[] medias;
            using (var db = RichDbContextProvider.CreateContext())
            {
                // The ids are read into an array and the context is disposed before the file
                // system is walked, so no context stays open while files are deleted.
                medias = db.Medias.Where(m => m.Typ == typ && m.ForceUpdate == false).Select(m => m.Id.ToString()).ToArray();
            }
            // A missing folder is not treated as an error; nothing is deleted.
            if (di.Exists)
            {
                foreach (var rimDi in di.GetDirectories())
                {
                    foreach (var fi in rimDi.GetFiles())
                    {
                        var id = fi.Name.Replace(".pdfx", "");
                        if (!medias.Contains(id))
                        {
                            fi.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the server's Gremien. Local rows whose Id the server no longer returns are
        /// deleted and saved first; then each returned model updates its matching row or is
        /// inserted. Sortierung is the server Sortierung times 100 plus the model's position in the
        /// response, so equal server values keep the response order. Example: the third model (a =
        /// 2) with Sortierung 4 gets 402.
        /// </summary>
        public async Task UpdateGremien()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var gremien = await RimClient.GetGremien();
                    // The server Id list is used inside the query's Contains, so an empty response
                    // removes every local Gremium.
                    db.Gremien.RemoveRange(db.Gremien.Where(g => !gremien.Select(ge => ge.Id).Contains(g.Id)));
                    db.SaveChanges();
                    var a = 0;
                    foreach (var model in gremien)
                    {

                        // One lookup per model; all updates and inserts in the loop are saved
                        // together after it.
                        var gremium = db.Gremien.SingleOrDefault(g => g.Id == model.Id);
                        if (gremium != null)
                        {
                            gremium.Update(model);
                            // The counter a advances in both branches, so positions count every
                            // model in the response.
                            gremium.Sortierung = model.Sortierung * 100 + a++;
                        }
                        else
                        {
                            gremium = new Gremium(model);
                            gremium.Sortierung = model.Sortierung * 100 + a++;
                            db.Gremien.Add(gremium);
                        }
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception cEx)
            {
                Tools.RichLogging.Write("Fehler beim Aktualisieren der Gremien: " + cEx.Message, false);
            }
        }
        /// <summary>
        /// Uses the same delete-then-upsert steps and the same Sortierung formula as UpdateGremien,
        /// applied to Fraktionen.
        /// </summary>
        public async Task UpdateFraktionen()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var fraktionen = await RimClient.GetFraktionen();
                    db.Fraktionen.RemoveRange(db.Fraktionen.Where(g => !fraktionen.Select(fa => fa.Id).Contains(g.Id)));
                    db.SaveChanges();
                    var a = 0;
                    foreach (var model in fraktionen)
                    {

                        var fraktion = db.Fraktionen.SingleOrDefault(g => g.Id == model.Id);
                        if (fraktion != null)
                        {
                            fraktion.Update(model);
                            fraktion.Sortierung = model.Sortierung * 100 + a++;
                        }
                        else
                        {
                            fraktion = new Fraktion(model);
                            fraktion.Sortierung = model.Sortierung * 100 + a++;
                            db.Fraktionen.Add(fraktion);
                        }
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception cEx)
            {
                Tools.RichLogging.Write("Fehler beim Aktualisieren der Gremien: " + cEx.Message, false);
            }
        }

        /// <summary>
        /// Mirrors Koerperschaften together with their Rights. Koerperschaften missing on the
        /// server are deleted with their Rights, existing ones have all Rights replaced, and new
        /// ones are added. Each server right becomes a Right whose flag is true when its value is
        /// greater than zero: 2 gives true, 0 gives false. Changes are saved per Koerperschaft, so
        /// a failure partway through leaves the earlier ones stored.
        /// </summary>
        public async Task UpdateKoerperschaften()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var koerperschaften = await RimClient.GetKoerperschaften("lastName");
                    // Rights are included so they can be removed explicitly before the
                    // Koerperschaft that owns them.
                    foreach (var koe in db.Koerperschaften.Include(k => k.Rights).Where(k => !koerperschaften.Select(ko => ko.Id).Contains(k.Id)))
                    {
                        db.Rights.RemoveRange(koe.Rights);
                        db.Koerperschaften.Remove(koe);
                    }
                    db.SaveChanges();
                    foreach (var model in koerperschaften)
                    {

                        var koerperschaft = db.Koerperschaften.Include(k => k.Rights).SingleOrDefault(k => k.Id == model.Id);
                        if (koerperschaft != null)
                        {

                            // The old Rights are deleted and saved before the new ones are
                            // attached, so old and new rows are never saved together.
                            db.Rights.RemoveRange(koerperschaft.Rights);
                            db.SaveChanges();
                            // kw is taken again from the server list by Id. Single throws if that
                            // list holds the Id twice, and the catch then ends the whole method.
                            var kw = koerperschaften.Single(ko => ko.Id == koerperschaft.Id);
                            koerperschaft.Update(kw);
                            koerperschaft.Rights.AddRange(kw.Rights.Select(r => new Right(r.Key, r.Value > 0)));


                        }
                        else
                        {
                            koerperschaft = new Koerperschaft(model);
                            koerperschaft.Rights.AddRange(model.Rights.Select(r => new Right(r.Key, r.Value > 0)));
                            db.Koerperschaften.Add(koerperschaft);
                        }
                        db.SaveChanges();
                    }

                }
            }
            catch (Exception cEx)
            {
                Tools.RichLogging.Write("Fehler beim Aktualisieren der Körperschaften: " + cEx.Message, false);
            }
        }

        /// <summary>
        /// Full news download, used when the incremental path is not in use. Categories the server
        /// no longer lists are deleted with their items and each item's Bild and Anlagen media.
        /// Each listed category is updated or added and its item links are emptied. Then every item
        /// the server lists for it is updated or created and attached again, reusing stored Media
        /// rows that match by Id and Typ.
        /// </summary>
        public async Task UpdateNews()
        {
            try
            {
                var kategorien = await RimClient.GetNews();
                using (var db = RichDbContextProvider.CreateContext())
                {
                    // Bild and Anlagen are included so each item's media can be removed together
                    // with the item.
                    foreach (var kategorie in db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen).Where(k => !kategorien.Select(km => km.Id).Contains(k.Id)))
                    {
                        foreach (var item in kategorie.News)
                        {
                            db.Medias.RemoveRange(item.Anlagen);
                            if (item.Bild != null)
                            {
                                db.Medias.Remove(item.Bild);
                            }
                            item.Kategorie = null;
                            db.Remove(item);
                        }
                        db.NewsKategorien.Remove(kategorie);
                        // Each removed category is saved on its own before the next one is
                        // handled.
                        db.SaveChanges();
                    }
                    foreach (var kategorieModel in kategorien)
                    {

                        // The return value of Update is used as the local category. When no row
                        // matches, the chain yields null and a new category is created below.
                        var kategorieLocal = db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen).SingleOrDefault(k => k.Id == kategorieModel.Id)?.Update(kategorieModel);
                        if (kategorieLocal != null)
                        {
                            foreach (var item in kategorieLocal.News)
                            {
                                // Every current item is detached and the collection emptied, so
                                // only the items the server lists now are attached again below.
                                item.Kategorie = null;

                            }
                            kategorieLocal.News.Clear();
                        }
                        else
                        {
                            kategorieLocal = new NewsKategorie(kategorieModel);
                            db.NewsKategorien.Add(kategorieLocal);
                        }

                        db.SaveChanges();

                        foreach (var newsItemModel in kategorieModel.Elemente)
                        {
                            // Items are matched by Id across all categories, so an item the server
                            // moves to another category is reused rather than created again.
                            var newsItemLocal = db.NewsItems.Include(n => n.Bild).Include(n => n.Anlagen).SingleOrDefault(n => n.Id == newsItemModel.Id)?.Update(newsItemModel);

                            if (newsItemLocal == null)
                            {
                                newsItemLocal = new NewsItem(newsItemModel, kategorieLocal);
                            }

                            if (newsItemModel.Bild != null)
                            {
                                // A stored Media with the same Id and Typ is reused; otherwise a
                                // new Media is built from the model, so a media already present is
                                // not added a second time.
                                newsItemLocal.Bild = db.Medias.SingleOrDefault(m => m.Id == newsItemModel.Bild.Id && m.Typ == newsItemModel.Bild.Typ) ?? new DAO.Media(newsItemModel.Bild);
                            }

                            // When the server sends Anlagen as null nothing is removed, while an
                            // empty list removes every local Anlage of the item.
                            var toRemove = newsItemLocal.Anlagen.Where(anlageLocal => newsItemModel.Anlagen != null && !newsItemModel.Anlagen.Select(anlageRemote => anlageRemote.Id).Contains(anlageLocal.Id));
                            foreach (var anlage in toRemove)
                            {
                                db.Remove(anlage);
                            }

                            if (newsItemModel.Anlagen != null)
                            {
                                newsItemLocal.Anlagen.AddRange(newsItemModel.Anlagen.Select(a => db.Medias.SingleOrDefault(m => m.Id == a.Id && m.Typ == a.Typ) ?? new DAO.Media(a)));
                            }
                            kategorieLocal.News.Add(newsItemLocal);
                        }

                        // Saved once per category, after all of its items have been attached.
                        db.SaveChanges();
                    }
                }
                RichLogging.Write("News aktualisiert", true);
            }
            catch (Exception Ex)
            {
                RichLogging.Write("Fehler beim Aktualisieren der News: " + Ex.Message, false);
            }
        }

        /// <summary>
        /// Probes the incremental news endpoint with the current time and discards the result. A
        /// RimException with response code 250 or HTTP status 501 Not Implemented, or any exception
        /// of another type, gives false; a call that returns gives true.
        /// </summary>
        public async Task<bool> IncrementalNewsEndpointAvaiable()
        {
            try
            {
                var newsModel = await RimClient.GetNewsIncremental(DateTime.Now);
            }
            catch (RimException e)
            {
                if ((e.ResponseModel?.Code == 250) ||
                    (e.StatusCode == HttpStatusCode.NotImplemented))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the news changed since the LastUpdateNews marker and merges them. If the local
        /// category Ids differ from the server's, the marker is reset to 01.01.1970 00:00,
        /// everything is fetched again, and local categories the server lacks are deleted with
        /// their items' media. Listed categories and items are then upserted, and items the server
        /// lists as deleted are removed with their media. The marker moves to the server's time
        /// only on the path where the category sets matched.
        /// </summary>
        public async Task UpdateNewsIncremental()
        {
            try
            {
                // On a first run, the default 01.01.1970 00:01 minus the one minute below gives
                // exactly 00:00, the same start the full resync uses. On later runs, the minute of
                // overlap fetches again any change stamped just before the marker.
                var lastChanged = UserSettings.ReadDateTime("LastUpdateNews", Tools.Utils.ParseDate("01.01.1970 00:01", "dd.MM.yyyy HH:mm"));
                lastChanged = lastChanged.AddMinutes(-1);

                var news = await RimClient.GetNewsIncremental(lastChanged);
                bool advanceMarker = false;

                using (var db = RichDbContextProvider.CreateContext())
                {
                    // Both Id lists are sorted and compared as sequences, so order does not matter
                    // but count and duplicates do. Example: local {3,1} and server {1,3} match;
                    // {1,3} and {1,2,3} do not.
                    if (!db.NewsKategorien.Select(k => k.Id).OrderBy(i => i)
                              .SequenceEqual(news.Data.Categories.Select(k => k.Id).OrderBy(i => i)))
                    {
                        // The reset start is written before the fetch. Because advanceMarker stays
                        // false on this path, the next run fetches from this start again and
                        // advances the marker once the categories match.
                        lastChanged = Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm");
                        UserSettings.Write("LastUpdateNews", lastChanged);
                        news = await RimClient.GetNewsIncremental(lastChanged);

                        foreach (var kategorie in db.NewsKategorien.Include(k => k.News)
                                     .ThenInclude(n => n.Bild).Include(k => k.News).ThenInclude(n => n.Anlagen)
                                     .Where(k => !news.Data.Categories.Select(km => km.Id).Contains(k.Id)))
                        {
                            foreach (var item in kategorie.News)
                            {
                                db.Medias.RemoveRange(item.Anlagen);
                                if (item.Bild != null)
                                {
                                    db.Medias.Remove(item.Bild);
                                }

                                item.Kategorie = null;
                                db.Remove(item);
                            }

                            db.NewsKategorien.Remove(kategorie);
                            db.SaveChanges();
                        }
                    }
                    else
                    {
                        // The server's own clock is used for the marker, so the client clock does
                        // not affect which changes are fetched. It is written once all changes
                        // have been saved.
                        advanceMarker = true;
                    }

                    // Unlike UpdateNews, an existing category's items are not detached first;
                    // items missing from this response stay attached, and removals arrive through
                    // the Deleted list below.
                    foreach (var kategorieModel in news.Data.Categories)
                    {
                        var kategorieLocal = db.NewsKategorien.Include(k => k.News).ThenInclude(n => n.Bild)
                            .Include(k => k.News).ThenInclude(n => n.Anlagen)
                            .SingleOrDefault(k => k.Id == kategorieModel.Id)?.Update(kategorieModel);

                        if (kategorieLocal == null)
                        {
                            kategorieLocal = new NewsKategorie(kategorieModel);
                            db.NewsKategorien.Add(kategorieLocal);
                        }

                        // Each category is saved before its items are merged, so a new category is
                        // stored before items are attached to it.
                        db.SaveChanges();

                        foreach (var newsItemModel in kategorieModel.Elemente)
                        {
                            var newsItemLocal = db.NewsItems.Include(n => n.Bild).Include(n => n.Anlagen)
                                .SingleOrDefault(n => n.Id == newsItemModel.Id)?.Update(newsItemModel);

                            if (newsItemLocal == null)
                            {
                                newsItemLocal = new NewsItem(newsItemModel, kategorieLocal);
                            }

                            // Media rows on this path come from DAO.Media.CreateOrUpdateFromModel
                            // instead of the inline lookup UpdateNews uses.
                            if (newsItemModel.Bild != null)
                            {
                                newsItemLocal.Bild =
                                    DAO.Media.CreateOrUpdateFromModel(db, newsItemModel.Bild);
                            }

                            // The removal query is enumerated by the foreach before Anlagen is
                            // cleared. The list is then rebuilt from the server model in its
                            // order, so Anlagen sent as null leave the item with none.
                            var toRemove = newsItemLocal.Anlagen.Where(anlageLocal => newsItemModel.Anlagen != null &&
                                !newsItemModel.Anlagen.Select(anlageRemote => anlageRemote.Id)
                                    .Contains(anlageLocal.Id));
                            foreach (var anlage in toRemove)
                            {
                                db.Remove(anlage);
                            }

                            newsItemLocal.Anlagen.Clear();
                            if (newsItemModel.Anlagen != null)
                            {
                                foreach (var anlage in newsItemModel.Anlagen)
                                {
                                    newsItemLocal.Anlagen.Add(DAO.Media.CreateOrUpdateFromModel(db, anlage));
                                }
                            }

                            kategorieLocal.News.Add(newsItemLocal);
                        }
                    }

                    // Deleted holds news item Ids. Matching items are loaded with their media and
                    // removed; Ids with no local row are ignored.
                    int[] deletedNewsIds = news.Data.Deleted.ToArray();

                    foreach (var item in db.NewsItems
                                 .Include(n => n.Bild)
                                 .Include(n => n.Anlagen)
                                 .Include(n => n.Kategorie)
                                 .Where(n => deletedNewsIds.Contains(n.Id)))
                    {
                        db.Medias.RemoveRange(item.Anlagen);
                        if (item.Bild != null)
                        {
                            db.Medias.Remove(item.Bild);
                        }

                        item.Kategorie = null;
                        db.NewsItems.Remove(item);
                    }

                    // One save covers the items and deletions on this path, and the marker is
                    // written after it, so a failed save leaves the old marker in place.
                    db.SaveChanges();
                    if (advanceMarker)
                    {
                        UserSettings.Write("LastUpdateNews", news.ServerDateTime);
                    }
                }

                RichLogging.Write("News aktualisiert", true);
            }
            catch (Exception Ex)
            {
                RichLogging.Write("Fehler beim Aktualisieren der News: " + Ex.Message, false);
            }
        }

        /// <summary>
        /// Adds a SetNews task with "gelesen=True" for each locally read news item, then processes
        /// only the SetNews tasks before returning. Items are read with AsNoTracking and the
        /// context is closed before tasks are added. Exceptions are not caught here and reach Run.
        /// </summary>
        private async Task InitialNewsSync()
        {
            NewsItem[] readNews;
            using (var db = RichDbContextProvider.CreateContext())
            {
                readNews = db.NewsItems.Where(n => n.Gelesen).AsNoTracking().ToArray();
            }

            foreach (var newsItem in readNews)
            {
                TasksManager.AddTask(TasksManager.TaskType.SetNews, "Initial Sync",
                    new string[] { "id=" + newsItem.Id, "gelesen=" + newsItem.Gelesen });
            }

            await TasksManager.ProcessTasks(TaskType.SetNews);
        }

        /// <summary>
        /// Replaces the whole NewInformationItems table with the server's current list in one
        /// SaveChanges. The fetch happens before RemoveRange, so if it throws the existing rows
        /// stay. Exceptions are caught inside because the method returns void and callers get no
        /// task to observe.
        /// </summary>
        public async void UpdateNewInformationItems()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var newItems = await RimClient.GetNewItems();

                    db.NewInformationItems.RemoveRange(db.NewInformationItems);

                    db.NewInformationItems.AddRange(newItems.Select(n => new NewInformationItem(n)));

                    db.SaveChanges();
                }

                RichLogging.Write("NewItems aktualisiert", true);
            }
            catch (Exception Ex)
            {
                RichLogging.Write("Fehler beim Aktualisieren der NewItems " + Ex.Message, false);
            }
        }

        /// <summary>
        /// Fetches the Termine from the stored history start onward and passes them to the list
        /// overload. An exception from the fetch is not caught here and reaches the caller.
        /// </summary>
        public async Task UpdateTermine()
        {
            DateTime historyStart =
                Utils.ParseDate(SettingsManager.GetValue(RichSetting.DataUpdateHistoryFromDate), "dd.MM.yyyy HH:mm");
            var wsTermine = await RimClient.GetTermine(historyStart);
            await UpdateTermine(wsTermine);
        }

        /// <summary>
        /// Runs the sync on a thread-pool thread through Task.Run. Local Termine missing from the
        /// list are deleted with their Tops. Each listed Termin is updated or inserted; when it is
        /// new, SC.UserMerged is set, or the server's Aktualisiert is later, a task is added to
        /// load its Tops: UpdateTops when it has an Idgremium, DownloadToList when it has an
        /// Idfraktion and fraktionsarbeit is enabled.
        /// </summary>
        public async Task UpdateTermine(List<GetTermineModel> wsTermine)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    using (var db = RichDbContextProvider.CreateContext())
                    {
                        foreach (var termin in db.Termine.Include(t => t.Tops)
                                     .ThenInclude(to => to.Termin).Where(t => !wsTermine.Select(tm => tm.Id).Contains(t.Id)))
                        {
                            foreach (var top in termin.Tops)
                            {
                                // Each Top loses its Termin reference and is removed before its
                                // Termin, and each deleted Termin is saved on its own.
                                top.Termin = null;
                                db.Tops.Remove(top);
                            }

                            termin.Tops.Clear();
                            db.Termine.Remove(termin);
                            db.SaveChanges();
                        }

                        foreach (var model in wsTermine)
                        {
                            bool updateTops = false;
                            var termin = db.Termine.SingleOrDefault(t => t.Id == model.Id);
                            if (termin != null)
                            {
                                // The comparison runs before termin.Update(model), while the local
                                // Aktualisiert still holds the stored value.
                                if (SC.UserMerged ||
                                    termin.Aktualisiert < model.Aktualisiert)
                                {
                                    updateTops = true;
                                }
                                termin.Update(model);
                            }
                            else
                            {
                                termin = new Termin(model);
                                db.Termine.Add(termin);
                                updateTops = true;
                            }
                            // Saved per Termin before any task for it is added.
                            db.SaveChanges();
                            if (updateTops)
                            {
                                // An Idgremium takes precedence: a Termin with both Idgremium and
                                // Idfraktion gets only the UpdateTops task.
                                if (termin.Idgremium.HasValue)
                                {
                                    TasksManager.AddTask(TasksManager.TaskType.UpdateTops,
                                        "UpdateTops: " + termin.GesamteUebersicht, new string[] { "id=" + termin.Id.ToString() });
                                }
                                else if (UserSettings.ReadBool("fraktionsarbeit", false) && updateTops)
                                {
                                    if (termin.Idfraktion.HasValue)
                                    {
                                        TasksManager.AddTask(TasksManager.TaskType.DownloadToList,
                                            "UpdateFrationsTops: " + termin.GesamteUebersicht, new string[] { string.Format("id={0:d}", termin.Id) });
                                    }
                                }
                            }
                        }
                    }
                    RichLogging.Write("Termine abgeglichen", true);
                }
                catch (Exception e)
                {
                    RichLogging.Write("Fehler beim Termineabgleich: " + e.Message, false);
                }
            });
        }

        /// <summary>
        /// Loads the agenda data for one Termin and rebuilds its media lists, Genehmigungsvermerke
        /// and Tops from it, then adds DownloadVorgang and Medium tasks for whatever must be
        /// fetched again or removed. One context serves the whole call. Each returned model is
        /// handled in its own try block, so an exception there is written to the console and the
        /// next model is still processed.
        /// </summary>
        public async Task UpdateTops(int idTermin)
        {
            using (var db = RichDbContextProvider.CreateContext())
            {
                try
                {
                    List<Media> mediasToDownload = new List<Media>();
                    var wsTagOrdnung = await RimClient.GetTops(idTermin);
                    foreach (var model in wsTagOrdnung)
                    {
                        try
                        {
                            // The Termin is looked up by the model's IdTermin rather than by the
                            // idTermin argument.
                            var termin = db.Termine.Include(t => t.Tops).ThenInclude(to => to.Vorgang)
                                .Include(t => t.Tops).ThenInclude(to => to.Vorlage).Include(t => t.Tops).ThenInclude(to => to.Beschluss)
                                .Include(t => t.Einladungen).Include(t => t.Niederschriften)
                                .Include(t => t.Anlagen).Include(t => t.Vorlagen).ThenInclude(tm => tm.Media).ThenInclude(m => m.MediaMedias)
                                .Include(t => t.Genehmigungsvermerke).ThenInclude(g => g.Beschluss).SingleOrDefault(t => t.Id == model.IdTermin);
                            termin.Einladungen.Clear();
                            // The old Niederschriften and Vorlagen media are set aside before the
                            // lists are cleared, so the ones the server dropped can be found after
                            // the rebuild: oldNs to clear Vorgang Niederschrift links, oldVorlagen
                            // to add Vorgang downloads again.
                            var oldNs = termin.Niederschriften.ToArray();
                            termin.Niederschriften.Clear();
                            var oldVorlagen = termin.Vorlagen.Select(vm => vm.Media).ToList();
                            termin.Vorlagen.Clear();
                            termin.Genehmigungsvermerke.Clear();
                            termin.Anlagen.Clear();

                            if (model.Einladungen != null)
                            {
                                // Sortierung is the server Sortierung times 100 plus the index
                                // within this list. Example: two Einladungen that both have server
                                // Sortierung 1 get 100 and 101.
                                int sortierung = 0;
                                foreach (MediaModel eModel in model.Einladungen)
                                {
                                    Media einladung = DAO.Media.CreateOrUpdateFromModel(db, eModel);
                                    einladung.Sortierung = eModel.Sortierung * 100 + sortierung++;
                                    termin.Einladungen.Add(einladung);
                                }
                            }
                            if (model.Niederschriften != null)
                            {
                                int sortierung = 0;
                                foreach (MediaModel nsModel in model.Niederschriften)
                                {
                                    var ns = DAO.Media.CreateOrUpdateFromModel(db, nsModel);
                                    ns.Sortierung = nsModel.Sortierung * 100 + sortierung++;
                                    termin.Niederschriften.Add(ns);
                                }
                            }
                            // Only the Niederschriften the server no longer lists remain in oldNs.
                            oldNs = oldNs.Where(m => !termin.Niederschriften.Contains(m)).ToArray();
                            if (model.Anlagen != null)
                            {
                                int sortierung = 0;
                                foreach (MediaModel aModel in model.Anlagen)
                                {
                                    Media anlage = DAO.Media.CreateOrUpdateFromModel(db, aModel);
                                    anlage.Sortierung = aModel.Sortierung * 100 + sortierung++;
                                    termin.Anlagen.Add(anlage);
                                }
                            }

                            if (model.Vorlagen != null)
                            {
                                int sortierung = 0;
                                foreach (MediaModel aModel in model.Vorlagen)
                                {
                                    Media anlage = DAO.Media.CreateOrUpdateFromModel(db, aModel);
                                    // Vorlagen keep their order through the TerminMedia position
                                    // (0, 1, 2, …) instead of a scaled Sortierung.
                                    termin.Vorlagen.Add(new TerminMedia(termin, anlage, sortierung++));
                                }
                            }
                            db.SaveChanges();
                            // Compared after the save, so Vorlagen the server links again are not
                            // counted as dropped.
                            oldVorlagen = oldVorlagen.Where(m=> !termin.Vorlagen.Select(vm => vm.Media).Contains(m)).ToList();

                            if (model.Genehmigungsvermerke != null)
                            {
                                // mediasToDownload is passed along, and whatever is collected in
                                // it is queued as Medium tasks at the end of this model.
                                termin.Genehmigungsvermerke.AddRange(model.Genehmigungsvermerke.Select(gm => DAO.Genehmigungsvermerk.CreateOrUateFromModel(db, gm, mediasToDownload)));
                            }
                            db.SaveChanges();

                            List<int> updateTops = new List<int>();
                            List<int> updateVorgaenge = new List<int>();
                            if (model.Tops != null)
                            {
                                // Tops whose Idsitzung is missing from the server list are
                                // removed. Their Idsitzung, and their Idtop when set, are recorded
                                // so that the "Lösche Vorgang" DownloadVorgang tasks are added for
                                // them after the loop.
                                foreach (var toDelete in termin.Tops.Where(t => !model.Tops.Select(to => to.Idsitzung).Contains(t.Idsitzung)))
                                {
                                    if (toDelete.Idtop.HasValue)
                                    {
                                        int idTop = toDelete.Idtop.Value;
                                        updateVorgaenge.Add(idTop);
                                    }

                                    int IdSitzung = toDelete.Idsitzung;
                                    updateTops.Add(IdSitzung);
                                    toDelete.Termin = null;
                                    db.Remove(toDelete);
                                }

                                int sortierung = 0;
                                foreach (TopModel topModel in model.Tops)
                                {
                                    // Tops are matched by Idsitzung across all Termine, not only
                                    // within this one.
                                    var top = db.Tops.SingleOrDefault(t => t.Idsitzung == topModel.Idsitzung);
                                    if (top != null)
                                    {
                                        top.Update(topModel, sortierung++);
                                    }
                                    else
                                    {
                                        top = new Top(topModel, termin, sortierung++);
                                        // A new Top gets a dummy Vorgang only when none exists for
                                        // it yet, matched by Idtop when the Top has one and by
                                        // Idsitzung otherwise.
                                        if (!db.Vorgaenge.Any(v => top.Idtop != null ? v.Idtop == top.Idtop : v.Idsitzung == (int?)top.Idsitzung))
                                        {
                                            top.Vorgang = Vorgang.CreateVorgangDummy(top);
                                        }

                                        db.Tops.Add(top);
                                    }

                                    // A Vorlage the server no longer sends for this Top goes into
                                    // oldVorlagen, so its Vorgang download is added again below.
                                    if (top.Vorlage != null && topModel.Vorlage == null)
                                    {
                                        oldVorlagen.Add(top.Vorlage);
                                    }
                                    top.Vorlage = DAO.Media.CreateOrUpdateFromModel(db, topModel.Vorlage, mediasToDownload);
                                    // Idvorlage and Idbeschluss are copied from the assigned
                                    // media, or set to null when none is assigned.
                                    top.Idvorlage = top.Vorlage?.MediaId;
                                    db.SaveChanges();

                                    top.Beschluss = DAO.Media.CreateOrUpdateFromModel(db, topModel.Beschluss, mediasToDownload);
                                    top.Idbeschluss = top.Beschluss?.MediaId;
                                    db.SaveChanges();
                                }
                            }
                            else
                            {
                                // When the server sends no Tops list, every Top of the Termin is
                                // removed and no "Lösche Vorgang" tasks are added for them.
                                foreach (Top toDelete in termin.Tops)
                                {
                                    db.Remove(toDelete);
                                }
                            }

                            if (oldNs.Length > 0)
                            {
                                // Vorgaenge still pointing to a dropped Niederschrift have that
                                // link cleared; the null check in the same condition comes before
                                // the cast.
                                foreach (Vorgang vg in db.Vorgaenge.Where(v => v.Idniederschrift != null && oldNs.Select(m => m.MediaId).Contains((int)v.Idniederschrift)))
                                {
                                    vg.Niederschrift = null;
                                }
                            }
                            // For each distinct Idherkunft of a dropped Vorlage, the Vorgang whose
                            // Idtop equals it gets a DownloadVorgang task for each Vorlage it
                            // holds.
                            foreach (var herkunft in oldVorlagen.Select(m => m.Idherkunft).Distinct())
                            {
                                var vorgang = db.Vorgaenge.Include(v => v.Vorlagen).ThenInclude(vm => vm.Media).SingleOrDefault(v => v.Idtop == herkunft);
                                if (vorgang != null)
                                {
                                    foreach (var vg in vorgang.Vorlagen)
                                    {
                                        TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, "Vorlage neuladen", new string[] { "id=" + vg.Media.Idherkunft.ToString(), "isidtop=1" });
                                    }
                                }
                            }

                            db.SaveChanges();
                            // Each remaining Top gets a DownloadVorgang task: by Idtop with
                            // isidtop=1 when Idtop is positive and a Vorlage is set, otherwise by
                            // Idsitzung, with the label passed through Utils.Substring with a
                            // length of 50.
                            foreach (var top in termin.Tops)
                            {
                                if (top.Idtop > 0 && top.Idtop != null && top.Vorlage != null)
                                {
                                    TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, "Vorgang " + top.Nummer, new string[] { "id=" + top.Idtop, "isidtop=1" });
                                }
                                else
                                {
                                    TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, Utils.Substring("Vorgang " + top.Topnrtext + " (Termin Id: " + termin.Id + ") " + top.Bezeichnung, 50), new string[] { "id=" + top.Idsitzung });
                                }
                            }

                            //Vorgänge löschen:
                            foreach (int idSitzung in updateTops)
                            {
                                TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, string.Format("Lösche Vorgang mit Idsitzung {0}", idSitzung), new string[] { "id=" + idSitzung.ToString() });
                            }
                            foreach (var idTop in updateVorgaenge)
                            {
                                TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, string.Format("Lösche Vorgang mit Idtop {0}", idTop), new string[] { "id=" + idTop.ToString(), "isidtop=1" });
                            }

                            // Each Termin Vorlage gets both a Medium task for its file and a
                            // DownloadVorgang task keyed by its Idherkunft.
                            foreach (var vorlage in termin.Vorlagen.Select(vm => vm.Media))
                            {
                                TasksManager.AddTask(TasksManager.TaskType.Medium, vorlage.Name, new string[] { "id=" + vorlage.Id, "typ=" + vorlage.Typ });
                                TasksManager.AddTask(TasksManager.TaskType.DownloadVorgang, "Vorgang " + vorlage.Nummer, new string[] { "id=" + vorlage.Idherkunft, "isidtop=1" });
                            }
                            foreach (var einladung in termin.Einladungen)
                            {
                                TasksManager.AddTask(TasksManager.TaskType.Medium, einladung.Name, new string[] { "id=" + einladung.Id, "typ=" + einladung.Typ });
                            }
                            foreach (var niederschrift in termin.Niederschriften)
                            {
                                TasksManager.AddTask(TasksManager.TaskType.Medium, niederschrift.Name, new string[] { "id=" + niederschrift.Id, "typ=" + niederschrift.Typ });
                            }
                            foreach (var anlage in termin.Anlagen)
                            {
                                TasksManager.AddTask(TasksManager.TaskType.Medium, anlage.Name, new string[] { "id=" + anlage.Id, "typ=" + anlage.Typ });
                            }

                            // Pending Medium tasks (Done is null) are read once. A collected media
                            // with a positive Id is queued only if no pending task already has the
                            // same id and typ parameters.
                            var existing = db.RichTasks.Where(t => t.Action == (int)TasksManager.TaskType.Medium && t.Done == null).ToArray();
                            foreach (var m in mediasToDownload.Where(m => m.Id > 0))
                            {
                                if (!existing.Any(t => GetParameters(t.Parameters)["id"] == m.Id.ToString() && GetParameters(t.Parameters)["typ"] == m.Typ))
                                {
                                    TasksManager.AddTask(TasksManager.TaskType.Medium, m.Name, new string[] { "id=" + m.Id, "typ=" + m.Typ });
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }
                    }

                    RichLogging.Write("Tagesordnungen erfolgreich geladen", true);
                }
                catch (Exception e)
                {
                    RichLogging.Write("Fehler beim Laden der Tagesordnungen: " + e.Message, false);
                }
            }
        }

        /// <summary>
        /// Removes data nothing refers to, using one context. It collects every MediaId referenced
        /// by Termin lists, Akten, Vorgang and Top links, MediaMedias of Vorlagen and Beschluss
        /// media, news images and Anlagen, Genehmigungsvermerke and Beratungen. Media outside that
        /// set are removed with a matching Volltextindex entry; Tops without a Termin, unreferenced
        /// Beratungen and RichLogs beyond the 20000 highest Ids go too. After one save,
        /// unreferenced files of Typ "RIM" in docs/files are deleted. Errors are logged at Debug
        /// level.
        /// </summary>
        public static void CleanDatabase()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    //nicht angehängte Dateischachtelungen entfernen
                    List<int> existingMediaIds = new List<int>();
                    // Each relation is read in its own query. The ids are only compared later, so
                    // duplicates do no harm until Distinct removes them.
                    foreach (var anlagen in db.Termine.Include(t => t.Anlagen).Select(t => t.Anlagen))
                        existingMediaIds.AddRange(anlagen.Select(m => m.MediaId));
                    foreach (var einladungen in db.Termine.Include(t => t.Einladungen).Select(t => t.Einladungen))
                        existingMediaIds.AddRange(einladungen.Select(m => m.MediaId));
                    foreach (var niederschriften in db.Termine.Include(t => t.Niederschriften).Select(t => t.Niederschriften))
                        existingMediaIds.AddRange(niederschriften.Select(m => m.MediaId));
                    foreach (var vermerke in db.Termine.Include(t => t.Genehmigungsvermerke).Select(t => t.Genehmigungsvermerke))
                        existingMediaIds.AddRange(vermerke.Where(g => g.Idbeschluss != null).Select(g => (int)g.Idbeschluss));

                    foreach (var terminVorlagen in db.Termine.Include(t => t.Vorlagen).ThenInclude(vm => vm.Media).ThenInclude(m => m.MediaMedias).Select(t => t.Vorlagen))
                    {
                        existingMediaIds.AddRange(terminVorlagen.Select(m => m.MediaId));
                        foreach (var m1 in terminVorlagen.Select(vm => vm.Media))
                            existingMediaIds.AddRange(m1.MediaMedias.Select(mm => mm.AnlageId));
                    }

                    foreach (var terminAkten in db.Termine.Include(t => t.Akten).Select(t => t.Akten))
                        existingMediaIds.AddRange(terminAkten.Select(m => m.MediaId));
                    foreach (var topAkten in db.Tops.Include(t => t.Akten).Select(t => t.Akten))
                        existingMediaIds.AddRange(topAkten.Select(m => m.MediaId));

                    foreach (var vorgangAkten in db.Vorgaenge.Include(t => t.Akten).Select(t => t.Akten))
                        existingMediaIds.AddRange(vorgangAkten.Select(m => m.MediaId));

                    foreach (var vorgangVorlagen in db.Vorgaenge.Include(t => t.Vorlagen).ThenInclude(vm => vm.Media).ThenInclude(m => m.MediaMedias).Select(v => v.Vorlagen))
                    {
                        existingMediaIds.AddRange(vorgangVorlagen.Select(m => m.MediaId));
                        foreach (var m1 in vorgangVorlagen.Select(vm => vm.Media))
                            existingMediaIds.AddRange(m1.MediaMedias.Select(mm => mm.AnlageId));
                    }

                    foreach (var newsAnlagen in db.NewsItems.Include(n => n.Anlagen).Select(n => n.Anlagen))
                        existingMediaIds.AddRange(newsAnlagen.Select(m => m.MediaId));

                    // The Union calls form one set query that the database runs, and its ids are
                    // added in a single call.
                    existingMediaIds.AddRange(
                        db.NewsItems.Select(n => n.Bild.MediaId)
                            .Union(db.Vorgaenge.Where(v => v.Idvorlage != null).Select(v => (int)v.Idvorlage))
                            .Union(db.Vorgaenge.Where(v => v.Idbeschluss != null).Select(v => (int)v.Idbeschluss))
                            .Union(db.Vorgaenge.Where(v => v.Idniederschrift != null).Select(v => (int)v.Idniederschrift))
                            .Union(db.Genehmigungsvermerke.Where(g => g.Idbeschluss != null).Select(g => (int)g.Idbeschluss))
                            .Union(db.Tops.Include(t => t.Anlage).Where(t => t.Anlage != null).Select(t => t.Anlage.MediaId))
                            .Union(db.Tops.Where(t => t.Idvorlage != null).Select(t => (int)t.Idvorlage))
                            .Union(db.Tops.Where(t => t.Idbeschluss != null).Select(t => (int)t.Idbeschluss))
                            .Union(db.Beratungen.Where(b => b.Idbeschluss != null).Select(b => (int)b.Idbeschluss))
                    );
                    foreach (var mediaMedias in db.Tops.Include(t => t.Vorlage).ThenInclude(m => m.MediaMedias).Select(t => t.Vorlage.MediaMedias))
                    {
                        existingMediaIds.AddRange(mediaMedias.Select(mm => mm.AnlageId));
                    }
                    foreach (var mediaMedias in db.Tops.Include(t => t.Beschluss).ThenInclude(m => m.MediaMedias).Select(t => t.Beschluss.MediaMedias))
                    {
                        existingMediaIds.AddRange(mediaMedias.Select(mm => mm.AnlageId));
                    }
                    foreach (var mediaMedias in db.Vorgaenge.Include(v => v.Vorlage).ThenInclude(m => m.MediaMedias).Select(v => v.Vorlage.MediaMedias))
                    {
                        existingMediaIds.AddRange(mediaMedias.Select(mm => mm.AnlageId));
                    }
                    foreach (var mediaMedias in db.Vorgaenge.Include(v => v.Beschluss).ThenInclude(m => m.MediaMedias).Select(v => v.Beschluss.MediaMedias))
                    {
                        existingMediaIds.AddRange(mediaMedias.Select(mm => mm.AnlageId));
                    }

                    // Distinct shrinks the list before it is used as the Contains parameter of the
                    // Media query.
                    existingMediaIds = existingMediaIds.Distinct().ToList();

                    foreach (Media media in db.Medias.Include(m => m.MediaMedias).Where(m => !existingMediaIds.Contains(m.MediaId)))
                    {
                        media.MediaMedias.Clear();
                        db.Medias.Remove(media);

                        // The Volltextindex entry is matched by the media's Id and Typ, not by
                        // MediaId.
                        Volltextindex daoVi = db.Volltextindizes.SingleOrDefault(v => v.Id == media.Id && v.Typ == media.Typ);
                        if (daoVi != null)
                        {
                            db.Volltextindizes.Remove(daoVi);
                        }
                    }

                    // A Top counts as orphaned when its Idtermin matches no Termin Id.
                    db.Tops.RemoveRange(db.Tops.Where(to => !db.Termine.Select(t => t.Id).Contains((int)to.Idtermin)));

                    //erledigt bzw. nicht angehängte Beratungen entfernen
                    List<String> referencedBeratungenGUIDs = new List<string>();

                    // A Beratung is kept when its GUID appears in any Vorgang's Beratungsfolge;
                    // all others are removed.
                    foreach (var bl in db.Vorgaenge.Select(v => v.Beratungsfolge))
                    {
                        referencedBeratungenGUIDs.AddRange(bl.Select(b => b.GUID));
                    }

                    db.Beratungen.RemoveRange(db.Beratungen.Where(b => !referencedBeratungenGUIDs.Contains(b.GUID)));

                    //wenn zu viele Logs vorhanden sind, maximal 20.000 zulassen (zum Ausprobieren)
                    const int maxLogs = 20000;
                    var countLogs = db.RichLogs.Count();
                    // Example: with 20500 logs, the 500 with the lowest Ids are removed and 20000
                    // remain.
                    if (countLogs > maxLogs)
                    {
                        db.RichLogs.RemoveRange(db.RichLogs.OrderBy(l => l.Id).Take((countLogs - maxLogs)));
                    }

                    db.SaveChanges();
                    // Runs after SaveChanges, so removed Media rows no longer keep their files.
                    DeleteUnrefFilesOfType("RIM", "files");
                }
            }
            catch (Exception e)
            {
                Tools.Logging.LogException("CleanDatabase", Tools.Logging.LogLevel.Debug, e, true);
            }
        }
    }
}
