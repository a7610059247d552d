/*
 * Reconciles locally stored meetings (Termine) and their agenda items (Tops), attachments and
 * relations with the agenda lists returned by RimClient, but only when the user setting
 * "fraktionsarbeit" is true. A positive or zero meeting id fetches that one meeting; otherwise the
 * fetch is incremental, from the last stored sync time. For each returned group, the matching
 * meeting in the database loses items absent from the feed, and its other items are updated or
 * added. All changes are saved once, and a DownloadMediaTask then runs for each newly created
 * attachment. Full runs store the sync time; single-meeting runs raise UpdatedTermin events.
 */
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.Extensions;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using LibData.Tools.Crypt;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models.Top;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    /// <summary>
    /// Task zum Herunterladen der Fraktionssitzungen.
    /// 
    /// Herunterladen des gesamte Fraktionssitzungsarbeitsbestándes setzt LastUpdate der Fraktionssitzungen auf das aktuelle Datum.
    /// </summary>
    public class DownloadToListTask : ATask
    {
        /// <summary>
        /// Selects the mode in Process: -1 means incremental sync of all meetings, any value above
        /// -1 fetches only that meeting.
        /// </summary>
        readonly int Idtermin = -1;
        readonly ICrypt Encryptor;

        /// <summary>
        /// Variant that passes a RichTask to the base class; the one below omits it.
        /// </summary>
        public DownloadToListTask(ICrypt encryptor, IDependencyContainer dependencies, RichTask task, int idtermin = -1) : base(dependencies, task)
        {
            Idtermin = idtermin;
            Encryptor = encryptor;
        }

        public DownloadToListTask(ICrypt encryptor, IDependencyContainer dependencies, int idtermin = -1) : base(dependencies)
        {
            Idtermin = idtermin;
            Encryptor = encryptor;
        }

        public override async Task Process()
        {
            // The setting defaults to false, so the whole task does nothing unless it has been
            // turned on explicitly.
            if (UserSettings.ReadBool("fraktionsarbeit", false))
            {

                try
                {
                    // Each inner list holds the items of one meeting, the meeting title entry
                    // among them.
                    List<List<ToListItem>> resultSessions = null;

                    if (null != new List<int>() && Idtermin > -1)
                    {
                        // The single result is wrapped in a one-element list so that both modes
                        // share the processing loop below.
                        List<ToListItem> updatedSession = await RimClient.GetToList(Idtermin);
                        resultSessions = new List<List<ToListItem>> { updatedSession };
                    }
                    else
                    {
                        /// Bei inkrementellem Abgleich Vortage mit abgleichen, da Inhalte bestehender Fraktionssitzung sich geändert haben können
                        DateTime lastupdate = UserSettings.ReadDateTime("LastUpdateToList", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                        // For example, if the stored value is day N at 14:00, items are requested
                        // from day N-1 at 14:00. The one-day overlap also applies when the key is
                        // absent and the parsed default is used.
                        DateTime lastcheck = lastupdate.AddDays(-1);


                        resultSessions = await RimClient.GetToList(lastcheck);
                    }

                    // Taken after the fetch and before any database work; it is written as the new
                    // LastUpdateToList only after a full run completes without exception.
                    DateTime timestampNow = DateTime.Now;

                    if (resultSessions.Count > 0)
                    {
                        List<Media> newMedias = new List<Media>();

                        // One context serves all meetings, so every change is committed together
                        // at the single SaveChanges below; an exception before that saves nothing.
                        using (var context = RichDbContextProvider.CreateContext())
                        {
                            foreach (var toSession in resultSessions)
                            {
                                /// Es kann dazu kommen, dass die Anlage zu einem TOP separat vom TOP zugestellt wird
                                /// Daher kann die ersten TOP Eintrag die für den Rest genutzte Terminid wther Null sein


                                int? idtermin = toSession.FirstOrDefault(i => null != i.Idtermin)?.Idtermin;
                                // A group in which no item carries a meeting id is skipped
                                // entirely, including any attachments it carries.
                                if (null != idtermin)
                                {
                                    // Items are loaded together with their attachment and
                                    // relations so that the removals and comparisons below see the
                                    // current stored state.
                                    Termin termin = context.Termine
                                                .Include(t => t.Tops)
                                                    .ThenInclude(t => t.Anlage)
                                                .Include(t => t.Tops)
                                                    .ThenInclude(t => t.Relations)
                                                .SingleOrDefault(t => t.Id == idtermin);

                                    // Meetings not already in the database are skipped; this task
                                    // never creates Termin rows.
                                    if (null != termin)
                                    {


                                        // alle komplett gelöschten Tops entfernen:
                                        foreach (Top top in termin.Tops.Where(t => !toSession.Select(i => i.Id).Contains(t.Iditsitzung)).ToArray())
                                        {
                                            // The item list was copied with ToArray, so removing
                                            // from termin.Tops inside this loop is allowed. The
                                            // attachment and relations are deleted from their
                                            // tables explicitly before the item is detached from
                                            // the meeting.
                                            if (null != top.Anlage)
                                            {
                                                context.Medias.Remove(top.Anlage);
                                                top.Anlage = null;
                                            }
                                            context.TopRelations.RemoveRange(top.Relations);
                                            top.Relations.Clear();

                                            termin.Tops.Remove(top);
                                        }



                                        // Neue und aktualisierte TOPs:
                                        int order = 0; // TOPs in der Reihenfolge der Übergabe anlegen.
                                        // Entries with Lft 1 are the meeting title and never
                                        // become agenda items.
                                        foreach (ToListItem item in toSession.Where(tm => tm.Lft != 1 /* Titel des Termins */))
                                        {
                                            // Local items are matched to feed entries by
                                            // Iditsitzung against the feed Id.
                                            Top top = termin.Tops.SingleOrDefault(t => t.Iditsitzung == item.Id);
                                            if (null != top) // Update
                                            {
                                                top.Update(item, order);

                                                // Attachment cases: feed has one and local has none,
                                                // so create it; feed has none and local has one, so
                                                // delete it; both present with different ids, so
                                                // replace. With equal ids the stored attachment is
                                                // kept. Example: local id 5 and feed id 7 remove 5
                                                // and queue a new download for 7.
                                                if (null != item.Anlage && null == top.Anlage)
                                                {
                                                    top.Anlage = new Media(item.Anlage);
                                                    newMedias.Add(top.Anlage);
                                                }
                                                else if (null == item.Anlage && null != top.Anlage)
                                                {
                                                    context.Medias.Remove(top.Anlage);
                                                    top.Anlage = null;

                                                }
                                                else if (item.Anlage?.Id != top.Anlage?.Id)
                                                {
                                                    context.Medias.Remove(top.Anlage);
                                                    top.Anlage = null;

                                                    top.Anlage = new Media(item.Anlage);
                                                    newMedias.Add(top.Anlage);
                                                }

                                                // A missing relation list counts as empty, which
                                                // removes every stored relation of this item.
                                                List<RelationModel> relations = item.Relations ?? new List<RelationModel>();

                                                // alle alten und geänderten löschen:
                                                foreach (Relation tr in top.Relations.Where(tr => !relations.Any(ir => ir.IdHerkunft == tr.IdHerkunft && ir.TypHerkunft == tr.TypHerkunft)).ToArray())
                                                {
                                                    // Relations are identified by the pair IdHerkunft
                                                    // and TypHerkunft; stored pairs absent from the feed
                                                    // are deleted.
                                                    context.TopRelations.Remove(tr);
                                                    top.Relations.Remove(tr);
                                                }

                                                // Neue Relationen hinzufügen:
                                                foreach (RelationModel ir in relations.Where(ir => !top.Relations.Any(tr => ir.IdHerkunft == tr.IdHerkunft && ir.TypHerkunft == tr.TypHerkunft)))
                                                {
                                                    // The filter checks top.Relations afresh for each
                                                    // feed entry, so if the feed lists the same pair
                                                    // twice it is added only once.
                                                    top.Relations.Add(new Relation(ir));
                                                }

                                                // Skips the creation path below, which is only for
                                                // items not yet stored.
                                                continue;
                                            }

                                            // wenn nicht die Anlage des TOPs hinzufügen.
                                            top = new Top(item, order);
                                            // A new item's attachment is queued for download
                                            // exactly like a replaced one.
                                            if (null != item.Anlage)
                                            {
                                                top.Anlage = new Media(item.Anlage);
                                                newMedias.Add(top.Anlage);
                                            }
                                            if (null != item.Relations)
                                            {
                                                top.Relations.AddRange(item.Relations.Select(r => new Relation(r)));
                                            }

                                            termin.Tops.Add(top); // wird in die Liste der TOPs angehängt.
                                        }
                                    }

                                }

                            }
                            // Commits removals, updates and additions for all processed meetings
                            // in one call.
                            context.SaveChanges();
                        }

                        // Downloads start only after the save and after the context is disposed,
                        // and run one at a time, each awaited before the next.
                        foreach (Media media in newMedias)
                        {
                            await new DownloadMediaTask("RIM", media.Id, Encryptor, Dependencies).Process();
                        }
                    }



                    /**
                     * Nur komplette Termine updaten, um die Systemlast gering zu halten.
                     */
                    if (Idtermin == -1)// ein kompletter abgleich
                    {
                        // Only a full run advances the sync time, so a single-meeting refresh does
                        // not shorten the range that the next incremental run covers.
                        UserSettings.Write("LastUpdateToList", timestampNow);
                    }
                    else
                    {
                        // Raised after saving and downloading, so subscribers that reload this
                        // meeting see the stored changes.
                        Broadcaster.Raise_UpdatedTermin(Idtermin); // benachrichtigt alle Abonennten dieses Termins über die Änderung.
                        Broadcaster.Raise_UpdatedTermin(-1); // benachrichtigt alle Abonennten über die Änderung am Gesamtsatz der Termine.
                        System.Diagnostics.Debug.WriteLine($"Task DownloadToListTask broadcasted event UpdateTermin => {Idtermin}");
                        System.Diagnostics.Debug.WriteLine($"Task DownloadToListTask broadcasted event UpdateTermin => -1");
                    }
                }
                catch (System.Net.WebException e)
                {
                    // Network failures reach the caller, while other errors are only logged below.
                    throw e;
                }
                catch (Exception e)
                {
                    // The exception is swallowed here and LastUpdateToList stays unchanged, so the
                    // next incremental run requests the same range again.
                    RichLogging.Write($"Fehler beim Abgleich der Fraktionssitzungen: {e.Message}", false);

                }

            }
        }




    }
}
