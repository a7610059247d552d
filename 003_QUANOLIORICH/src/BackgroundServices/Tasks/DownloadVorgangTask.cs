/*
 * Fetches Vorgang data from the HTTP client for lists of Top and Sitzung ids, in batches of ten,
 * and merges each returned Vorgang into the database. For each Vorgang it links its Vorlage,
 * Niederschrift, Genehmigungsvermerk, supplementary and corresponding Vorlagen, Beratungen and
 * Beschluss, and points the matching Tops at it. It then queues document downloads for the media
 * it collected and sends a VorgangUpdatedMessage. Requested Sitzungen that produced no Vorgang get
 * a dummy Vorgang on their Top. The parameters written by CreateRichTask are read back by the
 * constructor when the task runs.
 */
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using Newtonsoft.Json.Linq;

using RimHttpClient.Models.Vorgang;

using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class DownloadVorgangTask : TaskBase
    {
        private readonly IMessenger messenger;

        /// <summary>
        /// The two id lists are independent and are cut into batches by the same index, so the i-th
        /// batch of one is sent together with the i-th batch of the other.
        /// </summary>
        private readonly List<int> idSitzungs;
        private readonly List<int> idTops;

        /// <summary>
        /// Read back from the stored JSON, each list comes as a JArray; a missing key gives an
        /// empty list.
        /// </summary>
        public DownloadVorgangTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            messenger = services.GetRequiredService<IMessenger>();
            idTops = parameters.TryGetValue("idTops", out object? tops) ? JArray.FromObject(tops).ToObject<List<int>>()! : [];
            idSitzungs = parameters.TryGetValue("idSitzungs", out object? sitzungs) ? JArray.FromObject(sitzungs).ToObject<List<int>>()! : [];
        }

        /// <summary>
        /// Empty lists are not stored in Parameters, so the constructor later falls back to an
        /// empty list for that key.
        /// </summary>
        public static RichTask CreateRichTask(List<int> idTops, List<int> idSitzungs)
        {
            RichTask task = new()
            {
                Type = TaskType.DownloadVorgangTask,
            };

            if (idTops.Count > 0)
            {
                task.Parameters.Add("idTops", idTops);
            }
            if (idSitzungs.Count > 0)
            {
                task.Parameters.Add("idSitzungs", idSitzungs);
            }

            return task;
        }

        public async override Task Run(CancellationToken cancellationToken)
        {
            try
            {
                // Loops over the longer list's length: 25 Top ids and 3 Sitzung ids give count 25
                // and batches at i = 0, 10, 20, sending 10/3, 10/0 and 5/0 ids.
                int count = idTops.Count > idSitzungs.Count ? idTops.Count : idSitzungs.Count;
                using RichDbContextBase db = dbFactory.CreateDbContext();
                for (int i = 0; i < count; i += 10)
                {
                    List<int> idTopsPart = idTops.Skip(i).Take(10).ToList();
                    List<int> idSitzungsPart = idSitzungs.Skip(i).Take(10).ToList();

                    // One request per batch carries both partial lists, and either list may be
                    // empty.
                    List<GetVorgangModel> vorgaenge = await rimHttpClient.GetVorgang(idTopsPart, idSitzungsPart);

                    List<Media> mediasToDownload = [];

                    foreach (GetVorgangModel model in vorgaenge)
                    {
                        // A model with an IdTop is matched by Top, otherwise by Sitzung. If more
                        // than one row matches, SingleOrDefaultAsync throws, and the general catch
                        // below handles it.
                        Vorgang? vorgang = await db.Vorgaenge.SingleOrDefaultAsync(v => model.IdTop != null ? v.Idtop == model.IdTop : v.Idsitzung == model.IdSitzung, cancellationToken);
                        if (vorgang != null)
                        {
                            // exisiting Vorgang: remove all collections to update them
                            vorgang.Update(model);
                            // The Vorlage collections are only cleared, while the Beratungen are
                            // deleted from their set as well, because they are rebuilt from the
                            // model further down.
                            vorgang.ErgaenzendeVorlagen.Clear();
                            vorgang.KorrespondierendeVorlagen.Clear();
                            db.Beratungen.RemoveRange(vorgang.Beratungsfolge);
                            vorgang.Beratungsfolge.Clear();
                        }
                        else
                        {
                            // new Vorgang
                            vorgang = Vorgang.CreateVorgangFromModel(model);
                            db.Vorgaenge.Add(vorgang);
                        }

                        // vorlage
                        if (model.Vorlage != null)
                        {
                            vorgang.Vorlage = Media.CreateOrUpdateFromModel(db, model.Vorlage, mediasToDownload);
                            // Idvorlage follows the Vorlage's MediaId and becomes null if no Media
                            // was returned.
                            vorgang.Idvorlage = vorgang.Vorlage?.MediaId;
                        }

                        // All saves use CancellationToken.None, so a cancellation only takes
                        // effect at the lookup query and never between the partial saves of one
                        // Vorgang.
                        await db.SaveChangesAsync(CancellationToken.None);

                        // niederschrift
                        if (model.Niederschrift != null)
                        {
                            vorgang.Niederschrift = Media.CreateOrUpdateFromModel(db, model.Niederschrift, mediasToDownload);
                        }

                        // genehmigungsvermerk
                        if (model.Genehmigungsvermerk != null)
                        {
                            vorgang.Genehmigungsvermerk = Genehmigungsvermerk.CreateOrUpateFromModel(db, model.Genehmigungsvermerk, mediasToDownload);
                        }

                        await db.SaveChangesAsync(CancellationToken.None);

                        // Ergaenzendevorlage
                        if (model.Ergaenzendevorlage != null)
                        {
                            vorgang.ErgaenzendeVorlagen.AddRange(model.Ergaenzendevorlage.Select(e => Media.CreateOrUpdateFromModel(db, e, mediasToDownload)));
                            // The supplementary media are added to mediasToDownload so that the
                            // download loop at the end also considers them.
                            mediasToDownload.AddRange(vorgang.ErgaenzendeVorlagen);
                        }

                        await db.SaveChangesAsync(CancellationToken.None);

                        // Korrespondierendevorlage
                        if (model.Korrespondierendevorlage != null)
                        {
                            vorgang.KorrespondierendeVorlagen.AddRange(model.Korrespondierendevorlage.Select(e => Media.CreateOrUpdateFromModel(db, e, mediasToDownload)));
                            mediasToDownload.AddRange(vorgang.KorrespondierendeVorlagen);
                        }

                        await db.SaveChangesAsync(CancellationToken.None);

                        // Creates the reverse link: each Vorgang whose Idtop equals a linked
                        // media's Idherkunft receives this Vorgang's Vorlage in the same
                        // collection, unless a Media with that MediaId is already there.
                        if (vorgang.Vorlage != null)
                        {
                            foreach (Media media in vorgang.ErgaenzendeVorlagen)
                            {
                                Vorgang? vorgangParent = await db.Vorgaenge.Include(v => v.ErgaenzendeVorlagen).SingleOrDefaultAsync(v => v.Idtop == media.Idherkunft, CancellationToken.None);
                                if (vorgangParent != null && !vorgangParent.ErgaenzendeVorlagen.Select(m => m.MediaId).Contains(vorgang.Vorlage.MediaId))
                                {
                                    vorgangParent.ErgaenzendeVorlagen.Add(vorgang.Vorlage);
                                    await db.SaveChangesAsync(CancellationToken.None);
                                }

                            }

                            foreach (Media media in vorgang.KorrespondierendeVorlagen)
                            {
                                Vorgang? vorgangParent = await db.Vorgaenge.Include(v => v.KorrespondierendeVorlagen).SingleOrDefaultAsync(v => v.Idtop == media.Idherkunft, CancellationToken.None);
                                if (vorgangParent != null && !vorgangParent.KorrespondierendeVorlagen.Select(m => m.MediaId).Contains(vorgang.Vorlage.MediaId))
                                {
                                    vorgangParent.KorrespondierendeVorlagen.Add(vorgang.Vorlage);
                                    await db.SaveChangesAsync(CancellationToken.None);
                                }
                            }
                        }

                        // beratungsfolge
                        if (model.Beratungsfolge != null)
                        {
                            foreach (BeratungModel beratungModel in model.Beratungsfolge)
                            {
                                // Every Beratung is created anew from the model, since the old
                                // ones of an existing Vorgang were deleted above.
                                Beratung beratung = Beratung.CreateFromModel(beratungModel, vorgang);
                                if (beratungModel.Beschluss != null)
                                {
                                    beratung.Beschluss = Media.CreateOrUpdateFromModel(db, beratungModel.Beschluss, mediasToDownload);
                                }
                                vorgang.Beratungsfolge.Add(beratung);
                            }
                        }
                        await db.SaveChangesAsync(CancellationToken.None);

                        // beschluss
                        if (model.Beschluss != null)
                        {
                            vorgang.Beschluss = Media.CreateOrUpdateFromModel(db, model.Beschluss, mediasToDownload);
                            vorgang.Idbeschluss = vorgang.Beschluss?.MediaId;
                        }

                        await db.SaveChangesAsync(CancellationToken.None);

                        // update in die Datenbank schreiben
                        foreach (Top t in db.Tops.Include(t => t.Vorgang).Where(t => vorgang.Idtop != null ? t.Idtop == vorgang.Idtop : t.Idsitzung == vorgang.Idsitzung))
                        {
                            t.Vorgang = vorgang;
                        }
                        await db.SaveChangesAsync(CancellationToken.None);

                        // versende Messages
                        messenger.Send(new VorgangUpdatedMessage(vorgang.Idsitzung, vorgang.Idtop));

                        // mediasToDownload collects media across the whole batch of ten. A
                        // download task is queued only for media with a positive Id and Existiert
                        // set.
                        foreach (Media media in mediasToDownload.Where(m => m.Id > 0 && m.Existiert))
                        {
                            richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(media.Typ, media.Doktyp, media.Id));
                        }
                    }

                    // leere Vorgaenge generieren
                    int[] idSitzungsTop = db.Tops.AsNoTracking().Where(t => vorgaenge.Select(v => v.IdTop).Contains(t.Idtop)).Select(t => t.Idsitzung).ToArray();
                    // Picks the Sitzung ids of this batch that neither came back as a Vorgang's
                    // IdSitzung nor own a Top whose Vorgang came back. For example, with
                    // idSitzungsPart [5, 6, 7], a returned Vorgang for Sitzung 5 and one for a Top
                    // in Sitzung 6, only 7 gets a dummy.
                    int[] idSitzungenDummy = idSitzungsPart.Where(id => !vorgaenge.Select(v => v.IdSitzung).Contains(id)).Where(id => !idSitzungsTop.Contains(id)).ToArray();

                    foreach (int idSitzung in idSitzungenDummy)
                    {
                        // Expects at most one Top per such Sitzung, and a Sitzung without a Top is
                        // skipped.
                        Top? t = await db.Tops.Include(t => t.Vorgang).SingleOrDefaultAsync(t => t.Idsitzung == idSitzung, CancellationToken.None);
                        if (t != null)
                        {
                            if (t.Vorgang != null)
                            {
                                // Any existing Vorgang is deleted before the Top gets its dummy
                                // Vorgang.
                                db.Vorgaenge.Remove(t.Vorgang);
                            }
                            t.Vorgang = Vorgang.CreateVorgangDummy(t);
                            await db.SaveChangesAsync(CancellationToken.None);
                            // versende Messages
                            messenger.Send(new VorgangUpdatedMessage(t.Idsitzung, t.Idtop));
                        }
                    }
                }

            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller without marking the task.
                throw;
            }
            catch (HttpRequestException)
            {
                // Rethrow HttpRequestException... must be handled by RichTaskProvider (no Retry)
                throw;
            }
            catch (Exception e)
            {
                // Any other error ends processing of the remaining batches, and the task is marked
                // failed.
                logger.Error(e, "Fehler beim Laden der Vorgänge");
                MarkTaskAsFailed();
            }

            // This is reached after a completed loop and also after the general catch block.
            MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            // Matches the Type that CreateRichTask sets on the stored task.
            return TaskType.DownloadVorgangTask;
        }
    }
}
