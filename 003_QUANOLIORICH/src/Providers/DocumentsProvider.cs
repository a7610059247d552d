/*
 * Keeps each tenant's documents as encrypted files under the tenant's docs path, located by a type
 * code and a numeric id. GetDocumentPath turns those two values into a folder, where the file is
 * named after the id with a .pdfx extension. Reads and writes go through the encryption service,
 * while existence checks and deletes use the file system abstraction. DeleteUnrefFilesOfType
 * compares files on disk with Media rows and deletes the files that no row references.
 */
using System.IO.Abstractions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Services;

namespace QUANOLIO_RICH.Providers;

public class DocumentsProvider(IServiceProvider services) : IDocumentsProvider
{
    private readonly IFileSystem fileSystem = services.GetRequiredService<IFileSystem>();
    private readonly IDataPathService dataPathService = services.GetRequiredService<IDataPathService>();
    private readonly ITenantProvider tenantProvider = services.GetRequiredService<ITenantProvider>();
    private readonly IEncryptionService encryptionService = services.GetRequiredService<IEncryptionService>();
    private readonly IDbContextFactory<RichDbContextBase> dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();

    public void DeleteDocument(Media media) {
        DeleteDocument(media.Typ, media.Id);
    }

    public void DeleteDocument(string typ, int id) {
        if (DocumentExists(typ, id)) {
            fileSystem.File.Delete(Path.Combine(GetDocumentPath(typ, id), id + ".pdfx"));
        }
    }

    public bool DocumentExists(Media media) {
        return DocumentExists(media.Typ, media.Id);
    }

    public bool DocumentExists(string typ, int id) {
        return fileSystem.File.Exists(Path.Combine(GetDocumentPath(typ, id), id + ".pdfx"));
    }

    public Stream ReadDocument(Media media) {
        return ReadDocument(media.Typ, media.Id);
    }

    public Stream ReadDocument(string typ, int id) {
        return encryptionService.ReadFile(Path.Combine(GetDocumentPath(typ, id), id + ".pdfx"));
    }

    public void WriteDocument(string typ, int id, byte[] bytes) {
        var folder = GetDocumentPath(typ, id);
        // The bucket folder may not exist yet for a new id range, and creating an existing one
        // does nothing.
        fileSystem.Directory.CreateDirectory(folder);
        encryptionService.WriteFile(bytes, Path.Combine(folder, id + ".pdfx"));
    }

    private string GetDocumentPath(string typ, int id) {
        // "D" and "A" get their own folders, and any other code, null included, shares "files".
        string folder = typ switch {
            "D" => "docs",
            "A" => "atts",
            _ => "files",
        };
        // Groups files in buckets of 1000 by truncating: id 2500 gives 2.5, so folder "2", and ids
        // 0 to 999 all land in "0".
        var subFolder = ((int) (id / 1000d)).ToString();
        return Path.Combine(dataPathService.TenantDocsPath(tenantProvider.CurrentTenantId), folder, subFolder);
    }

    /// <summary>
    /// The folder is used as given and not derived from typ, so the caller must pass the folder
    /// that matches that type.
    /// </summary>
    public void DeleteUnrefFilesOfType(string typ, string folder) {
        var dir = fileSystem.DirectoryInfo.New(Path.Combine(dataPathService.TenantDocsPath(tenantProvider.CurrentTenantId), folder));
        string[] docIds;
        using (var ctx = dbFactory.CreateDbContext()) {
            // Rows with ForceUpdate set are left out, so their files count as unreferenced and are
            // deleted.
            docIds = ctx.Medias
                .Where(m => m.Typ == typ && !m.ForceUpdate)
                .Select(m => m.Id.ToString())
                .ToArray();
        }
        if (dir.Exists) {
            // Only files one level down, inside the bucket folders, are checked.
            foreach (var subDir in dir.GetDirectories()) {
                foreach (var file in subDir.GetFiles()) {
                    // "42.pdfx" becomes "42" to match an id, while a name without .pdfx stays as
                    // it is and is deleted unless it equals an id.
                    var fileName = file.Name.Replace(".pdfx", "");
                    if (!docIds.Contains(fileName)) {
                        file.Delete();
                    }
                }
            }
        }
    }
}
