/*
 * Background task that sends one locally stored annotation, identified by its idrich value, to the
 * web service. CreateRichTask stores that id under the key "idrich", and the constructor reads it
 * back when the task is rebuilt from its parameters. Run loads the row without tracking, copies
 * its fields into a web service model and submits it as a one-element list.
 */
using RimHttpClient.Models;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using System.Runtime.Versioning;
using System.Net.Http;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    [SupportedOSPlatform("windows")]
    class CommitAnnotationTask : TaskBase
    {
        private readonly string idRich;

        public CommitAnnotationTask(IServiceProvider services, Dictionary<string, object> parameters, int id)
            : base(services, parameters, id)
        {
            // Throws if the key is missing or the value is not a string, so the parameters must
            // come from CreateRichTask or use the same key.
            idRich = (string)parameters["idrich"];
        }

        public static RichTask CreateRichTask(string idRich)
        {
            return new RichTask { Type = TaskType.CommitAnnotationTask, Parameters = new Dictionary<string, object>() { { "idrich", idRich } } };
        }

        public override async System.Threading.Tasks.Task Run(CancellationToken cancellationToken)
        {
            // Cancellation and HTTP failures propagate to the caller without reaching
            // MarkTaskAsDone. Any other exception is logged and marks the task as failed.
            try
            {
                using var db = dbFactory.CreateDbContext();
                var dbAnnotation = await db.Annotations.AsNoTracking().SingleOrDefaultAsync(a => a.Idrich == idRich, cancellationToken);
                if (dbAnnotation != null)
                {
                    // The creator and modifier are sent as their ids, and the parameters are
                    // serialised with Annotation.SerialiseParameters.
                    var wsAnnotation = new AnnotationsModel()
                    {
                        Idrich = dbAnnotation.Idrich,
                        Idfraktion = dbAnnotation.Idfraktion,
                        Idherkunft = dbAnnotation.Idherkunft,
                        Anzeigen = dbAnnotation.Anzeigen,
                        Erstelltam = dbAnnotation.Erstelltam,
                        Erstelltvon = dbAnnotation.Erstelltvonid,
                        Geaendertam = dbAnnotation.Geaendertam,
                        Geaendertvon = dbAnnotation.Geaendertvonid,
                        Notiz = dbAnnotation.Notiz,
                        Parameter = Annotation.SerialiseParameters(dbAnnotation.Parameters),
                        Typherkunft = dbAnnotation.Typherkunft
                    };
                    await rimHttpClient.SetAnnotations(new List<AnnotationsModel>() { wsAnnotation });
                }
                else
                {
                    // A missing annotation is only logged and no request is sent; the task still
                    // goes on to MarkTaskAsDone.
                    logger.Warning($"Notiz zur Idrich {idRich} nicht gefunden");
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
            catch (Exception ex)
            {
                logger.Error(ex, "Notiz nicht übertragen");
                MarkTaskAsFailed();
            }
            MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.CommitAnnotationTask;
        }
    }
}
