/*
 * Checks that the encrypted SQLite file the program uses is built by its migrations to match the
 * EF model, round-trips media with Anlagen and Koerperschaften and task parameters, and rejects a
 * wrong key. Each test instance gets a fresh temporary folder that the constructor migrates under
 * a fixed key. Tests write through one context and read through a new one, so values come from the
 * file. Query runs raw SQL on the context's connection and joins each row's columns with "|".
 * Dispose clears the connection pools before deleting the folder.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Newtonsoft.Json.Linq;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using Xunit;

namespace Data.Tests;

/// <summary>
/// Each test gets its own folder with a rich2.sqlite built by the program's migrations, opened as
/// the program opens it (RichDbContext(dataPath, key)).
/// </summary>
public sealed class DatabaseTests : IDisposable
{
    /// <summary>
    /// Open with no key argument uses this same 32-byte key, so every context in a test reads the
    /// file it was written with.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    private readonly string dir = Directory.CreateTempSubdirectory("richdb").FullName;

    public DatabaseTests()
    {
        // xUnit builds a new instance for each test, so each test starts from an empty, fully
        // migrated file.
        using var db = Open();
        db.Database.Migrate();
    }

    public void Dispose()
    {
        // Pooled connections keep the file open, and deleting the folder first would fail.
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }

    private RichDbContext Open(byte[]? key = null) => new(dir, key ?? Key);

    private static SqliteConnection Raw(RichDbContext db) => (SqliteConnection)db.Database.GetDbConnection();

    private static List<string> Query(RichDbContext db, string sql, params object[] args)
    {
        using var command = Raw(db).CreateCommand();
        command.CommandText = sql;
        // Arguments bind in order as $p0, $p1, …, matching the placeholders in sql.
        for (var i = 0; i < args.Length; i++) command.Parameters.AddWithValue($"$p{i}", args[i]);
        using var reader = command.ExecuteReader();
        var rows = new List<string>();
        while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
        return rows;
    }

    [Fact]
    public void MigrateCreatesExactlyTheModelsSchema()
    {
        using var db = Open();
        Assert.False(db.Database.HasPendingModelChanges());
        Assert.Equal(["20260304125905_Initial", "20260310090000_NewsKategorieIdParent"], db.Database.GetAppliedMigrations());

        var model = db.Model.GetRelationalModel();
        var tables = Query(db, "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '__EFMigrations%'");
        Assert.Equal(model.Tables.Select(t => t.Name).Order(), tables.Order());
        foreach (var table in model.Tables)
        {
            Assert.Equal(table.Columns.Select(c => $"{c.Name}|{c.StoreType}|{(c.IsNullable ? 0 : 1)}").Order(),
                Query(db, "SELECT name, type, \"notnull\" FROM pragma_table_info($p0)", table.Name).Order());
            // Foreign keys are compared per column as principal table, column and delete action.
            // Any model action other than Cascade is expected as "NO ACTION".
            Assert.Equal(table.ForeignKeyConstraints.SelectMany(f => f.Columns.Select(c => $"{f.PrincipalTable.Name}|{c.Name}|{(f.OnDeleteAction == ReferentialAction.Cascade ? "CASCADE" : "NO ACTION")}")).Order(),
                Query(db, "SELECT \"table\", \"from\", on_delete FROM pragma_foreign_key_list($p0)", table.Name).Order());
            // origin 'c' keeps only indexes made by CREATE INDEX and drops those SQLite creates
            // for primary keys and unique constraints.
            Assert.Equal(table.Indexes.Select(i => i.Name).Order(),
                Query(db, "SELECT name FROM pragma_index_list($p0) WHERE origin = 'c'", table.Name).Order());
        }
        // This is checked without the origin filter, so it holds however the index was created.
        Assert.Contains("IX_NewsKategorie_IdParent", Query(db, "SELECT name FROM pragma_index_list('NewsKategorie')"));
    }

    [Fact]
    public void MediaWithAnlagenAndKoerperschaftenRoundTrips()
    {
        using (var db = Open())
        {
            db.Medias.Add(new Media
            {
                Id = 10, Typ = "D", Name = "Vorlage",
                Anlagen = [new Media { Id = 11, Typ = "A", Name = "Anlage 1" }, new Media { Id = 12, Typ = "A", Name = "Anlage 2" }],
                Koerperschaften = [new Koerperschaft { Id = 3, GesamteBezeichnung = "Frau A" }]
            });
            db.SaveChanges();
        }
        // A new context tracks nothing, so the assertions below read what was stored.
        using (var db = Open())
        {
            var media = db.Medias.Single(m => m.Id == 10);
            Assert.Equal(["Anlage 1", "Anlage 2"], media.Anlagen.Select(a => a.Name).Order());
            Assert.Equal(3, Assert.Single(media.Koerperschaften).Id);
            // An Anlage is a Media of its own and carries no Anlagen back.
            Assert.Empty(db.Medias.Single(m => m.Id == 11).Anlagen);
        }
    }

    [Fact]
    public void RichTaskParametersComeBackAsTheTasksReadThem()
    {
        int id;
        using (var db = Open())
        {
            var task = new RichTask { Type = TaskType.DownloadVorgangTask, Parameters = new() { ["id"] = 5, ["typ"] = "D", ["idTops"] = new List<int> { 1, 2 } } };
            db.RichTasks.Add(task);
            db.SaveChanges();
            id = task.Id;
        }
        using (var db = Open())
        {
            Assert.Equal("DownloadVorgangTask", Query(db, "SELECT Type FROM RichTasks").Single());
            var task = db.RichTasks.Single(t => t.Id == id);
            Assert.Equal(TaskType.DownloadVorgangTask, task.Type);
            // Numbers come back as long (5 becomes 5L) and lists as JArray, the JSON types the
            // tasks cast from.
            Assert.Equal(5L, (long)task.Parameters["id"]);
            Assert.Equal("D", (string)task.Parameters["typ"]);
            Assert.Equal([1, 2], ((JArray)task.Parameters["idTops"]).Select(t => (int)t));
            // A change inside the dictionary is saved like any other change.
            task.Parameters["id"] = 6;
            db.SaveChanges();
        }
        using (var db = Open())
            Assert.Equal(6L, db.RichTasks.Single(t => t.Id == id).Parameters["id"]);
    }

    [Fact]
    public void WrongKeyCannotReadTheFile()
    {
        // A plaintext SQLite file begins with the 15 bytes "SQLite format 3". Their absence shows
        // the file is encrypted.
        Assert.False(File.ReadAllBytes(Path.Combine(dir, "rich2.sqlite")).Take(15).SequenceEqual("SQLite format 3"u8.ToArray()));
        // XOR with 0xFF flips every bit, so no byte matches the right key.
        var wrong = Key.Select(b => (byte)(b ^ 0xFF)).ToArray();
        Assert.Throws<SqliteException>(() =>
        {
            using var db = Open(wrong);
            db.Termine.Count();
        });
        // Reopening with the right key shows the failed attempt left the file readable.
        using var right = Open();
        Assert.Equal(0, right.Termine.Count());
    }
}
