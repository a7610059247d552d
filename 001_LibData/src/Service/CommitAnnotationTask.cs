/*
 * Sends one locally stored annotation, found by its Idrich, to the server through SetAnnotations
 * as a one-item list. If no row has that Idrich, only a warning is logged and nothing is sent. Any
 * exception, from the lookup or the upload, is written to the log with the Idrich and rethrown so
 * the caller sees the failure.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class CommitAnnotationTask : ATask
    {
        public string IdRich { get; set; }

        public CommitAnnotationTask(string idrich, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
            this.IdRich = idrich;
        }

        public override async Task Process()
        {
            try
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    // The row is only read, so it isn't tracked. SingleOrDefault throws if two
                    // rows share the Idrich, and that exception ends in the catch below.
                    var annotation = db.Annotations.AsNoTracking().SingleOrDefault(a => a.Idrich == this.IdRich);
                    if (annotation != null)
                    {
                        // The model takes the creator and editor ids (Erstelltvonid,
                        // Geaendertvonid) in its Erstelltvon and Geaendertvon fields, and the
                        // serialized parameters in Parameter.
                        var model = new AnnotationsModel
                        {
                            Id = annotation.Id,
                            Idrich = annotation.Idrich,
                            Idfraktion = annotation.Idfraktion,
                            Idherkunft = annotation.Idherkunft,
                            Anzeigen = annotation.Anzeigen,
                            Erstelltam = annotation.Erstelltam,
                            Erstelltvon = annotation.Erstelltvonid,
                            Geaendertam = annotation.Geaendertam,
                            Geaendertvon = annotation.Geaendertvonid,
                            Notiz = annotation.Notiz,
                            Parameter = annotation.ParameterSerialized,
                            Typherkunft = annotation.Typherkunft,
                        };
                        await this.RimClient.SetAnnotations(new List<AnnotationsModel>() { model });
                    }
                    else
                    {
                        this.LoggingAdapter.Warn("Notiz zur Idrich " + this.IdRich + " nicht gefunden");
                    }
                }

            }
            catch (Exception ex)
            {
                RichLogging.Write("Notiz nicht übertragen: " + this.IdRich + " " + ex.Message, false);
                // A bare throw rethrows the same exception with its stack trace after logging.
                throw;
            }
        }
    }
}
