/*
 * Keeps the list of tenants in a tenants.json file under the app's tenant folder. Every read and
 * write goes through GetTenants, which creates an empty list file on first use and then reloads
 * the whole file. Changes are made on that list and written back in full, so no copy is kept in
 * memory between calls. Marking a tenant selected, through SaveTenant or SetTenantSelected, clears
 * the flag on the others. CurrentTenantId is a separate in-memory value that only
 * SetTenantSelected updates. Errors are logged by kind and rethrown.
 */
using Newtonsoft.Json;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Serilog;
using DevExpress.Mvvm.Native;

namespace QUANOLIO_RICH.Providers
{
    public class TenantProvider : ITenantProvider
    {
        private readonly IDataPathService dataPathService;
        private readonly IFileSystem filesystem;
        private readonly ILogger logger;

        /// <summary>
        /// Computed on each use, so it follows whatever the data path service returns at the time
        /// of the call.
        /// </summary>
        private string tenantsFilePath => Path.Combine(dataPathService.AppTenantsPath, "tenants.json");

        /// <summary>
        /// Reads the file on each access and uses file order, not the highest Id. Example: ids [1,
        /// 5, 3] give 3, and an empty list gives 0.
        /// </summary>
        public int LastTenantId => GetTenants().LastOrDefault()?.Id ?? 0;
        /// <summary>
        /// No member of this class reads it; it is set by SetTenantSelected or by callers directly.
        /// </summary>
        public int CurrentTenantId { get; set; }

        public TenantProvider(IDataPathService dataPathService, IFileSystem filesystem, ILogger logger)
        {
            this.dataPathService = dataPathService;
            this.filesystem = filesystem;
            this.logger = logger;
        }

        public List<TenantModel> GetTenants()
        {
            try
            {
                // On first use this creates the folder and writes an empty JSON array, so the read
                // below finds a file.
                if (!filesystem.File.Exists(tenantsFilePath))
                {
                    filesystem.Directory.CreateDirectory(dataPathService.AppTenantsPath);
                    filesystem.File.WriteAllText(tenantsFilePath, JsonConvert.SerializeObject(new List<TenantModel>()));
                }
                // The catch blocks below log by kind and rethrow with a bare throw, so callers
                // still see the original exception and stack trace. The same pattern repeats in
                // each write method.
                return JsonConvert.DeserializeObject<List<TenantModel>>(filesystem.File.ReadAllText(tenantsFilePath));
            }
            catch (JsonException e)
            {
                logger.Error(e, "Fehler beim parsen der tenants.json: {Message}", e.Message);
                throw;
            }
            catch (IOException e)
            {
                logger.Error(e, "Fehler beim lesen der tenants.json: {Message}", e.Message);
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim einlesen der Mandanten: {Message}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Upsert by Id: a known Id replaces the stored entry at the same position, which keeps
        /// file order and LastTenantId unchanged; a new Id is appended.
        /// </summary>
        public void SaveTenant(TenantModel tenant)
        {
            try
            {
                var tenants = GetTenants();
                // Flags are cleared before the replacement, so the incoming tenant's own flag is
                // the one that remains for its Id.
                if (tenant.Selected)
                {
                    tenants.Where(t => t.Selected).ForEach(t => t.Selected = false);
                }
                var tenantInList = tenants.SingleOrDefault(t => t.Id == tenant.Id);
                if (tenantInList != null)
                {
                    var index = tenants.IndexOf(tenantInList);
                    tenants[index] = tenant;
                }
                else
                {
                    tenants.Add(tenant);
                }
                // The log line after the try runs only on success, since every catch rethrows.
                filesystem.File.WriteAllText(tenantsFilePath, JsonConvert.SerializeObject(tenants));
            }
            catch (JsonException e)
            {
                logger.Error(e, "Fehler beim parsen des Mandanten: {Message}", e.Message);
                throw;
            }
            catch (IOException e)
            {
                logger.Error(e, "Fehler beim schreiben der tenants.json: {Message}", e.Message);
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim speichern eines Mandanten: {Message}", e.Message);
                throw;
            }
            logger.Information($"Mandant {tenant.Id} gespeichert");
        }

        /// <summary>
        /// An unknown id leaves the file unchanged and only logs a warning, yet CurrentTenantId is
        /// still set to it afterwards.
        /// </summary>
        public void SetTenantSelected(int id)
        {
            try
            {
                var tenants = GetTenants();
                var tenant = tenants.SingleOrDefault(t => t.Id == id);
                if (tenant != null)
                {
                    tenants.Where(t => t.Selected).ForEach(t => t.Selected = false);
                    tenant.Selected = true;

                    filesystem.File.WriteAllText(tenantsFilePath, JsonConvert.SerializeObject(tenants));
                }
                else
                {
                    logger.Warning($"Mandant mit der id {id} wurde nicht in den tenants.json gefunden");
                }
            }
            catch (JsonException e)
            {
                logger.Error(e, "Fehler beim parsen des Mandanten: {Message}", e.Message);
                throw;
            }
            catch (IOException e)
            {
                logger.Error(e, "Fehler beim schreiben der tenants.json: {Message}", e.Message);
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim speichern eines Mandanten: {Message}", e.Message);
                throw;
            }
            CurrentTenantId = id;
            logger.Information($"Mandant {id} selektiert");
        }

        /// <summary>
        /// Example: deleting 2 from [1, 2, 3] writes [1, 3] with 3 selected. Deleting the only
        /// tenant writes an empty list.
        /// </summary>
        public void DeleteTenant(int id)
        {
            try
            {
                var tenants = GetTenants();
                var tenant = tenants.SingleOrDefault(t => t.Id == id);
                if (tenant != null)
                {
                    tenants.Remove(tenant);
                    // After a removal, the last remaining tenant becomes selected, and other
                    // selections are cleared. This does not change CurrentTenantId.
                    var lastTenant = tenants.LastOrDefault();
                    if (lastTenant != null)
                    {
                        tenants.Where(t => t.Selected).ForEach(t => t.Selected = false);
                        lastTenant.Selected = true;
                    }

                    filesystem.File.WriteAllText(tenantsFilePath, JsonConvert.SerializeObject(tenants));
                }
                else
                {
                    logger.Warning($"Mandant mit der id {id} wurde nicht in den tenants.json gefunden");
                }
            }
            catch (JsonException e)
            {
                logger.Error(e, "Fehler beim parsen des Mandanten: {Message}", e.Message);
                throw;
            }
            catch (IOException e)
            {
                logger.Error(e, "Fehler beim schreiben der tenants.json: {Message}", e.Message);
                throw;
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim löschen eines Mandanten: {Message}", e.Message);
                throw;
            }
            logger.Information($"Mandant {id} gelöscht");
        }

        /// <summary>
        /// Starts one past LastTenantId and looks for a number without a leftover folder. A
        /// leftover folder is deleted and its number reused; if the deletion fails, the next number
        /// is tried. Example: last id 4, folder 5 present but locked, folder 6 absent gives 6; if
        /// folder 5 can be deleted, the result is 5.
        /// </summary>
        public int GetNewTenantId()
        {
            var id = LastTenantId + 1;
            while (filesystem.Directory.Exists(dataPathService.TenantPath(id)))
            {
                try
                {
                    // Pooled connections would keep the old database open, with its key.
                    Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                    filesystem.Directory.Delete(dataPathService.TenantPath(id), recursive: true);
                    break;
                }
                catch
                {
                    // Any failure, not only a locked file, moves on to the next number; the loop
                    // ends at the first number whose folder is absent or could be deleted.
                    id++;
                }
            }
            return id;
        }
    }
}
