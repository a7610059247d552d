using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LibData.classes.dao;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Internal;

namespace LibData.classes.zendeno
{
    /// <summary>
    /// Opens the older app's rich.sqlite in a tenant's data folder, so its data can be taken over
    /// into the new database.
    /// </summary>
    public class RichDbContextOld : RichDbContextBase
    {
        protected string DbPath;

        public DbSet<RimProperty> RimProperties { get; set; }

        public RichDbContextOld(string path, byte[] key)
        {
            DbPath = Path.Combine(path, "rich.sqlite");
            var connection = Database.GetDbConnection();
            connection.Open();

            using (var command = connection.CreateCommand())
            {
                // The older app kept the file with SQLCipher (see the cipher_license in
                // RichDbContext), so it is read in SQLCipher 4's scheme. The key is sent raw as hex,
                // e.g. bytes 0x0A,0xFF become x'0AFF', before any other statement.
                command.CommandText = $"PRAGMA cipher = 'sqlcipher'; PRAGMA legacy = 4; PRAGMA key = \"x'{BitConverter.ToString(key).Replace("-", string.Empty)}'\";";
                command.ExecuteNonQuery();
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            // Migrate runs the older app's migrations (they name RichDbContext), so a file of an
            // older version gets the last old schema first. That schema is not compared with
            // this model. The import reads navigations it does not include, so they load lazily.
            builder.UseLazyLoadingProxies(o => o.IgnoreNonVirtualNavigations())
                .UseSqlite("Filename=" + DbPath)
                .ReplaceService<IMigrationsAssembly, OldMigrationsAssembly>()
                .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // The older schema has no table of its own for these: they are the user settings
            // "properties.KEY", read here without the prefix.
            modelBuilder.Entity<RimProperty>().HasNoKey()
                .ToSqlQuery("SELECT substr(Name, 12) AS \"Key\", Value FROM UserSettings WHERE Name LIKE 'properties.%'");
        }

#pragma warning disable EF1001 // EF's own migration lookup, only matched against RichDbContext
        private class OldMigrationsAssembly : MigrationsAssembly
        {
            public OldMigrationsAssembly(ICurrentDbContext currentContext, IDbContextOptions options, IMigrationsIdGenerator idGenerator, IDiagnosticsLogger<DbLoggerCategory.Migrations> logger)
                : base(currentContext, options, idGenerator, logger) { }

            public override IReadOnlyDictionary<string, TypeInfo> Migrations { get; } = new SortedList<string, TypeInfo>(
                typeof(RichDbContext).Assembly.DefinedTypes
                    .Where(t => t.IsSubclassOf(typeof(Migration)) && t.GetCustomAttribute<DbContextAttribute>()?.ContextType == typeof(RichDbContext))
                    .ToDictionary(t => t.GetCustomAttribute<MigrationAttribute>().Id));
        }
#pragma warning restore EF1001
    }
}
