/*
 * Fetches annotations changed since the stored sync time, merges them into the local Annotations
 * table and stores the new sync time. Rows the server marks Anzeigen false are deleted, and the
 * others are updated or inserted by Idrich. Finally, rows whose Geaendertvonid differs from SC.ID
 * and whose Idfraktion differs from SC.Idfraktion are removed.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class SynchronizeAnnotationsTask : ATask
    {
        public SynchronizeAnnotationsTask(IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {

        }

        public override async Task Process()
        {
            try
            {
                var lastUpdate = UserSettings.ReadDateTime("LastUpdateNotizen", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"));
                // Going back one day makes each sync overlap the previous one by a day.
                lastUpdate = lastUpdate.AddDays(-1);
                // Taken before the request, so changes made on the server during the download fall
                // into the next window.
                DateTime currentUpdate = DateTime.Now;

                List<AnnotationsModel> annotationen = await this.RimClient.GetAnnotations(lastUpdate);

                // An empty answer writes nothing, not even the new sync time.
                if (annotationen.Count < 1)
                    return;

                using (var db = this.RichDbContextProvider.CreateContext())
                {
                    // Only the default start minus one day falls below this threshold, which means
                    // the first sync. The local table is then emptied and rebuilt from the full
                    // list.
                    if (lastUpdate < Utils.ParseDate("01.01.1971 00:00", "dd.MM.yyyy HH:mm"))
                    {
                        db.Annotations.RemoveRange(db.Annotations);
                    }
                    else
                    {
                        var idRichDelete = annotationen.Where(a => a.Anzeigen == false).Select(a => a.Idrich).ToArray();
                        db.RemoveRange(db.Annotations.Where(a => idRichDelete.Contains(a.Idrich)));
                    }
                    foreach (var annot in annotationen)
                    {
                        var anno = db.Annotations.SingleOrDefault(a => a.Idrich == annot.Idrich);
                        if (anno != null)
                        {
                            anno.Update(annot);
                        }
                        else
                        {
                            db.Annotations.Add(new Annotation(annot));
                        }
                    }

                    // Everything is saved in one SaveChanges at the end, so deletions, updates and
                    // inserts are stored together.
                    db.Annotations.RemoveRange(db.Annotations.Where(a => a.Geaendertvonid != SC.ID && a.Idfraktion != SC.Idfraktion));

                    // Written before SaveChanges; an error while saving is caught below and only
                    // logged.
                    UserSettings.Write("LastUpdateNotizen", currentUpdate);
                    db.SaveChanges();
                }
            }
            catch (System.Net.WebException webex)
            {
                // Network errors reach the caller; other errors are logged and the task ends
                // normally.
                throw webex;
            }
            catch (Exception ex)
            {
                RichLogging.Write("Fehler beim Abgleich der Notizen: " + ex.Message, false);
            }
        }


    }
}
