/*
 * Pulls Vorgaenge from the server for the given IdTops and IdSitzungs, ten ids per list per
 * request, and mirrors them into the local database. Each returned model either resets and updates
 * the matching Vorgang or creates a new one. Its Vorlage, Niederschrift, Genehmigungsvermerk,
 * supplementary and corresponding Vorlagen, Beratungsfolge and Beschluss are then rebuilt,
 * matching Tops are pointed at it, and DownloadMedia tasks are queued for media not yet queued.
 * Session ids that got no answer receive a placeholder Vorgang. WebException is rethrown; any
 * other error stops the run and is only logged.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class DownloadVorgangTask : ATask
    {
        public readonly List<int> IdTops;
        public readonly List<int> IdSitzungs;
        public DownloadVorgangTask(List<int> idTops, List<int> idSitzungs, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
            this.IdTops = idTops;
            this.IdSitzungs = idSitzungs;
        }

        public DownloadVorgangTask(List<int> idTops, List<int> idSitzungs, IDependencyContainer dependencies) : base(dependencies)
        {
            this.IdTops = idTops;
            this.IdSitzungs = idSitzungs;
        }

        public override async Task Process()
        {
            try
            {
                // Both lists are paged with the same offset up to the longer length. For example,
                // 25 tops and 3 sessions give batches at 0, 10 and 20, and the session part is
                // empty after the first batch.
                var count = IdTops.Count > IdSitzungs.Count ? IdTops.Count : IdSitzungs.Count;
                using (var db = RichDbContextProvider.CreateContext())
                {
                    // One context serves every batch, so entities loaded or changed earlier stay
                    // tracked across requests.
                    for (var batch = 0; batch < count; batch += 10)
                    {
                        var idTops = IdTops.Skip(batch).Take(10).ToList();
                        var idSitzungs = IdSitzungs.Skip(batch).Take(10).ToList();
                        var vorgaenge = await RimClient.GetVorgang(idTops, idSitzungs);

                        var mediasToDownload = new List<Media>();
                        foreach (var model in vorgaenge)
                        {
                            // A model with IdTop is matched on Idtop, otherwise on Idsitzung.
                            // Duplicates make SingleOrDefault throw, which ends in the general
                            // catch.
                            var vorgang = db.Vorgaenge
                                .Include(v => v.Vorlagen)
                                .Include(v => v.Beratungsfolge)
                                .Include(v => v.Genehmigungsvermerk)
                                .ThenInclude(g => g.Beschluss)
                                .SingleOrDefault(v => model.IdTop != null ? v.Idtop == model.IdTop : v.Idsitzung == model.IdSitzung);

                            if (vorgang != null)
                            {
                                vorgang.Update(model);
                                // An existing Vorgang is emptied before it is rebuilt. Its
                                // Vorlagen links are dropped, each Beratung's Beschluss media row
                                // is deleted, and the Beratungen are removed, so only the server
                                // model decides the new content.
                                vorgang.Vorlagen.Clear();
                                foreach (var beratung in vorgang.Beratungsfolge)
                                {
                                    if (beratung.Beschluss != null)
                                    {
                                        db.Medias.Remove(beratung.Beschluss);
                                        // The Beschluss is detached and saved away before its
                                        // Beratung is removed further down.
                                        beratung.Beschluss = null;
                                        db.SaveChanges();
                                    }
                                }
                                db.Beratungen.RemoveRange(vorgang.Beratungsfolge.ToList());
                                vorgang.Beratungsfolge.Clear();
                            }
                            else
                            {
                                vorgang = new Vorgang(model);
                                db.Vorgaenge.Add(vorgang);
                            }
                            // Each CreateOrUpdateFromModel call gets mediasToDownload. Its entries
                            // with Id > 0 are queued for download at the end of this model.
                            vorgang.Vorlage = Media.CreateOrUpdateFromModel(db, model.Vorlage, mediasToDownload);
                            vorgang.Idvorlage = vorgang.Vorlage?.MediaId;
                            db.SaveChanges();
                            vorgang.Niederschrift = Media.CreateOrUpdateFromModel(db, model.Niederschrift, mediasToDownload);
                            vorgang.Genehmigungsvermerk = Genehmigungsvermerk.CreateOrUpateFromModel(db, model.Genehmigungsvermerk, mediasToDownload);
                            db.SaveChanges();
                            if (model.Ergaenzendevorlage != null)
                            {
                                // Ergaenzendevorlage links get type 0 and Korrespondierendevorlage
                                // links type 1, each numbered from 0 in server order. For example,
                                // two supplementary and one corresponding give (0,0), (0,1),
                                // (1,0).
                                var sort = 0;
                                vorgang.Vorlagen.AddRange(model.Ergaenzendevorlage.Select(e => new VorgangMedia(vorgang, Media.CreateOrUpdateFromModel(db, e, mediasToDownload), 0, sort++)));
                            }
                            db.SaveChanges();
                            if (model.Korrespondierendevorlage != null)
                            {
                                var sort = 0;
                                vorgang.Vorlagen.AddRange(model.Korrespondierendevorlage.Select(k => new VorgangMedia(vorgang, Media.CreateOrUpdateFromModel(db, k, mediasToDownload), 1, sort++)));
                            }
                            db.SaveChanges();

                            // For each linked Vorlage whose Idherkunft equals another Vorgang's
                            // Idtop, this Vorgang's Vorlage is added to that Vorgang's Vorlagen.
                            // It gets the same link type and the next sort index, unless it is
                            // already there.
                            if (vorgang.Vorlage != null)
                            {
                                foreach (var vorgangMedia in vorgang.Vorlagen)
                                {
                                    var reference = db.Vorgaenge
                                        .Include(v => v.Vorlagen)
                                        .ThenInclude(vm => vm.Media)
                                        .SingleOrDefault(v => v.Idtop == vorgangMedia.Media.Idherkunft);
                                    if (reference != null && !reference.Vorlagen.Select(vm => vm.MediaId).Contains(vorgang.Vorlage.MediaId))
                                    {
                                        var sort = reference.Vorlagen.Count;
                                        reference.Vorlagen.Add(new VorgangMedia(reference, vorgang.Vorlage, vorgangMedia.Type, sort));
                                        db.SaveChanges();
                                    }
                                }
                            }

                            if (model.Beratungsfolge != null)
                            {
                                foreach (var m in model.Beratungsfolge)
                                {
                                    var bf = new Beratung(m, vorgang)
                                    {
                                        Beschluss = Media.CreateOrUpdateFromModel(db, m.Beschluss, mediasToDownload)
                                    };
                                    vorgang.Beratungsfolge.Add(bf);
                                }
                            }
                            db.SaveChanges();
                            vorgang.Beschluss = Media.CreateOrUpdateFromModel(db, model.Beschluss, mediasToDownload);
                            vorgang.Idbeschluss = vorgang.Beschluss?.MediaId;
                            db.SaveChanges();

                            // Each Top with the same Idtop, or with the same Idsitzung when Idtop
                            // is null, is pointed at this Vorgang.
                            foreach (var top in db.Tops.Include(t => t.Vorgang).Where(t => vorgang.Idtop != null ? t.Idtop == vorgang.Idtop : t.Idsitzung == vorgang.Idsitzung))
                            {
                                top.Vorgang = vorgang;
                            }
                            db.SaveChanges();

                            // Queued DownloadMedia tasks are read once per model and compared by
                            // their id and typ parameters, so a media already in the queue is not
                            // added again.
                            var downloadTasks = db.RichTasks.Where(t => t.Action == (int)TasksManager.TaskType.DownloadMedia).ToArray();
                            foreach (var media in mediasToDownload.Where(m => m.Id > 0))
                            {
                                if (!downloadTasks.Any(t => TasksManager.GetParameters(t.Parameters)["id"] == media.Id.ToString() && TasksManager.GetParameters(t.Parameters)["typ"] == media.Typ))
                                {
                                    TasksManager.AddTask(TasksManager.TaskType.DownloadMedia, media.Name, new[] { "id=" + media.Id, "typ=" + media.Typ });
                                }
                            }
                        }

                        //auf Uebermittlung im Dokument eingefuegter Vorgaenge reagieren und Platzhalter erstellen
                        var idSitzungsTop = db.Tops.AsNoTracking().Where(t => vorgaenge.Select(v => v.IdTop).Contains(t.Idtop)).Select(t => t.Idsitzung).ToArray();
                        // Sessions covered through a returned Top are excluded, leaving sessions
                        // with no answer at all. For example, batch sessions {5, 7} with a Vorgang
                        // returned only for session 5 and no returned Top in session 7 give a
                        // dummy for session 7.
                        var idSitzungen = idSitzungs.Where(id => !vorgaenge.Select(v => v.IdSitzung).Contains(id)).Where(id => !idSitzungsTop.Contains(id)).ToArray();
                        foreach (var idSitzung in idSitzungen)
                        {
                            // Single needs exactly one Top with this Idsitzung; otherwise the
                            // exception ends the whole run in the general catch.
                            var sitzungsTop = db.Tops.Include(t => t.Vorgang).Single(t => t.Idsitzung == idSitzung);
                            db.Vorgaenge.Remove(sitzungsTop.Vorgang);
                            sitzungsTop.Vorgang = Vorgang.CreateVorgangDummy(sitzungsTop);
                            db.SaveChanges();
                        }
                    }

                }
            }
            catch (System.Net.WebException ex)
            {
                // Network errors reach the caller. Any other exception stops processing and is
                // only logged, so the task still completes normally.
                throw ex;
            }
            catch (Exception e)
            {
                Logging.LogException("Fehler beim Laden der Vorgänge", Logging.LogLevel.Error, e);
            }
        }

    }
}
