using System;
using System.Data.Common;
using System.IO;
using Microsoft.EntityFrameworkCore;
using LibData.zendeNo;


namespace LibData.classes.zendeno
{
    public class RichDbContext : RichDbContextBase
    {
        protected const string SQLCIPHER_LICENSE = "YOUR_SQLCIPHER_LICENSE";
        protected string DbPath;
        public static string DbPassword;
        /// <summary>
        /// The old app's client folder (it was SC.ClientPath, which is not built).
        /// </summary>
        public static string ClientPath;

        public RichDbContext() {
            // Path.Combine throws when ClientPath is null.
            DbPath = Path.Combine(ClientPath, "data", "RICH.sqlite");
            var connection = Database.GetDbConnection();
            connection.Open();

            using (var command = connection.CreateCommand()) {
                // The password goes in as a hex key literal inside double quotes, so any double
                // quote in it is doubled.
                command.CommandText = $"PRAGMA key = \"x'{DbPassword?.Replace("\"", "\"\"")}'\";";
                command.ExecuteNonQuery();
            }

            using (var command = connection.CreateCommand()) {
                command.CommandText = $"PRAGMA cipher_license = '{SQLCIPHER_LICENSE}';";
                command.ExecuteNonQuery();
            }
        }

        public RichDbContext(DbContextOptions options) : base(options) {
            DbPath = "Migration.sqlite";
        }

        protected override void OnConfiguring(DbContextOptionsBuilder builder) {
            builder.UseSqlite("Filename=" + DbPath);
        }

        public static void UpdateOrCreate() {
            using (var context = new RichDbContext()) {
                context.Database.Migrate();
                // Runs only when the file exists after migrating. The journal mode is set on the
                // connection the constructor already opened.
                if (File.Exists(context.DbPath))
                {
                    using (var command = context.Database.GetDbConnection().CreateCommand()) {
                        command.CommandText = "PRAGMA journal_mode = WAL;";
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
