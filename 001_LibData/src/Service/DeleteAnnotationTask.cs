/*
 * Asks the server to delete one annotation by its Idrich, sent as a one-item list. A failure is
 * logged with the Idrich and rethrown to the caller.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class DeleteAnnotationTask : ATask
    {
        public string IdRich { get; set; }

        public DeleteAnnotationTask(string idrich, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
        {
            this.IdRich = idrich;
        }

        public override async Task Process()
        {
            try
            {
                // Only the server is called here; the local Annotations table is not changed by
                // this task.
                await this.RimClient.DeleteAnnotations(new List<string>() { this.IdRich });
            }
            catch (Exception ex)
            {
                RichLogging.Write("Löschung v. Notiz nicht übertragen: " + this.IdRich + " " + ex.Message, false);
                throw ex;
            }
        }
    }
}
