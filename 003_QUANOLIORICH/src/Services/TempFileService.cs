/*
 * Writes a document's bytes into a per-tenant "tmp" folder and later clears those folders for
 * every tenant. The bytes come from the documents provider, which is looked up on each
 * DecryptMedia call; the tenant, path, file-system and logger services are resolved once in the
 * constructor. DeleteTempFiles removes the same "tmp" folders that DecryptMedia writes into, so
 * any path it returned earlier may stop existing afterwards.
 */
using DevExpress.Xpf.Utils;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace QUANOLIO_RICH.Services
{
    public class TempFileService : ITempFileService
    {
        readonly IServiceProvider services;
        readonly ITenantProvider tenantProvider;
        readonly IDataPathService dataPathService;
        readonly IFileSystem filesystem;
        readonly ILogger logger;
        public TempFileService(IServiceProvider services)
        {
            this.services = services;
            this.tenantProvider = services.GetRequiredService<ITenantProvider>();
            this.dataPathService = services.GetRequiredService<IDataPathService>();
            this.filesystem = services.GetRequiredService<IFileSystem>();
            this.logger = services.GetRequiredService<ILogger>();
        }

        public string DecryptMedia(Media media)
        {
            IDocumentsProvider documentsProvider = services.GetRequiredService<IDocumentsProvider>();
            string tempPath = Path.Combine(dataPathService.TenantDocsPath(this.tenantProvider.CurrentTenantId), "tmp");
            // The file name is MediaId plus the text after the last dot of Dateiname. For example,
            // MediaId 42 with "bericht.final.pdf" gives "42.pdf", while a name without a dot, such
            // as "bericht", gives "42.bericht".
            string filePath = Path.Combine(tempPath, $"{media.MediaId}.{media.Dateiname.Split('.').Last()}");

            if (!filesystem.Directory.Exists(tempPath))
            {
                filesystem.Directory.CreateDirectory(tempPath);
            }

            // File.Create replaces an existing file of the same name, so opening the same media
            // again overwrites the earlier copy.
            using (var fileStream = filesystem.File.Create(filePath))
            {
                fileStream.Write(StreamHelper.CopyAllBytes(documentsProvider.ReadDocument(media)));
            }
            return filePath;
        }

        public void DeleteTempFiles()
        {
            foreach(TenantModel tenant in tenantProvider.GetTenants()) {
                string tempPath = Path.Combine(dataPathService.TenantDocsPath(tenant.Id), "tmp");
                if (filesystem.Directory.Exists(tempPath))
                {
                    try
                    {
                        // A failed single delete is logged and the loop goes on.
                        foreach (var file in filesystem.Directory.GetFiles(tempPath))
                        {
                            try
                            {
                                filesystem.File.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                logger.Error("Fehler beim Löschen der temporären Datei.", ex);
                            }
                        }
                        // The directory delete is not recursive, so it throws if a file could not
                        // be removed or a subfolder exists. The outer catch logs that failure, and
                        // the remaining tenants are still processed.
                        filesystem.Directory.Delete(tempPath);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Fehler beim Löschen des Tempverzeichnis des Mandanten.", ex);
                    }
                }
            }            
        }
    }
}
