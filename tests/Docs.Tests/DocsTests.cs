/*
 * Tests document storage, temp decryption, Akten lookups and sharing against a real, migrated
 * SQLite database per tenant. The constructor registers the real providers but supplies paths,
 * tenants and user settings from small nested classes: DataPaths roots every folder in the temp
 * directory, Tenants lists tenants 1 and 2 with a settable current tenant, and UserSettings
 * answers each read with its fallback. Both tenant databases are migrated before a test runs;
 * tests reach services through Get and fresh contexts through Db. Dispose releases the container,
 * clears the SQLite pools and deletes the folder.
 */
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using Serilog;
using Xunit;

namespace Docs.Tests;

/// <summary>
/// Each test gets its own app folder: documents stored encrypted with the tenant key, and the
/// tenant database built by the program's migrations.
/// </summary>
public sealed class DocsTests : IDisposable
{
    /// <summary>
    /// 32 bytes 1 to 32, given both to the credentials service and to the RichDbContext that
    /// migrates each tenant, so the factory's contexts open the same files.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    /// <summary>
    /// The readable plaintext lets the first test check that the stored file differs from it.
    /// </summary>
    private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\nvertrauliche Vorlage\n%%EOF");
    private readonly string dir = Directory.CreateTempSubdirectory("richdocs").FullName;
    /// <summary>
    /// Kept as a field so a test can change CurrentTenantId after the container is built.
    /// </summary>
    private readonly Tenants tenants = new();
    private readonly ServiceProvider services;

    public DocsTests()
    {
        var collection = new ServiceCollection();
        collection.AddSingleton<IFileSystem, FileSystem>();
        collection.AddSingleton<IDataPathService>(new DataPaths(dir));
        collection.AddSingleton<ITenantProvider>(tenants);
        collection.AddSingleton<ICredentialsServiceRich>(new CredentialsServiceRich { EncryptionKey = Key });
        collection.AddSingleton<IEncryptionService, EncryptionService>();
        collection.AddSingleton<IDbContextFactory<RichDbContextBase>, RichDbContextFactory>();
        collection.AddSingleton<IDocumentsProvider, DocumentsProvider>();
        collection.AddSingleton<ITempFileService, TempFileService>();
        // Reads return the fallback and writes throw, so any settings write during a test fails
        // it.
        collection.AddSingleton<IUserSettingsProvider>(new UserSettings());
        collection.AddTransient<IAkteProvider, AkteProvider>();
        collection.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services = collection.BuildServiceProvider();

        // The folders and schema have to exist before any test opens a context through the
        // factory; tenant 2 is migrated too.
        foreach (var tenant in tenants.GetTenants())
        {
            Directory.CreateDirectory(new DataPaths(dir).TenantDataPath(tenant.Id));
            using var db = new RichDbContext(new DataPaths(dir).TenantDataPath(tenant.Id), Key);
            db.Database.Migrate();
        }
    }

    public void Dispose()
    {
        services.Dispose();
        // Pooled SQLite connections would otherwise keep the database files open during the
        // delete.
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }

    private T Get<T>() where T : notnull => services.GetRequiredService<T>();

    /// <summary>
    /// Each call opens a new context that the caller must dispose; separate contexts show what was
    /// really saved.
    /// </summary>
    private RichDbContextBase Db() => Get<IDbContextFactory<RichDbContextBase>>().CreateDbContext();

    [Fact]
    public void StoredEncryptedDocumentOpensAsDecryptedTempFileThatExitDeletesWhateverTenantIsCurrent()
    {
        Get<IDocumentsProvider>().WriteDocument("D", 12345, Pdf);
        // The test expects document 12345 of type D under subfolder "12" with the extension .pdfx.
        string stored = Path.Combine(dir, "tenants", "1", "docs", "docs", "12", "12345.pdfx");
        // Past the first 16 bytes the file must not equal the plaintext PDF.
        Assert.NotEqual(Pdf, File.ReadAllBytes(stored)[16..]);

        var media = new Media { MediaId = 7, Typ = "D", Id = 12345, Dateiname = "vorlage.final.pdf" };
        string temp = Get<ITempFileService>().DecryptMedia(media);

        // The temp name uses MediaId 7 plus the last extension of Dateiname, so
        // "vorlage.final.pdf" gives "7.pdf", under tenant 1's docs/tmp.
        Assert.Equal(Path.Combine(dir, "tenants", "1", "docs", "tmp", "7.pdf"), temp);
        Assert.Equal(Pdf, File.ReadAllBytes(temp));

        // With tenant 2 current, DeleteTempFiles must still remove tenant 1's tmp folder, while
        // the stored encrypted copy stays.
        tenants.CurrentTenantId = 2;
        Get<ITempFileService>().DeleteTempFiles();
        Assert.False(Directory.Exists(Path.GetDirectoryName(temp)));
        Assert.True(File.Exists(stored));
    }

    [Fact]
    public void OpeningAgainRewritesTheTempCopy()
    {
        var media = new Media { MediaId = 3, Typ = "D", Id = 9, Dateiname = "x.pdf" };
        Get<IDocumentsProvider>().WriteDocument("D", 9, Pdf);
        Get<ITempFileService>().DecryptMedia(media);
        // The stored document now holds only the first 8 bytes; the second DecryptMedia must write
        // them rather than keep the earlier temp file.
        Get<IDocumentsProvider>().WriteDocument("D", 9, Pdf[..8]);

        Assert.Equal(Pdf[..8], File.ReadAllBytes(Get<ITempFileService>().DecryptMedia(media)));
    }

