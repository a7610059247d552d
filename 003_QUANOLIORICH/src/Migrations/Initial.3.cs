#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace QUANOLIO_RICH.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Join table for the many-to-many link between appointments and templates. The
            // referenced tables Termine and Medias must already exist when this runs, or the
            // foreign keys cannot be created.
            migrationBuilder.CreateTable(
                name: "MediaTermin",
                columns: table => new
                {
                    TerminId = table.Column<int>(type: "INTEGER", nullable: false),
                    VorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key order is TerminId first, so lookups by appointment use the key's
                    // leading column; lookups by template alone do not.
                    table.PrimaryKey("PK_MediaTermin", x => new { x.TerminId, x.VorlagenMediaId });
                    // Deleting a template removes its appointment links, never the appointment
                    // itself.
                    table.ForeignKey(
                        name: "FK_MediaTermin_Medias_VorlagenMediaId",
                        column: x => x.VorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an appointment removes only its link rows, so no link row can point
                    // at a missing appointment.
                    table.ForeignKey(
                        name: "FK_MediaTermin_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "NewsItemNewsKategorie",
                columns: table => new
                {
                    KategorienId = table.Column<int>(type: "INTEGER", nullable: false),
                    NewsId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // KategorienId leads the key, so one news item can carry many categories, but
                    // a given category can be attached to it only once.
                    table.PrimaryKey("PK_NewsItemNewsKategorie", x => new { x.KategorienId, x.NewsId });
                    table.ForeignKey(
                        name: "FK_NewsItemNewsKategorie_NewsItem_NewsId",
                        column: x => x.NewsId,
                        principalTable: "NewsItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_NewsItemNewsKategorie_NewsKategorie_KategorienId",
                        column: x => x.KategorienId,
                        principalTable: "NewsKategorie",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // VorgangGuid is stored as TEXT because SQLite has no native GUID type; the
            // Vorgaenge.Guid column must use the same text format for the foreign key to match.
            migrationBuilder.CreateTable(
                name: "MediaVorgang",
                columns: table => new
                {
                    ErgaenzendeVorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    VorgangGuid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each template and case pair unique within this role;
                    // inserting the same pair twice fails, while the same template may appear for
                    // many cases.
                    table.PrimaryKey("PK_MediaVorgang", x => new { x.ErgaenzendeVorlagenMediaId, x.VorgangGuid });
                    table.ForeignKey(
                        name: "FK_MediaVorgang_Medias_ErgaenzendeVorlagenMediaId",
                        column: x => x.ErgaenzendeVorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a case cascades to its template links in this table, and in
                    // MediaVorgang1 through its own cascade.
                    table.ForeignKey(
                        name: "FK_MediaVorgang_Vorgaenge_VorgangGuid",
                        column: x => x.VorgangGuid,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MediaVorgang1",
                columns: table => new
                {
                    KorrespondierendeVorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    Vorgang1Guid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // A second join table between Medias and Vorgaenge, separate from
                    // MediaVorgang, so a template can be linked to the same case in both roles at
                    // once; each role keeps its own rows and its own composite key.
                    table.PrimaryKey("PK_MediaVorgang1", x => new { x.KorrespondierendeVorlagenMediaId, x.Vorgang1Guid });
                    table.ForeignKey(
                        name: "FK_MediaVorgang1_Medias_KorrespondierendeVorlagenMediaId",
                        column: x => x.KorrespondierendeVorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MediaVorgang1_Vorgaenge_Vorgang1Guid",
                        column: x => x.Vorgang1Guid,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
