using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean or date type: bool columns hold INTEGER 0 or 1 and DateTime
            // columns hold TEXT, so date comparisons in SQL are text comparisons. The key is the
            // text Idrich; the int Id is nullable and not unique.
            migrationBuilder.CreateTable(
                name: "Annotations",
                columns: table => new
                {
                    Idrich = table.Column<string>(type: "TEXT", nullable: false),
                    Anzeigen = table.Column<bool>(type: "INTEGER", nullable: false),
                    Erstelltam = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Erstelltvonid = table.Column<int>(type: "INTEGER", nullable: false),
                    Geaendertam = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Geaendertvonid = table.Column<int>(type: "INTEGER", nullable: true),
                    Id = table.Column<int>(type: "INTEGER", nullable: true),
                    Idfraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    Idherkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Notiz = table.Column<string>(type: "TEXT", nullable: true),
                    ParameterSerialized = table.Column<string>(type: "TEXT", nullable: true),
                    Text = table.Column<string>(type: "TEXT", nullable: true),
                    Typherkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Annotations", x => x.Idrich);
                });

            // Id is not marked Autoincrement, unlike RichLogs or Medias. The same holds for
            // Gremien, Gruppen, Koerperschaften, Messages, NewsKategorie, Termine, Channels and
            // NewsItem.
            migrationBuilder.CreateTable(
                name: "Fraktionen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    Eigene = table.Column<bool>(type: "INTEGER", nullable: false),
                    Gruppierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Fraktionen", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Gremien",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    Eigenes = table.Column<bool>(type: "INTEGER", nullable: false),
                    Gruppierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Gremien", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Gruppen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Erstellt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdBesitzer = table.Column<int>(type: "INTEGER", nullable: false),
                    IdFraktion = table.Column<int>(type: "INTEGER", nullable: false),
                    IsAdmin = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Gruppen", x => x.Id);
                });

            // IdFraktion is a plain nullable number with no key to Fraktionen, so it can hold a
            // value that has no matching Fraktion.
            migrationBuilder.CreateTable(
                name: "Koerperschaften",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    GesamteBezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    IdFraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    IdTypKoerperschaft = table.Column<int>(type: "INTEGER", nullable: false),
                    Nachname = table.Column<string>(type: "TEXT", nullable: true),
                    Vorname = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Koerperschaften", x => x.Id);
                });

            // IdChannel, IdKoerperschaft and IdParent carry no foreign key, so a message can refer
            // to rows that do not exist here.
            migrationBuilder.CreateTable(
                name: "Messages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Erstellt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Geloescht = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdChannel = table.Column<int>(type: "INTEGER", nullable: false),
                    IdKoerperschaft = table.Column<int>(type: "INTEGER", nullable: false),
                    IdParent = table.Column<int>(type: "INTEGER", nullable: true),
                    System = table.Column<bool>(type: "INTEGER", nullable: false),
                    Text = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Messages", x => x.Id);
                });

            // NewInformationItemId is the surrogate key. Id is neither unique nor indexed, so one
            // Id can appear in several rows, for instance with different Typ values.
            migrationBuilder.CreateTable(
                name: "NewInformationItems",
                columns: table => new
                {
                    NewInformationItemId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Ablage = table.Column<bool>(type: "INTEGER", nullable: false),
                    Doktyp = table.Column<string>(type: "TEXT", nullable: true),
                    Gelesen = table.Column<bool>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NewInformationItems", x => x.NewInformationItemId);
                });

            migrationBuilder.CreateTable(
                name: "NewsKategorie",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    IdStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NewsKategorie", x => x.Id);
                });

            // Autoincrement makes SQLite never reuse the key of a deleted row, so keys keep rising
            // after deletions. The same holds for every table marked this way.
            migrationBuilder.CreateTable(
                name: "RichLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Success = table.Column<bool>(type: "INTEGER", nullable: false),
                    Text = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RichLogs", x => x.Id);
                });

            // One row per Bezeichnung. The TEXT key is compared case-sensitively, so names
            // differing only in case are separate rows.
            migrationBuilder.CreateTable(
                name: "RichPreferences",
                columns: table => new
                {
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    Einstellung = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RichPreferences", x => x.Bezeichnung);
                });

            migrationBuilder.CreateTable(
                name: "RichTasks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Action = table.Column<int>(type: "INTEGER", nullable: false),
                    Attempts = table.Column<int>(type: "INTEGER", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Done = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ErrorText = table.Column<string>(type: "TEXT", nullable: true),
                    InfoText = table.Column<string>(type: "TEXT", nullable: true),
                    LastAttempt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RichTasks", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Systemgroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Erstellt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdHerkunft = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Systemgroups", x => x.Id);
                });

            // Termine is referenced four times by Medias and also by Tops, Genehmigungsvermerke
            // and TerminMedia. Only TerminMedia cascades, so a Termin still referenced elsewhere
            // cannot be deleted while foreign keys are enforced.
            migrationBuilder.CreateTable(
                name: "Termine",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Aktualisiert = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Beginn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Bemerkung = table.Column<string>(type: "TEXT", nullable: true),
                    Ende = table.Column<DateTime>(type: "TEXT", nullable: false),
                    GesamteUebersicht = table.Column<string>(type: "TEXT", nullable: true),
                    Gremium = table.Column<string>(type: "TEXT", nullable: true),
                    Idfraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    Idgremium = table.Column<int>(type: "INTEGER", nullable: true),
                    Idstatusel = table.Column<int>(type: "INTEGER", nullable: false),
                    Idstatusns = table.Column<int>(type: "INTEGER", nullable: false),
                    Idtermintyp = table.Column<int>(type: "INTEGER", nullable: false),
                    Ort = table.Column<string>(type: "TEXT", nullable: true),
                    Uebersicht = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceCode = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceId = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceLink = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceLinkDescription = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceNotice = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceSystem = table.Column<string>(type: "TEXT", nullable: true),
                    VideoconferenceTiptext = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Termine", x => x.Id);
                });

            // One row per Name, compared case-sensitively like the RichPreferences key.
            migrationBuilder.CreateTable(
                name: "UserSettings",
                columns: table => new
                {
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserSettings", x => x.Name);
                });

            // VolltextindexId is the surrogate key. Id and Typ carry no unique constraint, so the
            // same pair may occur more than once.
            migrationBuilder.CreateTable(
                name: "Volltextindizes",
                columns: table => new
                {
                    VolltextindexId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: true),
                    Volltext = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Volltextindizes", x => x.VolltextindexId);
                });

            // The composite key allows each Koerperschaft at most once per Gruppe. Both keys
            // cascade, so deleting either side removes only the link rows.
            migrationBuilder.CreateTable(
                name: "GruppeKoerperschaft",
                columns: table => new
                {
                    GruppeId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GruppeKoerperschaft", x => new { x.GruppeId, x.KoerperschaftId });
                    table.ForeignKey(
                        name: "FK_GruppeKoerperschaft_Gruppen_GruppeId",
                        column: x => x.GruppeId,
                        principalTable: "Gruppen",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_GruppeKoerperschaft_Koerperschaften_KoerperschaftId",
                        column: x => x.KoerperschaftId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // KoerperschaftId is nullable and has no delete action, so a Koerperschaft that still
            // has Rights cannot be deleted while foreign keys are enforced. Rights with no
            // Koerperschaft are allowed.
            migrationBuilder.CreateTable(
                name: "Rights",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    HasRight = table.Column<bool>(type: "INTEGER", nullable: false),
                    KoerperschaftId = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Rights", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Rights_Koerperschaften_KoerperschaftId",
                        column: x => x.KoerperschaftId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id");
                });

            // IdSystemgroup is nullable with no delete action, so a Systemgroup that still has
            // channels cannot be deleted while foreign keys are enforced.
            migrationBuilder.CreateTable(
                name: "Channels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    IdSystemgroup = table.Column<int>(type: "INTEGER", nullable: true),
                    Erstellt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdBesitzer = table.Column<int>(type: "INTEGER", nullable: true),
                    IdHerkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Channels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Channels_Systemgroups_IdSystemgroup",
                        column: x => x.IdSystemgroup,
                        principalTable: "Systemgroups",
                        principalColumn: "Id");
                });

            // Same shape as GruppeKoerperschaft: one row per pair, and deleting either side
            // removes the link by cascade.
            migrationBuilder.CreateTable(
                name: "SystemgroupKoerperschaft",
                columns: table => new
                {
                    SystemgroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SystemgroupKoerperschaft", x => new { x.SystemgroupId, x.KoerperschaftId });
                    table.ForeignKey(
                        name: "FK_SystemgroupKoerperschaft_Koerperschaften_KoerperschaftId",
                        column: x => x.KoerperschaftId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SystemgroupKoerperschaft_Systemgroups_SystemgroupId",
                        column: x => x.SystemgroupId,
                        principalTable: "Systemgroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ChannelKoerperschaft is created after Channels, which it references. One row per
            // pair, and both keys cascade.
            migrationBuilder.CreateTable(
                name: "ChannelKoerperschaft",
                columns: table => new
                {
                    ChannelId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ChannelKoerperschaft", x => new { x.ChannelId, x.KoerperschaftId });
                    table.ForeignKey(
                        name: "FK_ChannelKoerperschaft_Channels_ChannelId",
                        column: x => x.ChannelId,
                        principalTable: "Channels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ChannelKoerperschaft_Koerperschaften_KoerperschaftId",
                        column: x => x.KoerperschaftId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Beratungen is keyed by the TEXT GUID. Its keys to Medias and Vorgaenge are added at
            // the end because both tables are created later; the indexes on those columns are
            // created first.
            migrationBuilder.CreateTable(
                name: "Beratungen",
                columns: table => new
                {
                    GUID = table.Column<string>(type: "TEXT", nullable: false),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    VorgangGUID = table.Column<string>(type: "TEXT", nullable: true),
                    Abstimmung = table.Column<string>(type: "TEXT", nullable: true),
                    Anzahlabstimmung = table.Column<int>(type: "INTEGER", nullable: true),
                    Gremium = table.Column<string>(type: "TEXT", nullable: true),
                    Idblocknummer = table.Column<int>(type: "INTEGER", nullable: true),
                    Idgremium = table.Column<int>(type: "INTEGER", nullable: true),
                    Idstatusns = table.Column<int>(type: "INTEGER", nullable: true),
                    Idtermin = table.Column<int>(type: "INTEGER", nullable: true),
                    Termin = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Beratungen", x => x.GUID);
                });

            // TerminId is the only foreign key declared here. Idbeschluss gets its key at the end,
            // while Idgremium, Idherkunft and Idkennung are plain numbers with no constraint.
            migrationBuilder.CreateTable(
                name: "Genehmigungsvermerke",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Abweichend = table.Column<int>(type: "INTEGER", nullable: true),
                    Doktyp = table.Column<string>(type: "TEXT", nullable: true),
                    Idgremium = table.Column<int>(type: "INTEGER", nullable: true),
                    Idherkunft = table.Column<int>(type: "INTEGER", nullable: true),
                    Idkennung = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Genehmigungsvermerke", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Genehmigungsvermerke_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id");
                });

            // Only the Koerperschaft side can be declared here, because Medias is created later;
            // the MediaId key is added at the end.
            migrationBuilder.CreateTable(
                name: "MediaKoerperschaft",
                columns: table => new
                {
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MediaKoerperschaft", x => new { x.MediaId, x.KoerperschaftId });
                    table.ForeignKey(
                        name: "FK_MediaKoerperschaft_Koerperschaften_KoerperschaftId",
                        column: x => x.KoerperschaftId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Neither foreign key can be declared here, since Medias does not exist yet; both are
            // added at the end. Sort is not part of the key, so the same pair cannot appear twice
            // at different positions.
            migrationBuilder.CreateTable(
                name: "MediaMedia",
                columns: table => new
                {
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    AnlageId = table.Column<int>(type: "INTEGER", nullable: false),
                    Sort = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MediaMedia", x => new { x.MediaId, x.AnlageId });
                });

            // MediaId is the generated key. The Id column is neither unique nor indexed, so one Id
            // can appear in several rows and lookups by Id scan the table.
            migrationBuilder.CreateTable(
                name: "Medias",
                columns: table => new
                {
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Aktualisiert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AnlageBeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Betreff = table.Column<string>(type: "TEXT", nullable: true),
                    Bookmarktext = table.Column<string>(type: "TEXT", nullable: true),
                    Dateigroesse = table.Column<long>(type: "INTEGER", nullable: false),
                    Dateiname = table.Column<string>(type: "TEXT", nullable: true),
                    Doktyp = table.Column<string>(type: "TEXT", nullable: true),
                    Doktypzusatz = table.Column<string>(type: "TEXT", nullable: true),
                    Existiert = table.Column<bool>(type: "INTEGER", nullable: false),
                    Exportiert = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    IdBesitzer = table.Column<int>(type: "INTEGER", nullable: false),
                    Idherkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Idkennung = table.Column<int>(type: "INTEGER", nullable: true),
                    IsPlaceholder = table.Column<bool>(type: "INTEGER", nullable: false),
                    Kurzname = table.Column<string>(type: "TEXT", nullable: true),
                    Link = table.Column<string>(type: "TEXT", nullable: true),
                    Linktype = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    NewsItemId = table.Column<int>(type: "INTEGER", nullable: true),
                    Nummer = table.Column<string>(type: "TEXT", nullable: true),
                    Papierkorb = table.Column<bool>(type: "INTEGER", nullable: false),
                    ParameterSerialized = table.Column<string>(type: "TEXT", nullable: true),
                    PdfPasswordProtection = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<long>(type: "INTEGER", nullable: true),
                    TerminId = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId1 = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId2 = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId3 = table.Column<int>(type: "INTEGER", nullable: true),
                    TopId = table.Column<int>(type: "INTEGER", nullable: true),
                    Topnr = table.Column<string>(type: "TEXT", nullable: true),
                    Typ = table.Column<string>(type: "TEXT", nullable: true),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Volltexterstellt = table.Column<bool>(type: "INTEGER", nullable: false),
                    VorgangGuid = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Medias", x => x.MediaId);
                    // TerminId to TerminId3 each get their own key and index, with no delete
                    // action on any of them.
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId1",
                        column: x => x.TerminId1,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId2",
                        column: x => x.TerminId2,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId3",
                        column: x => x.TerminId3,
                        principalTable: "Termine",
                        principalColumn: "Id");
                });

            // IdKategorie cascades: deleting a NewsKategorie deletes all its NewsItems. Idbild is
            // nullable with no delete action, so a Media used as an Idbild cannot be deleted while
            // foreign keys are enforced.
            migrationBuilder.CreateTable(
                name: "NewsItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Idbild = table.Column<int>(type: "INTEGER", nullable: true),
                    IdKategorie = table.Column<int>(type: "INTEGER", nullable: false),
                    Author = table.Column<string>(type: "TEXT", nullable: true),
                    Betreff = table.Column<string>(type: "TEXT", nullable: true),
                    Erstelltam = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendertam = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GueltigBis = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GueltigVon = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    Inhalt = table.Column<string>(type: "TEXT", nullable: true),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NewsItem", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NewsItem_Medias_Idbild",
                        column: x => x.Idbild,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_NewsItem_NewsKategorie_IdKategorie",
                        column: x => x.IdKategorie,
                        principalTable: "NewsKategorie",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // TerminMedia allows each Media once per Termin. Both keys cascade, so the link goes
            // with either side, while Sort stays outside the key.
            migrationBuilder.CreateTable(
                name: "TerminMedia",
                columns: table => new
                {
                    TerminId = table.Column<int>(type: "INTEGER", nullable: false),
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    Sort = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TerminMedia", x => new { x.TerminId, x.MediaId });
                    table.ForeignKey(
                        name: "FK_TerminMedia_Medias_MediaId",
                        column: x => x.MediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TerminMedia_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Vorgaenge is created after Medias and Genehmigungsvermerke, which it references, and
            // before Tops and VorgangMedia, which reference it. Iditsitzung is required, while
            // Idsitzung is nullable.
            migrationBuilder.CreateTable(
                name: "Vorgaenge",
                columns: table => new
                {
                    Guid = table.Column<string>(type: "TEXT", nullable: false),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Idgenemigungsvermerk = table.Column<int>(type: "INTEGER", nullable: true),
                    Idniederschrift = table.Column<int>(type: "INTEGER", nullable: true),
                    Idvorlage = table.Column<int>(type: "INTEGER", nullable: true),
                    Betreff = table.Column<string>(type: "TEXT", nullable: true),
                    Federfuehrung = table.Column<string>(type: "TEXT", nullable: true),
                    Iditsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idsitzung = table.Column<int>(type: "INTEGER", nullable: true),
                    Idtop = table.Column<int>(type: "INTEGER", nullable: true),
                    Nummer = table.Column<string>(type: "TEXT", nullable: true),
                    Typ = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Vorgaenge", x => x.Guid);
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Genehmigungsvermerke_Idgenemigungsvermerk",
                        column: x => x.Idgenemigungsvermerk,
                        principalTable: "Genehmigungsvermerke",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idbeschluss",
                        column: x => x.Idbeschluss,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idniederschrift",
                        column: x => x.Idniederschrift,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idvorlage",
                        column: x => x.Idvorlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                });

            // Tops is created after Vorgaenge so GuidVorgang can reference it here. Idtop,
            // Idblocknummer, Idsitzung and Iditsitzung carry no constraint. The Medias.TopId key
            // pointing back is added at the end.
            migrationBuilder.CreateTable(
                name: "Tops",
                columns: table => new
                {
                    TopId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GuidVorgang = table.Column<string>(type: "TEXT", nullable: true),
                    Idanlage = table.Column<int>(type: "INTEGER", nullable: true),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Idtermin = table.Column<int>(type: "INTEGER", nullable: true),
                    Idvorlage = table.Column<int>(type: "INTEGER", nullable: true),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    Depth = table.Column<int>(type: "INTEGER", nullable: false),
                    Ebene1 = table.Column<int>(type: "INTEGER", nullable: false),
                    Idblocknummer = table.Column<int>(type: "INTEGER", nullable: true),
                    Iditsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idtop = table.Column<int>(type: "INTEGER", nullable: true),
                    Lft = table.Column<int>(type: "INTEGER", nullable: false),
                    Nummer = table.Column<string>(type: "TEXT", nullable: true),
                    Rgt = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Topnrtext = table.Column<string>(type: "TEXT", nullable: true),
                    Tree = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tops", x => x.TopId);
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idanlage",
                        column: x => x.Idanlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idbeschluss",
                        column: x => x.Idbeschluss,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idvorlage",
                        column: x => x.Idvorlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    table.ForeignKey(
                        name: "FK_Tops_Termine_Idtermin",
                        column: x => x.Idtermin,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Tops_Vorgaenge_GuidVorgang",
                        column: x => x.GuidVorgang,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid");
                });

            // Type is part of the key, so one Media can be linked to the same Vorgang several
            // times under different Type values, but only once per Type.
            migrationBuilder.CreateTable(
                name: "VorgangMedia",
                columns: table => new
                {
                    VorgangGuid = table.Column<string>(type: "TEXT", nullable: false),
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Sort = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VorgangMedia", x => new { x.VorgangGuid, x.MediaId, x.Type });
                    table.ForeignKey(
                        name: "FK_VorgangMedia_Medias_MediaId",
                        column: x => x.MediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_VorgangMedia_Vorgaenge_VorgangGuid",
                        column: x => x.VorgangGuid,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                });

            // TopAnhaenge is created after Tops, which it references. TopId is nullable with no
            // delete action, so a Top that still has TopAnhaenge rows cannot be deleted while
            // foreign keys are enforced.
            migrationBuilder.CreateTable(
                name: "TopAnhaenge",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Aeanderungsdatum = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: true),
                    Dateiname = table.Column<string>(type: "TEXT", nullable: true),
                    Erstelltam = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Erstellungsdatum = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Geaendertam = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Groesse = table.Column<long>(type: "INTEGER", nullable: false),
                    Idsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    IsLink = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false),
                    TopId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TopAnhaenge", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TopAnhaenge_Tops_TopId",
                        column: x => x.TopId,
                        principalTable: "Tops",
                        principalColumn: "TopId");
                });

            // Each foreign key column gets an index so joins, and the checks run when a principal
            // row is deleted, avoid a full table scan. The leading column of a composite key needs
            // none, because the key already covers it.
            migrationBuilder.CreateIndex(
                name: "IX_Beratungen_Idbeschluss",
                table: "Beratungen",
                column: "Idbeschluss");

            migrationBuilder.CreateIndex(
                name: "IX_Beratungen_VorgangGUID",
                table: "Beratungen",
                column: "VorgangGUID");

            // Only the second column of the composite key needs its own index; the key already
            // serves lookups by ChannelId.
            migrationBuilder.CreateIndex(
                name: "IX_ChannelKoerperschaft_KoerperschaftId",
                table: "ChannelKoerperschaft",
                column: "KoerperschaftId");

            migrationBuilder.CreateIndex(
                name: "IX_Channels_IdSystemgroup",
                table: "Channels",
                column: "IdSystemgroup");

            migrationBuilder.CreateIndex(
                name: "IX_Genehmigungsvermerke_Idbeschluss",
                table: "Genehmigungsvermerke",
                column: "Idbeschluss");

            migrationBuilder.CreateIndex(
                name: "IX_Genehmigungsvermerke_TerminId",
                table: "Genehmigungsvermerke",
                column: "TerminId");

            migrationBuilder.CreateIndex(
                name: "IX_GruppeKoerperschaft_KoerperschaftId",
                table: "GruppeKoerperschaft",
                column: "KoerperschaftId");

            migrationBuilder.CreateIndex(
                name: "IX_MediaKoerperschaft_KoerperschaftId",
                table: "MediaKoerperschaft",
                column: "KoerperschaftId");

            // AnlageId is the second column of the MediaMedia key, so lookups by attachment need
            // this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_MediaMedia_AnlageId",
                table: "MediaMedia",
                column: "AnlageId");

            // These indexes on Medias are created before the matching foreign keys are added at
            // the end.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_NewsItemId",
                table: "Medias",
                column: "NewsItemId");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId",
                table: "Medias",
                column: "TerminId");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId1",
                table: "Medias",
                column: "TerminId1");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId2",
                table: "Medias",
                column: "TerminId2");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId3",
                table: "Medias",
                column: "TerminId3");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_TopId",
                table: "Medias",
                column: "TopId");

            migrationBuilder.CreateIndex(
                name: "IX_Medias_VorgangGuid",
                table: "Medias",
                column: "VorgangGuid");

            migrationBuilder.CreateIndex(
                name: "IX_NewsItem_Idbild",
                table: "NewsItem",
                column: "Idbild");

            migrationBuilder.CreateIndex(
                name: "IX_NewsItem_IdKategorie",
                table: "NewsItem",
                column: "IdKategorie");

            migrationBuilder.CreateIndex(
                name: "IX_Rights_KoerperschaftId",
                table: "Rights",
                column: "KoerperschaftId");

            migrationBuilder.CreateIndex(
                name: "IX_SystemgroupKoerperschaft_KoerperschaftId",
                table: "SystemgroupKoerperschaft",
                column: "KoerperschaftId");

            migrationBuilder.CreateIndex(
                name: "IX_TerminMedia_MediaId",
                table: "TerminMedia",
                column: "MediaId");

            migrationBuilder.CreateIndex(
                name: "IX_TopAnhaenge_TopId",
                table: "TopAnhaenge",
                column: "TopId");

            migrationBuilder.CreateIndex(
                name: "IX_Tops_GuidVorgang",
                table: "Tops",
                column: "GuidVorgang");

            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idanlage",
                table: "Tops",
                column: "Idanlage");

            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idbeschluss",
                table: "Tops",
                column: "Idbeschluss");

            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idtermin",
                table: "Tops",
                column: "Idtermin");

            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idvorlage",
                table: "Tops",
                column: "Idvorlage");

            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idbeschluss",
                table: "Vorgaenge",
                column: "Idbeschluss");

            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idgenemigungsvermerk",
                table: "Vorgaenge",
                column: "Idgenemigungsvermerk");

            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idniederschrift",
                table: "Vorgaenge",
                column: "Idniederschrift");

            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idvorlage",
                table: "Vorgaenge",
                column: "Idvorlage");

            migrationBuilder.CreateIndex(
                name: "IX_VorgangMedia_MediaId",
                table: "VorgangMedia",
                column: "MediaId");

            // The remaining foreign keys are added only after every table exists, because each
            // points at a table created later than its own, such as Medias, NewsItem, Tops or
            // Vorgaenge. Declaring them inside CreateTable would name a table that does not exist
            // yet.
            migrationBuilder.AddForeignKey(
                name: "FK_Beratungen_Medias_Idbeschluss",
                table: "Beratungen",
                column: "Idbeschluss",
                principalTable: "Medias",
                principalColumn: "MediaId");

            // Beratungen is created before Vorgaenge, so its link is added here. VorgangGUID is
            // nullable and has no delete action, so a Vorgang that still has Beratungen cannot be
            // deleted while foreign keys are enforced.
            migrationBuilder.AddForeignKey(
                name: "FK_Beratungen_Vorgaenge_VorgangGUID",
                table: "Beratungen",
                column: "VorgangGUID",
                principalTable: "Vorgaenge",
                principalColumn: "Guid");

            // Genehmigungsvermerke is created before Medias, so the Idbeschluss key waits until
            // now. Vorgaenge in turn refer to Genehmigungsvermerke through Idgenemigungsvermerk.
            migrationBuilder.AddForeignKey(
                name: "FK_Genehmigungsvermerke_Medias_Idbeschluss",
                table: "Genehmigungsvermerke",
                column: "Idbeschluss",
                principalTable: "Medias",
                principalColumn: "MediaId");

            // Deleting a Media removes its MediaKoerperschaft rows by cascade, just as deleting a
            // Koerperschaft does through the other key.
            migrationBuilder.AddForeignKey(
                name: "FK_MediaKoerperschaft_Medias_MediaId",
                table: "MediaKoerperschaft",
                column: "MediaId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            // Both columns of MediaMedia point at Medias and both cascade. Deleting a Media
            // removes the rows where it is MediaId and the rows where it is AnlageId.
            migrationBuilder.AddForeignKey(
                name: "FK_MediaMedia_Medias_AnlageId",
                table: "MediaMedia",
                column: "AnlageId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_MediaMedia_Medias_MediaId",
                table: "MediaMedia",
                column: "MediaId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            // Medias and NewsItem reference each other, so one side of the cycle has to be added
            // afterwards. Moving this key into the Medias CreateTable would name NewsItem before
            // it is created.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_NewsItem_NewsItemId",
                table: "Medias",
                column: "NewsItemId",
                principalTable: "NewsItem",
                principalColumn: "Id");

            // Medias and Tops form a second cycle. Tops points at Medias through Idanlage,
            // Idbeschluss and Idvorlage, and Medias points back through TopId, so this side waits
            // until Tops exists.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_Tops_TopId",
                table: "Medias",
                column: "TopId",
                principalTable: "Tops",
                principalColumn: "TopId");

            // Third cycle, with Vorgaenge, which points at Medias through Idbeschluss,
            // Idniederschrift and Idvorlage. Guid is TEXT compared with SQLite's default binary
            // collation, so the case of a Guid must match exactly.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_Vorgaenge_VorgangGuid",
                table: "Medias",
                column: "VorgangGuid",
                principalTable: "Vorgaenge",
                principalColumn: "Guid");
        }
    }
}
