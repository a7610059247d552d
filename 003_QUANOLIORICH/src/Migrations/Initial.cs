/*
 * Rolls back the database schema that this Entity Framework Core migration creates, with nullable
 * reference annotations turned off for the file. Down first removes the foreign keys that point
 * from Genehmigungsvermerke, NewsItem, Tops and Vorgaenge to Medias, and then drops every table in
 * a fixed order. The order matters because a database will not drop a table while a remaining
 * table still holds a foreign key to it. EF Core runs these operations in sequence when the
 * migration is reverted.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace QUANOLIO_RICH.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These constraints are removed before any table is dropped so that Medias can be
            // dropped later while NewsItem, Tops, Vorgaenge and Genehmigungsvermerke still exist.
            // Without this step, dropping Medias would fail on their remaining references.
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

            // The tables from here through Volltextindizes are dropped before Channels, Gruppen,
            // Koerperschaften, NewsKategorie and Systemgroups. Moving a drop so that a table goes
            // before one that still references it makes the rollback fail partway.
            migrationBuilder.DropTable(
                name: "Annotations");

            migrationBuilder.DropTable(
                name: "Beratungen");

            migrationBuilder.DropTable(
                name: "ChannelKoerperschaft");

            migrationBuilder.DropTable(
                name: "FavoritesCollections");

            migrationBuilder.DropTable(
                name: "FavoritesItems");

            migrationBuilder.DropTable(
                name: "Fraktionen");

            migrationBuilder.DropTable(
                name: "Gremien");

            migrationBuilder.DropTable(
                name: "GruppeKoerperschaft");

            migrationBuilder.DropTable(
                name: "KoerperschaftMedia");

            migrationBuilder.DropTable(
                name: "KoerperschaftSystemgroup");

            migrationBuilder.DropTable(
                name: "MediaMedia");

            migrationBuilder.DropTable(
                name: "MediaTermin");

            migrationBuilder.DropTable(
                name: "MediaVorgang");

            migrationBuilder.DropTable(
                name: "MediaVorgang1");

            migrationBuilder.DropTable(
                name: "Messages");

            migrationBuilder.DropTable(
                name: "NewInformationItems");

            migrationBuilder.DropTable(
                name: "NewsItemNewsKategorie");

            migrationBuilder.DropTable(
                name: "Relations");

            migrationBuilder.DropTable(
                name: "RichSettings");

            migrationBuilder.DropTable(
                name: "RichTasks");

            migrationBuilder.DropTable(
                name: "RimProperties");

            migrationBuilder.DropTable(
                name: "UserSettings");

            migrationBuilder.DropTable(
                name: "Volltextindizes");

            migrationBuilder.DropTable(
                name: "Channels");

            migrationBuilder.DropTable(
                name: "Gruppen");

            migrationBuilder.DropTable(
                name: "Koerperschaften");

            migrationBuilder.DropTable(
                name: "NewsKategorie");

            migrationBuilder.DropTable(
                name: "Systemgroups");

            // Medias can go here, ahead of the four tables that referenced it, only because their
            // foreign keys to it were dropped at the start of the method.
            migrationBuilder.DropTable(
                name: "Medias");

            migrationBuilder.DropTable(
                name: "NewsItem");

            migrationBuilder.DropTable(
                name: "Tops");

            migrationBuilder.DropTable(
                name: "Vorgaenge");

            migrationBuilder.DropTable(
                name: "Genehmigungsvermerke");

            // Termine is the last table removed, after every other table in this method has been
            // dropped.
            migrationBuilder.DropTable(
                name: "Termine");
        }
    }
}
