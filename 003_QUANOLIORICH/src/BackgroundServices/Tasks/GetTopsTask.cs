using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using RimHttpClient.Models;
using RimHttpClient.Models.Top;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Rebuilds one meeting's document lists and agenda items from the server, then queues one
    /// DownloadVorgangTask for its proceedings and a download for each new or changed document.
    /// </summary>
    public class GetTopsTask : TaskBase
    {
        private readonly IMessenger messenger;
        private readonly int idTermin;

        public GetTopsTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            messenger = services.GetRequiredService<IMessenger>();
            // A missing "idTermin" parameter throws here, when the task is constructed.
            idTermin = Convert.ToInt32(parameters["idTermin"]);
        }

        public static RichTask CreateRichTask(int idTermin)
        {
            return new RichTask
            {
                Type = TaskType.GetToTask,
                Parameters = new Dictionary<string, object>() { { "idTermin", idTermin } }
            };
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            try
            {
                using RichDbContextBase db = dbFactory.CreateDbContext();
                // Loaded without tracking and used only for the status text. If the meeting is
                // unknown locally, no status is shown, but the run goes on.
                Termin? t = await db.Termine.AsNoTracking().SingleOrDefaultAsync(t => t.Id == idTermin, cancellationToken);
                if (t != null)
                {
                    messenger.Send(new DataServiceWorkerStatus($"Termin \"{t.Beginn:dd.MM.yyyy} - {t.Gremium}\" wird aktualisiert..."));
                }

                // Each model is applied to the meeting named by its own IdTermin, not necessarily
                // to idTermin.
                List<GetTopsModel> wsTagOrdnung = await rimHttpClient.GetTops(idTermin);
                cancellationToken.ThrowIfCancellationRequested();
                foreach (GetTopsModel model in wsTagOrdnung)
                {
                    List<Media> mediasToDownload = [];
                    // An unknown meeting throws here and ends in the general catch below.
                    Termin termin = await db.Termine.Include(t => t.Tops).ThenInclude(to => to.Vorgang)
                        .Include(t => t.Tops).ThenInclude(to => to.Vorlage)
                        .Include(t => t.Tops).ThenInclude(to => to.Beschluss)
                        .Include(t => t.Einladungen).Include(t => t.Niederschriften)
                        .Include(t => t.Anlagen).Include(t => t.Vorlagen)
                        .Include(t => t.Genehmigungsvermerke)
                        .SingleAsync(t => t.Id == model.IdTermin, CancellationToken.None);

                    // All document lists are cleared and rebuilt from the response, so lists the
                    // server no longer sends end up empty.
                    termin.Einladungen.Clear();
                    // The old minutes and documents are kept before the lists are cleared, so that
                    // documents which were dropped can be found afterwards.
                    Media[] oldNs = termin.Niederschriften.ToArray();
                    termin.Niederschriften.Clear();
                    List<Media> oldVorlagen = termin.Vorlagen.ToList();
                    termin.Vorlagen.Clear();
                    termin.Genehmigungsvermerke.Clear();
                    termin.Anlagen.Clear();

                    termin.Einladungen.AddRange(CreateSorted(db, model.Einladungen, mediasToDownload));
                    termin.Niederschriften.AddRange(CreateSorted(db, model.Niederschriften, mediasToDownload));
                    // Minutes no longer attached to the meeting. Proceedings that point to them
                    // are unlinked further down.
                    oldNs = oldNs.Where(m => !termin.Niederschriften.Contains(m)).ToArray();
                    termin.Anlagen.AddRange(CreateSorted(db, model.Anlagen, mediasToDownload));
                    termin.Vorlagen.AddRange(CreateSorted(db, model.Vorlagen, mediasToDownload));
                    await db.SaveChangesAsync(CancellationToken.None);
                    oldVorlagen = oldVorlagen.Where(m => !termin.Vorlagen.Contains(m)).ToList();

                    if (model.Genehmigungsvermerke != null)
                    {
                        // A null list leaves the approval notes empty, because they were cleared
                        // above.
                        termin.Genehmigungsvermerke.AddRange(model.Genehmigungsvermerke.Select(gm => Genehmigungsvermerk.CreateOrUpateFromModel(db, gm, mediasToDownload)));
                    }
                    await db.SaveChangesAsync(CancellationToken.None);

                    List<int> idTops = [];
                    List<int> idSitzungs = [];
                    if (model.Tops != null)
                    {
                        // Agenda items whose session id is no longer sent are deleted. Their ids
                        // are queued so that the related proceedings are refreshed.
                        foreach (Top toDelete in termin.Tops.Where(t => !model.Tops.Select(to => to.Idsitzung).Contains(t.Idsitzung)).ToArray())
                        {
                            if (toDelete.Idtop.HasValue)
                            {
                                idTops.Add(toDelete.Idtop.Value);
                            }
                            idSitzungs.Add(toDelete.Idsitzung);
                            termin.Tops.Remove(toDelete);
                            db.Remove(toDelete);
                        }

                        int sortierung = 0;
                        foreach (TopModel topModel in model.Tops)
                        {
                            // Looked up across all meetings, not just this one. A match found
                            // under another meeting is updated but is not added to termin.Tops.
                            // More than one match throws.
                            Top? top = await db.Tops.SingleOrDefaultAsync(t => t.Idsitzung == topModel.Idsitzung, CancellationToken.None);
                            if (top != null)
                            {
                                top.Update(topModel, sortierung++);
                            }
                            else
                            {
                                top = Top.CreateTopFromModel(topModel, termin.Id, sortierung++);
                                // A placeholder proceeding is created only if none exists, matched
                                // by Idtop when it is set and otherwise by Idsitzung.
                                if (!db.Vorgaenge.Any(v => top.Idtop != null ? v.Idtop == top.Idtop : v.Idsitzung == (int?)top.Idsitzung))
                                {
                                    top.Vorgang = Vorgang.CreateVorgangDummy(top);
                                }
                                termin.Tops.Add(top);
                            }

                            // A document that was removed from an agenda item is added to
                            // oldVorlagen, so its proceeding is reloaded further down.
                            if (top.Vorlage != null && topModel.Vorlage == null)
                            {
                                oldVorlagen.Add(top.Vorlage);
                            }
                            top.Vorlage = topModel.Vorlage != null ? Media.CreateOrUpdateFromModel(db, topModel.Vorlage, mediasToDownload) : null;
                            top.Idvorlage = top.Vorlage?.MediaId;
                            // Saved per item, so later items and the Vorgang check see this one.
                            await db.SaveChangesAsync(CancellationToken.None);

                            top.Beschluss = topModel.Beschluss != null ? Media.CreateOrUpdateFromModel(db, topModel.Beschluss, mediasToDownload) : null;
                            top.Idbeschluss = top.Beschluss?.MediaId;
                            await db.SaveChangesAsync(CancellationToken.None);
                        }
                    }
                    else
                    {
                        // Without a Tops list, every agenda item of the meeting is deleted.
                        foreach (Top toDelete in termin.Tops.ToArray())
                        {
                            db.Remove(toDelete);
                        }
                    }

                    if (oldNs.Length > 0)
                    {
                        int[] oldNsIds = oldNs.Select(m => m.MediaId).ToArray();
                        // Proceedings that point to minutes no longer attached to the meeting lose
                        // that link.
                        foreach (Vorgang vg in db.Vorgaenge.Where(v => v.Idniederschrift != null && oldNsIds.Contains((int)v.Idniederschrift)))
                        {
                            vg.Niederschrift = null;
                        }
                    }
                    // Dropped documents are queued by their Idherkunft, but only when a proceeding
                    // with that Idtop exists.
                    foreach (int herkunft in oldVorlagen.Select(m => m.Idherkunft).Distinct())
                    {
                        if (db.Vorgaenge.Any(v => v.Idtop == herkunft))
                        {
                            idTops.Add(herkunft);
                        }
                    }

                    await db.SaveChangesAsync(CancellationToken.None);
                    foreach (Top top in termin.Tops)
                    {
                        // With a null Idtop the comparison is false, so the item is queued by
                        // Idsitzung.
                        if (top.Idtop > 0 && top.Vorlage != null)
                        {
                            idTops.Add(top.Idtop.Value);
                        }
                        else
                        {
                            idSitzungs.Add(top.Idsitzung);
                        }
                    }
                    idTops.AddRange(termin.Vorlagen.Select(v => v.Idherkunft));

                    if (idTops.Count > 0 || idSitzungs.Count > 0)
                    {
                        // Distinct removes ids that were added from several of the sources above.
                        richTaskProvider.AddTask(DownloadVorgangTask.CreateRichTask(idTops.Distinct().ToList(), idSitzungs.Distinct().ToList()));
                    }

                    // Only documents with a positive Id that are marked Existiert are downloaded.
                    foreach (Media media in mediasToDownload.Where(m => m.Id > 0 && m.Existiert))
                    {
                        richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(media.Typ, media.Doktyp, media.Id));
                    }
                }
                logger.Information("Tagesordnungen erfolgreich geladen");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim Laden der Tagesordnungen");
                MarkTaskAsFailed();
            }

            MarkTaskAsDone();
        }

        /// <summary>
        /// Same sort key as elsewhere: server value times 1000 plus the position in the list.
        /// </summary>
        private static IEnumerable<Media> CreateSorted(RichDbContextBase db, List<MediaModel>? models, List<Media> mediasToDownload)
        {
            int sortierung = 0;
            foreach (MediaModel model in models ?? [])
            {
                Media media = Media.CreateOrUpdateFromModel(db, model, mediasToDownload);
                // Example: server value 3 at list index 2 gives 3002. The server order is kept,
                // with the list position as a tie-breaker, as long as fewer than 1000 documents
                // share one server value.
                media.Sortierung = model.Sortierung * 1000 + sortierung++;
                yield return media;
            }
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.GetToTask;
        }
    }
}