    [Fact]
    public void AktenJoinTheirMeetingDirectlyOrThroughAgendaItemOrProceeding()
    {
        using (var db = Db())
        {
            // Meeting 10 with one agenda item (Idsitzung 200, Idtop 505); the three Akten below
            // are expected to reach it directly, through Idsitzung and through Idtop.
            db.Termine.Add(new Termin { Id = 10, Beginn = new DateTime(2026, 3, 5) });
            db.Tops.Add(new Top { TopId = 1, Idsitzung = 200, Idtop = 505, Idtermin = 10 });
            // TypHerkunft 100 with Idherkunft 10 is the pair the test expects to resolve straight
            // to meeting 10.
            db.Medias.Add(new Media { Typ = "RIM", Doktyp = "AK", Id = 1, TypHerkunft = 100, Idherkunft = 10, Name = "zum Termin" });
            db.Medias.Add(new Media { Typ = "RIM", Doktyp = "AK", Id = 2, TypHerkunft = 200, Idherkunft = 200, Name = "zum TOP" });
            db.Medias.Add(new Media { Typ = "RIM", Doktyp = "AK", Id = 3, TypHerkunft = 505, Idherkunft = 505, Name = "zum Vorgang" });
            db.SaveChanges();
        }

        var termin = Assert.Single(Get<IAkteProvider>().GetTerminAkten());
        var top = Assert.Single(Get<IAkteProvider>().GetTopAkten());
        var vorgang = Assert.Single(Get<IAkteProvider>().GetVorgangAkten());
        // An Akte joined directly to its meeting comes back with Top null.
        Assert.Equal(("zum Termin", 10, null), (termin.Media.Name, termin.Termin.Id, termin.Top));
        Assert.Equal(("zum TOP", 10, 1), (top.Media.Name, top.Termin.Id, top.Top!.TopId));
        Assert.Equal(("zum Vorgang", 10, 1), (vorgang.Media.Name, vorgang.Termin.Id, vorgang.Top!.TopId));
    }

    [Fact]
    public void SharingAddsEachBodyOnceAndRemovesOnlyTheGivenOnes()
    {
        int mediaId;
        using (var db = Db())
        {
            db.Koerperschaften.AddRange(new Koerperschaft { Id = 1 }, new Koerperschaft { Id = 2 }, new Koerperschaft { Id = 3 });
            var akte = new Media { Typ = "RIM", Doktyp = "AK", Id = 50 };
            db.Medias.Add(akte);
            db.SaveChanges();
            mediaId = akte.MediaId;
        }

        var provider = Get<IAkteProvider>();
        // Adding [1, 2] and then [2, 3, 99] is expected to give 1, 2, 3: body 2 is not added twice
        // and 99, which has no Koerperschaft, is dropped.
        provider.SetSharing(mediaId, [1, 2], false);
        provider.SetSharing(mediaId, [2, 3, 99], false);
        Assert.Equal([1, 2, 3], Shared(mediaId));

        // Removing [1, 3, 42] leaves only 2; 42 was never shared and is ignored.
        provider.SetSharing(mediaId, [1, 3, 42], true);
        Assert.Equal([2], Shared(mediaId));
    }

    private List<int> Shared(int mediaId)
    {
        using var db = Db();
        // Sorted ids from a fresh context, so the asserts compare saved links in a fixed order.
        return db.Medias.Include(m => m.Koerperschaften).Single(m => m.MediaId == mediaId).Koerperschaften.Select(k => k.Id).Order().ToList();
    }

    /// <summary>
    /// Same folder shape the tests build on: root/tenants/&lt;id&gt;/data and
    /// root/tenants/&lt;id&gt;/docs, with the id not padded.
    /// </summary>
    private sealed class DataPaths(string root) : IDataPathService
    {
        public string AppDataPath => root;
        public string AppConfigPath => Path.Combine(root, "config");
        public string AppTenantsPath => Path.Combine(root, "tenants");
        public string AppLogsPath => Path.Combine(root, "log");
        public string TenantPath(int tenantId) => Path.Combine(AppTenantsPath, tenantId.ToString());
        public string TenantDataPath(int tenantId) => Path.Combine(TenantPath(tenantId), "data");
        public string TenantDocsPath(int tenantId) => Path.Combine(TenantPath(tenantId), "docs");
    }

    private sealed class Tenants : ITenantProvider
    {
        public int LastTenantId => 1;
        public int CurrentTenantId { get; set; } = 1;
        /// <summary>
        /// The two tenants the constructor migrates; members that change tenants throw, so a test
        /// reaching them fails.
        /// </summary>
        public List<TenantModel> GetTenants() => [new TenantModel { Id = 1 }, new TenantModel { Id = 2 }];
        public void SaveTenant(TenantModel tenant) => throw new NotSupportedException();
        public void SetTenantSelected(int id) => throw new NotSupportedException();
        public void DeleteTenant(int id) => throw new NotSupportedException();
        public int GetNewTenantId() => throw new NotSupportedException();
    }

    private sealed class UserSettings : IUserSettingsProvider
    {
        public bool ReadBool(string name, bool fallback = false) => fallback;
        public int ReadInt(string name, int fallback = 0) => fallback;
        public string ReadString(string name, string fallback = "") => fallback;
        public DateTime ReadDateTime(string name, DateTime fallback = new DateTime()) => fallback;
        public void Write(string name, object value) => throw new NotSupportedException();
        public void Delete(string name, bool startsWith = false) => throw new NotSupportedException();
    }
}
