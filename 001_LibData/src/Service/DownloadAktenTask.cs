/*
 * Pulls changed file records from the remote client since the last stored sync time and applies
 * them to the local database. Each record is grouped by its Typherkunft value and Idherkunft key,
 * then attached to a matching Termin, Top or Vorgang. For each record it is either deleted,
 * updated in place or created. The links between a media row and its Koerperschaften are rebuilt
 * from Sharedto. After a successful save, a CheckDocuments task is queued and the sync time is
 * advanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models.Frakte;

namespace LibData.Service
{
    /// <summary>
    /// A task run through the inherited Process entry point; the constructor only forwards its
    /// arguments to ATask.
    /// </summary>
    public class DownloadAktenTask : ATask
    {
        public DownloadAktenTask(IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
        }

        /// <summary>
        /// Does nothing unless the "akte" setting is on. Any non-web exception is logged and
        /// swallowed, so nothing after the failing step runs and the stored sync time stays where
        /// it was.
        /// </summary>
        public override async Task Process()
        {
            try
            {
                if (!UserSettings.ReadBool("akte", false))
                {
                    return;
                }

                // When no sync time is stored, the 01.01.1970 default makes the first run request
                // everything.
                var lastUpdate = UserSettings.ReadDateTime("LastUpdateAkten", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                // Going back one day makes consecutive requests overlap. For example, a stored
                // time of the 10th at 08:00 asks for changes since the 9th at 08:00. Records seen
                // twice just go through the update branch again.
                lastUpdate = lastUpdate.AddDays(-1);
                // Taken before the request, so changes made on the server while this run is busy
                // fall inside the next window.
                var currentDate = DateTime.Now;
                
                var json = await RimClient.GetAkten(lastUpdate);
                // With no records the method returns early, so the stored time is not advanced and
                // no CheckDocuments task is queued.
                if (json.Count < 1)
                {
                    return;
                }
                
                // Three buckets keyed by Idherkunft, one per Typherkunft value handled below.
                // Records with any other Typherkunft are dropped silently.
                var jhs = new Dictionary<int, List<GetAktenModel>>();
                var tops = new Dictionary<int, List<GetAktenModel>>();
                var vorgaenge = new Dictionary<int, List<GetAktenModel>>();
                
                foreach (var akte in json)
                {
                    if (akte.Typherkunft == 100)
                    {
                        if (jhs.TryGetValue(akte.Idherkunft, out var akten))
                        {
                            akten.Add(akte);
                        }
                        else
                        {
                            jhs.Add(akte.Idherkunft, new List<GetAktenModel>{akte});
                        }
                    }
                    else if (akte.Typherkunft == 200)
                    {
                        if (tops.TryGetValue(akte.Idherkunft, out var akten))
                        {
                            akten.Add(akte);
                        }
                        else
                        {
                            tops.Add(akte.Idherkunft, new List<GetAktenModel>{akte});
                        }
                    }
                    else if (akte.Typherkunft == 505)
                    {
                        if (vorgaenge.TryGetValue(akte.Idherkunft, out var akten))
                        {
                            akten.Add(akte);
                        }
                        else
                        {
                            vorgaenge.Add(akte.Idherkunft, new List<GetAktenModel>{akte});
                        }
                    }
                }
                
                // All creates and updates share this one context and are written by the single
                // SaveChanges at the end. Deletions go through DeleteAkte, which uses its own
                // context.
                using (var richContext = RichDbContextProvider.CreateContext())
                {
                    if (jhs.Count > 0)
                    {
                        foreach (var entry in jhs)
                        {
                            // Termine are matched on Id, Tops on Idsitzung and Vorgaenge on Idtop.
                            // If no parent matches, every record in that bucket is skipped,
                            // deletions included. More than one match makes SingleOrDefault throw,
                            // which aborts the whole run.
                            var termin = richContext.Termine.Include(t => t.Akten).SingleOrDefault(t => t.Id == entry.Key);
                            if (termin != null)
                            {
                                foreach (var akte in entry.Value)
                                {
                                    // A set Geloeschtam marks a deletion. DeleteAkte saves at once
                                    // in a separate context, so the deletion stays even if the
                                    // later SaveChanges fails.
                                    if (akte.Geloeschtam != null)
                                    {
                                        DeleteAkte(akte);
                                        continue;
                                    }
                                    // Only media rows with Typ "RIM" are matched to remote
                                    // records, so rows of other types that share an Id are left
                                    // untouched.
                                    var media = richContext.Medias.Include(m => m.MediaKoerperschaften).SingleOrDefault(m => m.Id == akte.Id && m.Typ == "RIM");
                                    if (media != null)
                                    {
                                        media.Update(akte);
                                        
                                        // The Koerperschaft ids are copied into an array before
                                        // the collections are changed, so the query below can use
                                        // them as a fixed list.
                                        var mediaids = media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).ToArray();
                                        
                                        // The link rows are removed from each linked
                                        // Koerperschaft's collection as well as from the media.
                                        // This keeps both navigation sides consistent before the
                                        // links are rebuilt.
                                        foreach (var koerperschaft in richContext.Koerperschaften.Include(k => k.MediaKoerperschaften).Where(k => mediaids.Contains(k.Id)))
                                        {
                                            koerperschaft.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == media.MediaId);
                                        }
                                        
                                        // Every old link is dropped and the list is rebuilt from
                                        // scratch. A null Sharedto therefore leaves the media
                                        // shared with no Koerperschaft.
                                        media.MediaKoerperschaften.Clear();
                                        if (akte.Sharedto != null)
                                        {
                                            // Only ids in Sharedto that exist as Koerperschaften
                                            // produce links. Unknown ids are ignored.
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }
                                    }
                                    else
                                    {
                                        // New media is reachable only by being added to the
                                        // parent's Akten below. An existing media row is updated
                                        // but not moved to a different parent.
                                        media = new Media(akte);
                                        if (akte.Sharedto != null)
                                        {
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }

                                        // Adding the new media to the tracked parent's collection
                                        // is what makes the final SaveChanges insert it.
                                        termin.Akten.Add(media);
                                    }
                                }
                            }
                        }
                    }
                    if (tops.Count > 0)
                    {
                        foreach (var entry in tops)
                        {
                            // Same procedure as for Termine, but the parent is found by Idsitzung
                            // instead of Id.
                            var top = richContext.Tops.Include(t => t.Akten).SingleOrDefault(t => t.Idsitzung == entry.Key);
                            if (top != null)
                            {
                                foreach (var akte in entry.Value)
                                {
                                    if (akte.Geloeschtam != null)
                                    {
                                        DeleteAkte(akte);
                                        continue;
                                    }
                                    var media = richContext.Medias.Include(m => m.MediaKoerperschaften).SingleOrDefault(m => m.Id == akte.Id && m.Typ == "RIM");
                                    if (media != null)
                                    {
                                        media.Update(akte);
                                        
                                        var mediaids = media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).ToArray();
                                        
                                        foreach (var koerperschaft in richContext.Koerperschaften.Include(k => k.MediaKoerperschaften).Where(k => mediaids.Contains(k.Id)))
                                        {
                                            koerperschaft.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == media.MediaId);
                                        }
                                        
                                        media.MediaKoerperschaften.Clear();
                                        if (akte.Sharedto != null)
                                        {
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }
                                    }
                                    else
                                    {
                                        media = new Media(akte);
                                        if (akte.Sharedto != null)
                                        {
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }

                                        top.Akten.Add(media);
                                    }
                                }
                            }
                        }
                    }
                    if (vorgaenge.Count > 0)
                    {
                        foreach (var entry in vorgaenge)
                        {
                            // Same procedure again, with the Vorgang found by Idtop.
                            var v = richContext.Vorgaenge.Include(t => t.Akten).SingleOrDefault(t => t.Idtop == entry.Key);
                            if (v != null)
                            {
                                foreach (var akte in entry.Value)
                                {
                                    if (akte.Geloeschtam != null)
                                    {
                                        DeleteAkte(akte);
                                        continue;
                                    }
                                    var media = richContext.Medias.Include(m => m.MediaKoerperschaften).SingleOrDefault(m => m.Id == akte.Id && m.Typ == "RIM");
                                    if (media != null)
                                    {
                                        media.Update(akte);
                                        
                                        var mediaids = media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).ToArray();
                                        
                                        foreach (var koerperschaft in richContext.Koerperschaften.Include(k => k.MediaKoerperschaften).Where(k => mediaids.Contains(k.Id)))
                                        {
                                            koerperschaft.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == media.MediaId);
                                        }
                                        
                                        media.MediaKoerperschaften.Clear();

                                        if (akte.Sharedto != null)
                                        {
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }
                                    }
                                    else
                                    {
                                        media = new Media(akte);
                                        if (akte.Sharedto != null)
                                        {
                                            media.MediaKoerperschaften.AddRange(richContext.Koerperschaften.Where(k => akte.Sharedto.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, media)));
                                        }

                                        v.Akten.Add(media);
                                    }
                                }
                            }
                        }
                    }

                    // One save for all three buckets. If it throws, the general handler logs the
                    // error, and neither the CheckDocuments task nor the new sync time is
                    // recorded.
                    richContext.SaveChanges();

                }
                // Queued only after the save has succeeded, so the follow-up check sees the new
                // and updated media rows.
                TasksManager.AddTask(TasksManager.TaskType.CheckDocuments);
                // The time captured before the request is written last, which makes a failed run
                // repeat the same window next time.
                UserSettings.Write("LastUpdateAkten", currentDate);
            } catch (WebException e)
            {
                // Network failures are passed on to the caller instead of being logged here,
                // unlike every other exception.
                throw e;
            } catch (Exception e)
            {
                // Errors are logged with only their message and then swallowed, so the caller sees
                // the run as finished.
                RichLogging.Write("Fehler beim Abgleich der Akten: " + e.Message, false);
            }
        }

        /// <summary>
        /// Removes the media row with Typ "RIM" matching the record's Id, together with its
        /// Koerperschaft links, and then tries to delete its stored file. The file deletion is
        /// attempted even when no row was found.
        /// </summary>
        private void DeleteAkte(GetAktenModel akte)
        {
            // Uses a fresh context that is disposed right after its own SaveChanges, independent
            // of the context held by Process.
            using (var richContext = Dependencies.RichDbContextProvider.CreateContext())
            {
                var media = richContext.Medias.Include(m => m.MediaKoerperschaften).SingleOrDefault(m => m.Id == akte.Id && m.Typ == "RIM");
                if (media != null)
                {
                    // The links are unhooked from both sides before the media is removed, the same
                    // way as in the update path of Process.
                    var mediaids = media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).ToArray();
                                        
                    foreach (var koerperschaft in richContext.Koerperschaften.Include(k => k.MediaKoerperschaften).Where(k => mediaids.Contains(k.Id)))
                    {
                        koerperschaft.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == media.MediaId);
                    }
                    
                    media.MediaKoerperschaften.Clear();

                    richContext.Medias.Remove(media);
                    // Saves immediately, so the row is gone before Process reaches its own
                    // SaveChanges.
                    richContext.SaveChanges();
                }
            }

            try
            {
                // The path comes from the type "RIM" and the record Id. A failure here does not
                // undo the row removal above.
                Dependencies.Filesystem.File.Delete(Utils.GetMediaPath("RIM", akte.Id, true));
            }
            catch
            {
                // A failed file delete only produces a warning, so Process carries on with the
                // next record.
                Dependencies.LoggingAdapter.Warn("Datei (Akte) konnte nicht gelöscht werden. Typ: 'RIM', ID: " + akte.Id);
            }
        }
    }
}
