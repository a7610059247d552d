/*
 * Checks that the older tenant database opens with its 32-byte key and that CheckLoginInteractor
 * carries its meetings, documents and agenda items into the current database. Each test works in
 * its own temp folder, which Dispose removes after clearing the SQLite pools. The first test
 * migrates, writes raw settings rows, reopens to read them back as properties, then expects a
 * different key to fail. The second seeds an old database where the app looks for it, wires real
 * path, tenant, settings and context-factory services, and runs the import.
 */
using RichDbContextOld = LibData.classes.zendeno.RichDbContextOld;
using LibData.zendeNo.DAO;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using Serilog;
using System.Reflection;
using Xunit;

namespace Data.Tests;

/// <summary>
/// The older app's rich.sqlite as CheckLoginInteractor.MigrateOldDatabase opens it.
/// </summary>
public sealed class OldDatabaseTests : IDisposable
{
    /// <summary>
    /// 32 bytes with values 100 to 131; reversing the array gives a different key of the same
    /// length.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(100, 32).Select(i => (byte)i).ToArray();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("richold").FullName;

    public void Dispose()
    {
        // Pooled connections can keep the SQLite file open, which would make the recursive delete
        // fail.
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void MigrateRunsTheOlderMigrationsAndPropertiesAreRead()
    {
        using (var db = new RichDbContextOld(dir, Key))
        {
            db.Database.Migrate();
            // Adding an older migration changes both the count and the last name checked here.
            Assert.Equal(7, db.Database.GetAppliedMigrations().Count());
            Assert.Equal("20240214081455_AddRelationsTop", db.Database.GetAppliedMigrations().Last());
            // Only the row named 'properties.rim.name' should come back as a property, with key
            // 'rim.name'; the 'userid' row must not.
            db.Database.ExecuteSqlRaw("INSERT INTO UserSettings (Name, Value, Type) VALUES ('properties.rim.name', 'Stadt', 'String'), ('userid', '4', 'Int32')");
        }
        using (var db = new RichDbContextOld(dir, Key))
        {
            // Migrating an already migrated database must change nothing before the read.
            db.Database.Migrate();
            var property = Assert.Single(db.RimProperties.AsNoTracking());
            Assert.Equal(("rim.name", "Stadt"), (property.Key, property.Value));
        }
        // Without clearing, the next context could reuse a pooled connection opened with the right
        // key instead of opening the file with the reversed one.
        SqliteConnection.ClearAllPools();
        Assert.Throws<SqliteException>(() => new RichDbContextOld(dir, Key.Reverse().ToArray()).Database.GetAppliedMigrations().ToList());
    }

    [Fact]
    public void LoginImportsAnOldMeetingWithItsVorlageAndAnAgendaItemWithItsProceeding()
    {
        // The app folder lies below ApplicationData (XDG_CONFIG_HOME here); the older app named
        // the tenant folders with three digits.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        // The older app names tenant 1's folder "001", so CurrentTenantId = 1 below points the
        // import here.
        string oldPath = Path.Combine(dir, "winRICH", "tenants", "001", "data");
        using (var old = new RichDbContextOld(Directory.CreateDirectory(oldPath).FullName, Key))
        {
            old.Database.Migrate();
            // Names follow "typ id", so "D 70" identifies the Vorlage and "D 72" the Beschluss
            // after import.
            Media Doc(string typ, int id) => new() { Typ = typ, Id = id, Doktyp = "V", Name = $"{typ} {id}", Dateiname = $"{id}.pdf" };
            var vorlage = Doc("D", 70);
            vorlage.Anlagen = [Doc("A", 71)];
            var termin = new Termin { Id = 5, Gremium = "Rat", Ort = "Rathaus" };
            termin.Vorlagen = [new TerminMedia(termin, vorlage, 0)];
            // The same vorlage object is reached from the meeting, the agenda item and the
            // proceeding; the asserts below expect each path to show "D 70" after import.
            var vorgang = new Vorgang { Guid = "v-1", Betreff = "Haushalt", Vorlage = vorlage, Beratungsfolge = [new Beratung { GUID = "b-1", Beschluss = Doc("D", 72) }] };
            old.Termine.Add(termin);
            old.Tops.Add(new Top { Idsitzung = 11, Idtop = 101, Idtermin = 5, Bezeichnung = "Haushalt", Vorlage = vorlage, Vorgang = vorgang });
            old.SaveChanges();
        }

        // Each Unused.Of service throws when called, so the import touching one of them fails the
        // test.
        using var services = new ServiceCollection()
            .AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger())
            .AddSingleton<IFileSystem, FileSystem>()
            .AddSingleton<IDataPathService, DataPathService>()
            .AddSingleton<ITenantProvider, TenantProvider>()
            .AddSingleton<ICredentialsServiceRich>(new CredentialsServiceRich { EncryptionKey = Key })
            .AddSingleton<IUserSettingsProvider, UserSettingsProvider>()
            .AddDbContextFactory<RichDbContextBase, RichDbContextFactory>()
            .AddSingleton(Unused.Of<RimHttpClient.IRimHttpClient>()).AddSingleton(Unused.Of<RimHttpClient.IS24HttpClient>())
            .AddSingleton(Unused.Of<IStringsProvider>()).AddSingleton(Unused.Of<IEncryptionService>())
            .AddSingleton(Unused.Of<ITenantRimDataService>()).AddSingleton(Unused.Of<DevExpress.Mvvm.IMessageBoxService>())
            .AddSingleton(Unused.Of<DevExpress.Mvvm.IDispatcherService>())
            .BuildServiceProvider();
        services.GetRequiredService<ITenantProvider>().CurrentTenantId = 1;
        var interactor = new CheckLoginInteractor(services);
        // The new database is created first; the import then writes into it.
        interactor.CreateOrMigrateDatabase();
        interactor.MigrateOldDatabase();

        // The import is expected to leave rich.sqlite.back in the old data folder.
        Assert.True(File.Exists(Path.Combine(oldPath, "rich.sqlite.back")));
        Assert.True(services.GetRequiredService<IUserSettingsProvider>().ReadBool("OldDbMigrated"));
        using var db = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>().CreateDbContext();
        var vorlageNew = db.Termine.Include(t => t.Vorlagen).ThenInclude(m => m.Anlagen).Single(t => t.Id == 5).Vorlagen.Single();
        Assert.Equal(("D 70", "A 71"), (vorlageNew.Name, vorlageNew.Anlagen.Single().Name));
        var top = db.Tops.Include(t => t.Vorlage).Include(t => t.Vorgang!).ThenInclude(v => v.Vorlage)
            .Include(t => t.Vorgang!).ThenInclude(v => v.Beratungsfolge).ThenInclude(b => b.Beschluss).Single();
        Assert.Equal((5, "D 70", "Haushalt", "D 70"), (top.Idtermin, top.Vorlage!.Name, top.Vorgang!.Betreff, top.Vorgang.Vorlage!.Name));
        Assert.Equal("D 72", top.Vorgang.Beratungsfolge.Single().Beschluss!.Name);
    }

    /// <summary>Services the import does not reach.</summary>
    public class Unused : DispatchProxy
    {
        /// <summary>
        /// DispatchProxy.Create builds a class implementing T at run time; every call lands in
        /// Invoke and throws with the method name.
        /// </summary>
        public static T Of<T>() where T : class => Create<T, Unused>();
        protected override object? Invoke(MethodInfo? method, object?[]? args) => throw new NotSupportedException(method?.Name);
    }
}
