/*
 * Reverts the schema by removing every table named in Down, using Entity Framework Core's
 * migration builder. It first removes the eight foreign keys that four tables hold to Medias, then
 * drops the tables one by one. The order of calls matters, because a database refuses to drop a
 * table while a constraint elsewhere still points to it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <summary>
        /// Entity Framework calls Down when this migration is rolled back, running the queued
        /// operations in the order written here.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These eight foreign keys all point from Genehmigungsvermerke, NewsItem, Tops or
            // Vorgaenge to Medias. Removing them first lets Medias be dropped while those four
            // tables still exist.
            migrationBuilder.DropForeignKey(
                name: "FK_Genehmigungsvermerke_Medias_Idbeschluss",
                table: "Genehmigungsvermerke");

            migrationBuilder.DropForeignKey(
                name: "FK_NewsItem_Medias_Idbild",
                table: "NewsItem");

            migrationBuilder.DropForeignKey(
                name: "FK_Tops_Medias_Idanlage",
                table: "Tops");

            migrationBuilder.DropForeignKey(
                name: "FK_Tops_Medias_Idbeschluss",
                table: "Tops");

            migrationBuilder.DropForeignKey(
                name: "FK_Tops_Medias_Idvorlage",
                table: "Tops");

            migrationBuilder.DropForeignKey(
                name: "FK_Vorgaenge_Medias_Idbeschluss",
                table: "Vorgaenge");

            migrationBuilder.DropForeignKey(
                name: "FK_Vorgaenge_Medias_Idniederschrift",
                table: "Vorgaenge");

            migrationBuilder.DropForeignKey(
                name: "FK_Vorgaenge_Medias_Idvorlage",
                table: "Vorgaenge");

            // This first group of tables is dropped before the tables further down. If a drop is
            // moved earlier, it may fail when a table still in place keeps a foreign key to it.
            migrationBuilder.DropTable(
                name: "Annotations");

            migrationBuilder.DropTable(
                name: "Beratungen");

            migrationBuilder.DropTable(
                name: "ChannelKoerperschaft");

            migrationBuilder.DropTable(
                name: "Fraktionen");

            migrationBuilder.DropTable(
                name: "Gremien");

            migrationBuilder.DropTable(
                name: "GruppeKoerperschaft");

            migrationBuilder.DropTable(
                name: "MediaKoerperschaft");

            migrationBuilder.DropTable(
                name: "MediaMedia");

            migrationBuilder.DropTable(
                name: "Messages");

            migrationBuilder.DropTable(
                name: "NewInformationItems");

            migrationBuilder.DropTable(
                name: "RichLogs");

            migrationBuilder.DropTable(
                name: "RichPreferences");

            migrationBuilder.DropTable(
                name: "RichTasks");

            migrationBuilder.DropTable(
                name: "Rights");

            migrationBuilder.DropTable(
                name: "SystemgroupKoerperschaft");

            migrationBuilder.DropTable(
                name: "TerminMedia");

            migrationBuilder.DropTable(
                name: "TopAnhaenge");

            migrationBuilder.DropTable(
                name: "UserSettings");

            migrationBuilder.DropTable(
                name: "Volltextindizes");

            migrationBuilder.DropTable(
                name: "VorgangMedia");

            migrationBuilder.DropTable(
                name: "Channels");

            migrationBuilder.DropTable(
                name: "Gruppen");

            migrationBuilder.DropTable(
                name: "Koerperschaften");

            migrationBuilder.DropTable(
                name: "Systemgroups");

            // Medias goes before NewsItem, Tops, Vorgaenge and Genehmigungsvermerke. This only
            // succeeds because their Medias foreign keys were dropped at the start of this method.
            migrationBuilder.DropTable(
                name: "Medias");

            migrationBuilder.DropTable(
                name: "NewsItem");

            migrationBuilder.DropTable(
                name: "Tops");

            migrationBuilder.DropTable(
                name: "NewsKategorie");

            migrationBuilder.DropTable(
                name: "Vorgaenge");

            migrationBuilder.DropTable(
                name: "Genehmigungsvermerke");

            // Termine is dropped last, so it is removed only after every other table in this list
            // is gone.
            migrationBuilder.DropTable(
                name: "Termine");
        }
    }
}
