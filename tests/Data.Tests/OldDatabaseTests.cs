using LibData.classes.zendeno;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Data.Tests;

/// <summary>
/// The older app's rich.sqlite as CheckLoginInteractor.MigrateOldDatabase opens it.
/// </summary>
public sealed class OldDatabaseTests : IDisposable
{
    private static readonly byte[] Key = Enumerable.Range(100, 32).Select(i => (byte)i).ToArray();
    private readonly string dir = Directory.CreateTempSubdirectory("richold").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void MigrateRunsTheOlderMigrationsAndPropertiesAreRead()
    {
        using (var db = new RichDbContextOld(dir, Key))
        {
            db.Database.Migrate();
            Assert.Equal(7, db.Database.GetAppliedMigrations().Count());
            Assert.Equal("20240214081455_AddRelationsTop", db.Database.GetAppliedMigrations().Last());
            db.Database.ExecuteSqlRaw("INSERT INTO UserSettings (Name, Value, Type) VALUES ('properties.rim.name', 'Stadt', 'String'), ('userid', '4', 'Int32')");
        }
        using (var db = new RichDbContextOld(dir, Key))
        {
            db.Database.Migrate();
            var property = Assert.Single(db.RimProperties.AsNoTracking());
            Assert.Equal(("rim.name", "Stadt"), (property.Key, property.Value));
        }
        SqliteConnection.ClearAllPools();
        Assert.Throws<SqliteException>(() => new RichDbContextOld(dir, Key.Reverse().ToArray()).Database.GetAppliedMigrations().ToList());
    }
}
