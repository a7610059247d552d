using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using RimHttpClient.Models.Top;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    /// <summary>
    /// Task zum Herunterladen der Fraktionssitzungen.
    ///
    /// Without "idTermin" it runs an incremental sync of all group meetings and moves
    /// "LastUpdateToList" on; with it, only that meeting is reloaded and announced.
    /// </summary>
    public class DownloadToListTask : TaskBase
    {
        private readonly IUserSettingsProvider userSettings;
        private readonly IMessenger messenger;
        private readonly int idTermin = -1;

        public DownloadToListTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            if (parameters.TryGetValue("idTermin", out object? value))
            {
                idTermin = Convert.ToInt32(value);
            }
        }

        public static RichTask CreateRichTask(int idTermin = -1)
        {
            RichTask task = new() { Type = TaskType.DownloadToListTask };
            if (idTermin > -1)
            {
                task.Parameters.Add("idTermin", idTermin);
            }
            return task;
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            // The whole job is a no-op unless the "fraktionsarbeit" setting is on.
            if (!userSettings.ReadBool("fraktionsarbeit"))
            {
                MarkTaskAsDone();
                return;
            }

            try
            {
                List<List<ToListItem>> resultSessions;
                if (idTermin > -1)
                {
                    resultSessions = [await rimHttpClient.GetToList(idTermin)];
                }
                else
                {
                    // Bei inkrementellem Abgleich Vortage mit abgleichen, da Inhalte bestehender
                    // Fraktionssitzung sich geändert haben können
                    DateTime lastcheck = userSettings.ReadDateTime("LastUpdateToList", DEFAULT_START_DATE).AddDays(-1);
                    resultSessions = await rimHttpClient.GetToList(lastcheck);
                }
                cancellationToken.ThrowIfCancellationRequested();

                // Taken before saving so changes arriving on the server during this sync fall
                // after the stored timestamp and are picked up next time.
                DateTime timestampNow = DateTime.Now;

                if (resultSessions.Count > 0)
                {
                    List<Media> newMedias = [];

                    using (RichDbContextBase db = dbFactory.CreateDbContext())
                    {
                        foreach (List<ToListItem> toSession in resultSessions)
                        {
                            // Es kann dazu kommen, dass die Anlage zu einem TOP separat vom TOP
                            // zugestellt wird; a group in which no item carries a meeting id is
                            // skipped entirely.
                            int? idtermin = toSession.FirstOrDefault(i => i.Idtermin != null)?.Idtermin;
                            if (idtermin == null)
                            {
                                continue;
                            }
                            Termin? termin = await db.Termine
                                .Include(t => t.Tops).ThenInclude(t => t.Anlage)
                                .Include(t => t.Tops).ThenInclude(t => t.Relations)
                                .SingleOrDefaultAsync(t => t.Id == idtermin, CancellationToken.None);
                            // Meetings not yet stored locally are not created here.
                            if (termin == null)
                            {
                                continue;
                            }

                            // alle komplett gelöschten Tops entfernen:
                            foreach (Top top in termin.Tops.Where(t => !toSession.Select(i => i.Id).Contains(t.Iditsitzung)).ToArray())
                            {
                                if (top.Anlage != null)
                                {
                                    db.Medias.Remove(top.Anlage);
                                    top.Anlage = null;
                                }
                                db.TopRelations.RemoveRange(top.Relations);
                                top.Relations.Clear();
                                termin.Tops.Remove(top);
                                db.Tops.Remove(top);
                            }

                            // Neue und aktualisierte TOPs, in der Reihenfolge der Übergabe. Items
                            // with Lft 1 are the meeting title and never become a Top.
                            int order = 0;
                            foreach (ToListItem item in toSession.Where(tm => tm.Lft != 1))
                            {
                                Top? top = termin.Tops.SingleOrDefault(t => t.Iditsitzung == item.Id);
                                if (top != null)
                                {
                                    top.Update(item, order++);

                                    if (item.Anlage != null && top.Anlage == null)
                                    {
                                        top.Anlage = Media.CreateMediaFromModel(item.Anlage);
                                        newMedias.Add(top.Anlage);
                                    }
                                    else if (item.Anlage == null && top.Anlage != null)
                                    {
                                        db.Medias.Remove(top.Anlage);
                                        top.Anlage = null;
                                    }
                                    else if (item.Anlage?.Id != top.Anlage?.Id)
                                    {
                                        // A changed attachment id replaces the Media row, so the
                                        // new file is downloaded.
                                        db.Medias.Remove(top.Anlage!);
                                        top.Anlage = Media.CreateMediaFromModel(item.Anlage!);
                                        newMedias.Add(top.Anlage);
                                    }

                                    // A missing relation list counts as empty.
                                    List<RelationModel> relations = item.Relations ?? [];
                                    // alle alten und geänderten löschen:
                                    foreach (Relation tr in top.Relations.Where(tr => !relations.Any(ir => ir.IdHerkunft == tr.IdHerkunft && ir.TypHerkunft == tr.TypHerkunft)).ToArray())
                                    {
                                        db.TopRelations.Remove(tr);
                                        top.Relations.Remove(tr);
                                    }
                                    // Neue Relationen hinzufügen:
                                    foreach (RelationModel ir in relations.Where(ir => !top.Relations.Any(tr => ir.IdHerkunft == tr.IdHerkunft && ir.TypHerkunft == tr.TypHerkunft)))
                                    {
                                        top.Relations.Add(new Relation(ir));
                                    }
                                    continue;
                                }

                                top = Top.CreateTopFromModel(item, order++);
                                if (item.Anlage != null)
                                {
                                    top.Anlage = Media.CreateMediaFromModel(item.Anlage);
                                    newMedias.Add(top.Anlage);
                                }
                                if (item.Relations != null)
                                {
                                    top.Relations.AddRange(item.Relations.Select(r => new Relation(r)));
                                }
                                termin.Tops.Add(top);
                            }
                        }
                        // One save for all groups: a failure anywhere saves nothing and queues no
                        // download.
                        await db.SaveChangesAsync(CancellationToken.None);
                    }

                    // Queued only after the save so the Media rows exist.
                    foreach (Media media in newMedias)
                    {
                        richTaskProvider.AddTask(DownloadDocumentTask.CreateRichTask(media.Typ, media.Doktyp, media.Id));
                    }
                }

                // Nur komplette Termine updaten: only a full sync moves the watermark.
                if (idTermin == -1)
                {
                    userSettings.Write("LastUpdateToList", timestampNow);
                }
                else
                {
                    messenger.Send(new TerminUpdatedMessage(idTermin));
                    messenger.Send(new TerminUpdatedMessage(-1));
                }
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
                logger.Error(e, "Fehler beim Abgleich der Fraktionssitzungen");
                MarkTaskAsFailed();
            }

            MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.DownloadToListTask;
        }
    }
}
