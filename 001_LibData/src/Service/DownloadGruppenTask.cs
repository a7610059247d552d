/*
 * Synchronises locally stored groups and their member links with group data fetched from a web
 * service, only for users whose "akte" setting is true. Process requests changes since the stored
 * timestamp, deletes groups the service marks as deleted, then updates or inserts the rest and
 * rebuilds their links to local Koerperschaft records. Web errors propagate to the caller; other
 * errors are logged and swallowed.
 */
using LibData.Tools;
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.classes.zendeno;
using RimHttpClient.Models.Frakte;
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using LibData.zendeNo.DAO;
using Microsoft.EntityFrameworkCore;

namespace LibData.Service
{
    public class DownloadGruppenTask : ATask
    {
        public DownloadGruppenTask(IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        { }

        public override async Task Process()
        {
            try

            {
                if (!UserSettings.ReadBool("akte", false))
                { // Gruppenrecht nur anwaltlichen Nutzern schicken
                    return;
                }


                // A first run falls back to 01.01.1970 and so requests everything; subtracting one
                // day overlaps the previous run's window.
                DateTime LastUpdate = UserSettings.ReadDateTime("LastUpdateGruppen", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm")).AddDays(-1);
                // Captured before the request, so changes arriving during this sync fall inside
                // the next run's window.
                DateTime lastUpdateDate = DateTime.Now;
                
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var data = await RimClient.GetGruppen(LastUpdate);
                    if (data == null)
                    {
                        throw new WebException("Keine Daten vom Webservice");
                    }
                    // Only groups carrying a deletion date are removed below; others are upserted.
                    var wsDeleted = data.Where(gm => gm.Geloeschtam.HasValue).Select(gm => gm.Id).ToArray();
                    
                    foreach (var gruppe in db.Gruppen.Include(g => g.GruppeKoerperschaften).Where(g => wsDeleted.Contains(g.Id)))
                    {
                        // Links are removed from the Koerperschaft side too, so no member keeps a
                        // reference to the group being deleted.
                        foreach (var bzm in db.Koerperschaften.Include(k => k.GruppeKoerperschaften).Where(k => gruppe.GruppeKoerperschaften.Select((gk) => gk.KoerperschaftId).Contains(k.Id)))
                        {
                            bzm.GruppeKoerperschaften.RemoveAll(gk => gk.GruppeId == gruppe.Id);
                        }
                        
                        gruppe.GruppeKoerperschaften.Clear();
                        db.Gruppen.Remove(gruppe);
                    }
                    // Deletions are committed before any update or insert starts.
                    db.SaveChanges();

                    foreach (var model in data.Where(gm => !gm.Geloeschtam.HasValue))
                    {
                        var gruppe =
                            db.Gruppen.Include(g => g.GruppeKoerperschaften)
                                    .SingleOrDefault(g => g.Id == model.Id);

                        // For an existing group, old links are dropped on both sides and rebuilt
                        // from model.Member; member ids without a local Koerperschaft are silently
                        // skipped.
                        if (gruppe != null) {
                            gruppe.Update(model);

                            foreach (var bzm in db.Koerperschaften.Include(k => k.GruppeKoerperschaften).Where(k => gruppe.GruppeKoerperschaften.Select((gk) => gk.KoerperschaftId).Contains(k.Id)))
                            {
                                bzm.GruppeKoerperschaften.RemoveAll(gk => gk.GruppeId == gruppe.Id);
                            }
                            
                            gruppe.GruppeKoerperschaften.Clear();
                            gruppe.GruppeKoerperschaften.AddRange(
                                db.Koerperschaften.Where(k => model.Member.Select(km => km.Id).Contains(k.Id)).Select(k => new GruppeKoerperschaft(k, gruppe))
                            );
                        }
                        else {
                            gruppe = new Gruppe(model);
                            gruppe.GruppeKoerperschaften.AddRange(
                                db.Koerperschaften.Where(k => model.Member.Select(km => km.Id).Contains(k.Id)).Select(k => new GruppeKoerperschaft(k, gruppe))
                            );
                            db.Gruppen.Add(gruppe);
                        }
                    }
                    db.SaveChanges();
                }

                // Written only if no exception occurred, so a failed run retries the same window.
                UserSettings.Write("LastUpdateGruppen", lastUpdateDate);
            }
            catch (WebException webex)
            {
                throw webex;
            }
            catch (Exception ex)
            {
                // Logged without rethrowing, so the task ends normally and the timestamp stays
                // unchanged.
                RichLogging.Write($"Fehler beim Abgleich der Gruppen: {ex.Message}", false);
            }
        }
    }
}
