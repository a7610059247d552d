/*
 * Builds the whole SQLite schema from an empty database. It creates each table with its primary
 * key, then every index, then a last set of foreign keys. Tables with no foreign keys of their own
 * come first. Tables that reference them follow, so each inline ForeignKey finds its principal
 * table already created. References that point at tables created later, or that form cycles such
 * as Medias to Tops and Tops back to Medias, cannot sit inside CreateTable, so AddForeignKey
 * declares them at the end. Column types follow SQLite storage classes: strings, dates and Guids
 * are TEXT, while ints, longs and bools are INTEGER.
 */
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
            // Annotations has no foreign keys, so it can be created first. Idherkunft,
            // Typherkunft, Idfraktion and Geaendertvonid are plain integers with no constraint, so
            // the database accepts any value in them. Notiz and Parameters are non-null TEXT, so a
            // row needs at least an empty string in each.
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
                    Idfraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    Idherkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Notiz = table.Column<string>(type: "TEXT", nullable: false),
                    Parameters = table.Column<string>(type: "TEXT", nullable: false),
                    Typherkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the text column Idrich rather than an integer, so the caller
                    // supplies each value and SQLite compares keys as text. Inserting a second row
                    // with the same Idrich fails with a primary key violation.
                    table.PrimaryKey("PK_Annotations", x => x.Idrich);
                });

            // FavoritesCollections and FavoritesItems are tied only by IdCollection holding a
            // collection Id. No foreign key is declared, so the database neither checks that the
            // collection exists nor removes items when a collection row is deleted. Sort is a
            // long, stored in the same INTEGER storage class as the int columns.
            migrationBuilder.CreateTable(
                name: "FavoritesCollections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    ErstelltAm = table.Column<DateTime>(type: "TEXT", nullable: false),
                    GeaendertAm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GeloeschtAm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdOwner = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Sort = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id carries no Sqlite:Autoincrement annotation, unlike the keys of RichTasks
                    // or Medias, so SQLite creates the column without its AUTOINCREMENT keyword.
                    table.PrimaryKey("PK_FavoritesCollections", x => x.Id);
                });

            // IdHerkunft and TypHerkunft are required integers with no foreign key, so the
            // database does not check what they point at. The same column pair appears in
            // Annotations, Channels, Systemgroups and Relations.
            migrationBuilder.CreateTable(
                name: "FavoritesItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    ErstelltAm = table.Column<DateTime>(type: "TEXT", nullable: false),
                    GeaendertAm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GeloeschtAm = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdCollection = table.Column<int>(type: "INTEGER", nullable: false),
                    IdHerkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is Id alone, so the same IdCollection, IdHerkunft and TypHerkunft
                    // combination can occur in many rows, even within one collection.
                    table.PrimaryKey("PK_FavoritesItems", x => x.Id);
                });

            // Fraktionen and Gremien have the same shape: a label, a flag, a grouping number and a
            // sort number, all non-null. Bools such as Eigene are stored as INTEGER 0 or 1.
            migrationBuilder.CreateTable(
                name: "Fraktionen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    Eigene = table.Column<bool>(type: "INTEGER", nullable: false),
                    Gruppierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The Idfraktion and IdFraktion columns in Annotations, Gruppen,
                    // Koerperschaften and Termine have no foreign key to this key. Deleting a row
                    // here therefore leaves those values in place unchecked.
                    table.PrimaryKey("PK_Fraktionen", x => x.Id);
                });

            // Same layout as Fraktionen, with the flag column named Eigenes.
            migrationBuilder.CreateTable(
                name: "Gremien",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    Eigenes = table.Column<bool>(type: "INTEGER", nullable: false),
                    Gruppierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The Idgremium columns in Termine, Beratungen and Genehmigungsvermerke carry
                    // no foreign key to this key, so the database does not check them against
                    // these rows.
                    table.PrimaryKey("PK_Gremien", x => x.Id);
                });

            // Gruppen is linked to Koerperschaften only through the GruppeKoerperschaft join table
            // created below. IdBesitzer and IdFraktion are plain required integers with no
            // constraint. Erstellt is required, while Geaendert may be null.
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
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a Gruppen row cascades to its GruppeKoerperschaft rows. The links
                    // disappear with the group, while the Koerperschaften rows stay.
                    table.PrimaryKey("PK_Gruppen", x => x.Id);
                });

            // Koerperschaften is the shared principal of four join tables: GruppeKoerperschaft,
            // KoerperschaftSystemgroup, ChannelKoerperschaft and KoerperschaftMedia. All four
            // cascade from it. Rights is required TEXT, and the schema imposes no format on its
            // contents.
            migrationBuilder.CreateTable(
                name: "Koerperschaften",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    GesamteBezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    IdFraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    IdTypKoerperschaft = table.Column<int>(type: "INTEGER", nullable: false),
                    Nachname = table.Column<string>(type: "TEXT", nullable: false),
                    Rights = table.Column<string>(type: "TEXT", nullable: false),
                    Vorname = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Every join table referencing this key cascades, so deleting one
                    // Koerperschaften row removes all its links to groups, channels, system groups
                    // and media. The linked rows themselves are not deleted.
                    // Messages.IdKoerperschaft has no constraint and is left untouched.
                    table.PrimaryKey("PK_Koerperschaften", x => x.Id);
                });

            // Messages has no foreign keys at all. IdChannel, IdKoerperschaft and IdParent are
            // unchecked integers, so a row can name a channel or parent that does not exist, and
            // deleting a channel leaves its messages in place. Of the three, only IdParent may be
            // null.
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
                    Text = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text is required, so a message cannot be stored with a null body, though an
                    // empty string passes.
                    table.PrimaryKey("PK_Messages", x => x.Id);
                });

            // NewInformationItems has its own surrogate key NewInformationItemId, which SQLite
            // assigns because of the Autoincrement annotation, plus a separate non-key Id column.
            // Id is not unique, so the same Id can appear in several rows, for example once for
            // each Typ value.
            migrationBuilder.CreateTable(
                name: "NewInformationItems",
                columns: table => new
                {
                    NewInformationItemId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Ablage = table.Column<bool>(type: "INTEGER", nullable: false),
                    Doktyp = table.Column<string>(type: "TEXT", nullable: false),
                    Gelesen = table.Column<bool>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // With AUTOINCREMENT, SQLite never reuses an id after deletion. If rows 1 to 5
                    // exist and row 5 is deleted, the next insert gets 6, not 5.
                    table.PrimaryKey("PK_NewInformationItems", x => x.NewInformationItemId);
                });

            // NewsKategorie reaches NewsItem only through the NewsItemNewsKategorie join table,
            // which cascades from both sides. IdStatus is a plain integer with no constraint.
            migrationBuilder.CreateTable(
                name: "NewsKategorie",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    IdStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting a category row cascades to its NewsItemNewsKategorie links. News
                    // items lose that category but are not deleted themselves.
                    table.PrimaryKey("PK_NewsKategorie", x => x.Id);
                });

            // RichSettings is a key and value table: Bezeichnung holds the key and Einstellung the
            // value, both required TEXT.
            migrationBuilder.CreateTable(
                name: "RichSettings",
                columns: table => new
                {
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    Einstellung = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Keying on Bezeichnung allows one row per name. Changing an existing value
                    // therefore needs an update, because inserting the same Bezeichnung again
                    // violates the primary key.
                    table.PrimaryKey("PK_RichSettings", x => x.Bezeichnung);
                });

            // RichTasks stores Type and Parameters as text next to Attempts, Done and LastAttempt.
            // LastAttempt is non-null, so every row must carry a date even when Attempts is zero.
            // The schema does not tie Attempts, Done and LastAttempt to each other.
            migrationBuilder.CreateTable(
                name: "RichTasks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Attempts = table.Column<int>(type: "INTEGER", nullable: false),
                    Done = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastAttempt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Parameters = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // AUTOINCREMENT makes each new Id larger than every earlier one, even after
                    // deletions. Ordering by Id therefore follows insertion order.
                    table.PrimaryKey("PK_RichTasks", x => x.Id);
                });

            // RimProperties has the same key and value shape as RichSettings, with columns named
            // Key and Value.
            migrationBuilder.CreateTable(
                name: "RimProperties",
                columns: table => new
                {
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // One row per Key, and a duplicate insert fails. SQLite compares text keys
                    // with the case-sensitive BINARY collation by default, so names that differ
                    // only in case are distinct rows.
                    table.PrimaryKey("PK_RimProperties", x => x.Key);
                });

            // Systemgroups is the principal for Channels.IdSystemgroup and for the
            // KoerperschaftSystemgroup join table. Unlike in Channels, IdHerkunft here is
            // nullable, while TypHerkunft stays required.
            migrationBuilder.CreateTable(
                name: "Systemgroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Erstellt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IdHerkunft = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // SQLite assigns this Id on insert. The constrained columns in Channels and
                    // KoerperschaftSystemgroup must match one of these values.
                    table.PrimaryKey("PK_Systemgroups", x => x.Id);
                });

            // Termine has no foreign keys of its own but is widely referenced:
            // Genehmigungsvermerke, Tops and MediaTermin point at its Id, and so do four Medias
            // columns. Beginn and Ende are both required, and no check keeps Ende after Beginn.
            // All seven Videoconference columns are required TEXT, so a row without a video
            // conference still needs a string, empty at least, in each.
            migrationBuilder.CreateTable(
                name: "Termine",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Aktualisiert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Beginn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Bemerkung = table.Column<string>(type: "TEXT", nullable: false),
                    Ende = table.Column<DateTime>(type: "TEXT", nullable: false),
                    GesamteUebersicht = table.Column<string>(type: "TEXT", nullable: false),
                    Gremium = table.Column<string>(type: "TEXT", nullable: false),
                    Idfraktion = table.Column<int>(type: "INTEGER", nullable: true),
                    Idgremium = table.Column<int>(type: "INTEGER", nullable: true),
                    Idstatusel = table.Column<int>(type: "INTEGER", nullable: false),
                    Idstatusns = table.Column<int>(type: "INTEGER", nullable: false),
                    Idtermintyp = table.Column<int>(type: "INTEGER", nullable: false),
                    Ort = table.Column<string>(type: "TEXT", nullable: false),
                    Uebersicht = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceCode = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceId = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceLink = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceLinkDescription = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceNotice = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceSystem = table.Column<string>(type: "TEXT", nullable: false),
                    VideoconferenceTiptext = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // References from Genehmigungsvermerke, Medias and Tops use the default
                    // NoAction. While SQLite enforces foreign keys, a Termine row that still has
                    // such dependents cannot be deleted. Only MediaTermin rows cascade away with
                    // it.
                    table.PrimaryKey("PK_Termine", x => x.Id);
                });

            // UserSettings stores Name, Type and Value as required text. The schema does not check
            // Value against Type.
            migrationBuilder.CreateTable(
                name: "UserSettings",
                columns: table => new
                {
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Name is the key, and the table has no per-user column, so the database holds
                    // a single Value for each Name.
                    table.PrimaryKey("PK_UserSettings", x => x.Name);
                });

            // Volltextindizes stores text per MediaId, but MediaId has no foreign key to
            // Medias.MediaId. Deleting a Medias row leaves its rows here behind, and the same
            // MediaId may appear in several rows.
            migrationBuilder.CreateTable(
                name: "Volltextindizes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    Volltext = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an autoincrement surrogate key. No index on MediaId is created in this
                    // method, so searching by MediaId scans the table.
                    table.PrimaryKey("PK_Volltextindizes", x => x.Id);
                });

            // GruppeKoerperschaft is a join table: its two columns form a composite key and each
            // references one side. It can be created here because Gruppen and Koerperschaften
            // already exist.
            migrationBuilder.CreateTable(
                name: "GruppeKoerperschaft",
                columns: table => new
                {
                    GruppeId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftenId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows each pairing once, so adding the same GruppeId and
                    // KoerperschaftenId twice fails. The key's leading column serves lookups by
                    // group, and the index on KoerperschaftenId created below serves the other
                    // direction.
                    table.PrimaryKey("PK_GruppeKoerperschaft", x => new { x.GruppeId, x.KoerperschaftenId });
                    // Cascade: deleting a Gruppen row deletes all its rows here.
                    table.ForeignKey(
                        name: "FK_GruppeKoerperschaft_Gruppen_GruppeId",
                        column: x => x.GruppeId,
                        principalTable: "Gruppen",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from the other side too: removing a Koerperschaften row removes its
                    // group links, while the Gruppen rows stay.
                    table.ForeignKey(
                        name: "FK_GruppeKoerperschaft_Koerperschaften_KoerperschaftenId",
                        column: x => x.KoerperschaftenId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Channels can be created now because its only inline foreign key points to
            // Systemgroups, created above. IdSystemgroup and IdBesitzer are nullable, while
            // IdHerkunft and TypHerkunft are required.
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
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Messages.IdChannel holds integers with no constraint against this key.
                    // ChannelKoerperschaft.ChannelId is the only column constrained to it.
                    table.PrimaryKey("PK_Channels", x => x.Id);
                    // No onDelete is given, so the default NoAction applies. While foreign keys
                    // are enforced, a Systemgroups row still named by a channel cannot be deleted,
                    // and nothing resets IdSystemgroup to null automatically. A null IdSystemgroup
                    // is never checked.
                    table.ForeignKey(
                        name: "FK_Channels_Systemgroups_IdSystemgroup",
                        column: x => x.IdSystemgroup,
                        principalTable: "Systemgroups",
                        principalColumn: "Id");
                });

            // KoerperschaftSystemgroup joins Koerperschaften and Systemgroups with a composite
            // key, and both principals already exist.
            migrationBuilder.CreateTable(
                name: "KoerperschaftSystemgroup",
                columns: table => new
                {
                    KoerperschaftenId = table.Column<int>(type: "INTEGER", nullable: false),
                    SystemgroupId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key leads with KoerperschaftenId, so it answers lookups by
                    // Koerperschaften. The index on SystemgroupId created below covers the reverse
                    // direction.
                    table.PrimaryKey("PK_KoerperschaftSystemgroup", x => new { x.KoerperschaftenId, x.SystemgroupId });
                    // Cascade: a removed Koerperschaften row takes its system group links with it.
                    table.ForeignKey(
                        name: "FK_KoerperschaftSystemgroup_Koerperschaften_KoerperschaftenId",
                        column: x => x.KoerperschaftenId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This side cascades too, so deleting a Systemgroups row drops its rows here.
                    // A Channels row still pointing at that system group blocks the delete,
                    // because that reference has no cascade.
                    table.ForeignKey(
                        name: "FK_KoerperschaftSystemgroup_Systemgroups_SystemgroupId",
                        column: x => x.SystemgroupId,
                        principalTable: "Systemgroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ChannelKoerperschaft has to follow Channels because it references Channels.Id.
            migrationBuilder.CreateTable(
                name: "ChannelKoerperschaft",
                columns: table => new
                {
                    ChannelId = table.Column<int>(type: "INTEGER", nullable: false),
                    KoerperschaftenId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Each channel and Koerperschaften pair occurs once. With ChannelId first, the
                    // key finds the members of a channel, and the index on KoerperschaftenId below
                    // finds the channels of one Koerperschaften row.
                    table.PrimaryKey("PK_ChannelKoerperschaft", x => new { x.ChannelId, x.KoerperschaftenId });
                    // Deleting a channel removes its rows here.
                    table.ForeignKey(
                        name: "FK_ChannelKoerperschaft_Channels_ChannelId",
                        column: x => x.ChannelId,
                        principalTable: "Channels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a Koerperschaften row removes its channel rows here.
                    table.ForeignKey(
                        name: "FK_ChannelKoerperschaft_Koerperschaften_KoerperschaftenId",
                        column: x => x.KoerperschaftenId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Beratungen references Medias and Vorgaenge but is created before both, so its two
            // foreign keys are added with AddForeignKey at the end. VorgangGuid is required, so
            // once that constraint exists every row must belong to an existing Vorgaenge row.
            // Idbeschluss is nullable. Termin is a required date, separate from the nullable
            // Idtermin integer, which has no constraint.
            migrationBuilder.CreateTable(
                name: "Beratungen",
                columns: table => new
                {
                    Guid = table.Column<string>(type: "TEXT", nullable: false),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    VorgangGuid = table.Column<string>(type: "TEXT", nullable: false),
                    Abstimmung = table.Column<string>(type: "TEXT", nullable: false),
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
                    // The key is the text column Guid, supplied by the application and compared as
                    // text with BINARY collation. The same value written in different letter case
                    // therefore counts as two keys.
                    table.PrimaryKey("PK_Beratungen", x => x.Guid);
                });

            // Genehmigungsvermerke references Termine inline. Its Idbeschluss reference to Medias
            // is added at the end, because Medias does not exist yet at this point. Every column
            // except Id is nullable.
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
                    // Id has no Autoincrement annotation. Vorgaenge.Idgenemigungsvermerk is
                    // constrained to this key.
                    table.PrimaryKey("PK_Genehmigungsvermerke", x => x.Id);
                    // TerminId is nullable and uses NoAction: a null value is never checked, while
                    // a non-null one must match a Termine row.
                    table.ForeignKey(
                        name: "FK_Genehmigungsvermerke_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id");
                });

            // KoerperschaftMedia links Koerperschaften to Medias. Only the Koerperschaften side is
            // declared here; the MediaId side is added near the end, once Medias exists.
            migrationBuilder.CreateTable(
                name: "KoerperschaftMedia",
                columns: table => new
                {
                    KoerperschaftenId = table.Column<int>(type: "INTEGER", nullable: false),
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key leads with KoerperschaftenId. The index on MediaId created
                    // below serves lookups from one media row to its Koerperschaften rows.
                    table.PrimaryKey("PK_KoerperschaftMedia", x => new { x.KoerperschaftenId, x.MediaId });
                    // Cascade: a deleted Koerperschaften row loses all its media links.
                    table.ForeignKey(
                        name: "FK_KoerperschaftMedia_Koerperschaften_KoerperschaftenId",
                        column: x => x.KoerperschaftenId,
                        principalTable: "Koerperschaften",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MediaMedia joins Medias to itself: AnlagenMediaId and MediaId both reference
            // Medias.MediaId. Both foreign keys are added at the end with cascade delete.
            migrationBuilder.CreateTable(
                name: "MediaMedia",
                columns: table => new
                {
                    AnlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The ordered pair is the key, so (1, 2) and (2, 1) are different rows. Two
                    // media can be linked once in each direction.
                    table.PrimaryKey("PK_MediaMedia", x => new { x.AnlagenMediaId, x.MediaId });
                });

            // Medias is keyed by MediaId, assigned by SQLite through Autoincrement, and also has a
            // separate required Id column that is not unique. TerminId, TerminId1, TerminId2 and
            // TerminId3 each reference Termine, are each nullable and each get their own
            // constraint and index. A row can therefore name up to four different Termine rows, or
            // the same one several times. TopId, NewsItemId and VorgangGuid point at tables
            // created later, so their constraints come at the end.
            migrationBuilder.CreateTable(
                name: "Medias",
                columns: table => new
                {
                    MediaId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Aktualisiert = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AnlageBeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Betreff = table.Column<string>(type: "TEXT", nullable: false),
                    Dateigroesse = table.Column<long>(type: "INTEGER", nullable: false),
                    Dateiname = table.Column<string>(type: "TEXT", nullable: false),
                    Doktyp = table.Column<string>(type: "TEXT", nullable: false),
                    Doktypzusatz = table.Column<string>(type: "TEXT", nullable: false),
                    Existiert = table.Column<bool>(type: "INTEGER", nullable: false),
                    Exportiert = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ForceUpdate = table.Column<bool>(type: "INTEGER", nullable: false),
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    IdBesitzer = table.Column<int>(type: "INTEGER", nullable: false),
                    Idherkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Idkennung = table.Column<int>(type: "INTEGER", nullable: true),
                    Kurzname = table.Column<string>(type: "TEXT", nullable: false),
                    Link = table.Column<string>(type: "TEXT", nullable: false),
                    Linktype = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    NewsItemId = table.Column<int>(type: "INTEGER", nullable: true),
                    Nummer = table.Column<string>(type: "TEXT", nullable: false),
                    Papierkorb = table.Column<bool>(type: "INTEGER", nullable: false),
                    Parameters = table.Column<string>(type: "TEXT", nullable: false),
                    PdfPasswordProtection = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<long>(type: "INTEGER", nullable: true),
                    TerminId = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId1 = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId2 = table.Column<int>(type: "INTEGER", nullable: true),
                    TerminId3 = table.Column<int>(type: "INTEGER", nullable: true),
                    TopId = table.Column<int>(type: "INTEGER", nullable: true),
                    Topnr = table.Column<string>(type: "TEXT", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: false),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    Volltexterstellt = table.Column<bool>(type: "INTEGER", nullable: false),
                    VorgangGuid = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // MediaId is the principal column for NewsItem, Vorgaenge, Tops, Beratungen
                    // and Genehmigungsvermerke, which all use NoAction. It is also referenced by
                    // the join tables MediaMedia, MediaTermin, KoerperschaftMedia, MediaVorgang
                    // and MediaVorgang1, which all cascade.
                    table.PrimaryKey("PK_Medias", x => x.MediaId);
                    // First of four foreign keys to Termine, none of them cascading. While foreign
                    // keys are enforced, a Termine row named by any of them cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    // TerminId1 follows the same rule. The four constraints are independent, so a
                    // row may set one, several or none of the columns.
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId1",
                        column: x => x.TerminId1,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    // TerminId2 follows the same NoAction rule.
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId2",
                        column: x => x.TerminId2,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    // TerminId3 is the last of the four, and each of them gets its own index
                    // below.
                    table.ForeignKey(
                        name: "FK_Medias_Termine_TerminId3",
                        column: x => x.TerminId3,
                        principalTable: "Termine",
                        principalColumn: "Id");
                });

            // NewsItem can only be created after Medias because Idbild references Medias.MediaId.
            // The opposite reference, Medias.NewsItemId, is added at the end. GueltigVon is
            // required while GueltigBis may be null, and no check orders the two dates.
            migrationBuilder.CreateTable(
                name: "NewsItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Idbild = table.Column<int>(type: "INTEGER", nullable: true),
                    ArchivierenAb = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Author = table.Column<string>(type: "TEXT", nullable: false),
                    Betreff = table.Column<string>(type: "TEXT", nullable: false),
                    Erstelltam = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Geaendertam = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Gelesen = table.Column<bool>(type: "INTEGER", nullable: false),
                    GueltigBis = table.Column<DateTime>(type: "TEXT", nullable: true),
                    GueltigVon = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    Inhalt = table.Column<string>(type: "TEXT", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Id has no Autoincrement annotation. NewsItemNewsKategorie.NewsId and
                    // Medias.NewsItemId are constrained to it.
                    table.PrimaryKey("PK_NewsItem", x => x.Id);
                    // Idbild is nullable and uses NoAction, so a news row may leave it null. While
                    // foreign keys are enforced, a Medias row named here cannot be deleted.
                    table.ForeignKey(
                        name: "FK_NewsItem_Medias_Idbild",
                        column: x => x.Idbild,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                });

            // Vorgaenge comes after Genehmigungsvermerke and Medias, which it references inline
            // through Idgenemigungsvermerk, Idbeschluss, Idniederschrift and Idvorlage. All four
            // are nullable and use NoAction. Iditsitzung is required, while Idsitzung and Idtop
            // are nullable, and none of those three is constrained.
            migrationBuilder.CreateTable(
                name: "Vorgaenge",
                columns: table => new
                {
                    Guid = table.Column<string>(type: "TEXT", nullable: false),
                    Idbeschluss = table.Column<int>(type: "INTEGER", nullable: true),
                    Idgenemigungsvermerk = table.Column<int>(type: "INTEGER", nullable: true),
                    Idniederschrift = table.Column<int>(type: "INTEGER", nullable: true),
                    Idvorlage = table.Column<int>(type: "INTEGER", nullable: true),
                    Betreff = table.Column<string>(type: "TEXT", nullable: false),
                    Federfuehrung = table.Column<string>(type: "TEXT", nullable: false),
                    Iditsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idsitzung = table.Column<int>(type: "INTEGER", nullable: true),
                    Idtop = table.Column<int>(type: "INTEGER", nullable: true),
                    Nummer = table.Column<string>(type: "TEXT", nullable: false),
                    Typ = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the text column Guid. Tops.GuidVorgang, Beratungen.VorgangGuid,
                    // Medias.VorgangGuid and both MediaVorgang tables point here. Only Beratungen
                    // and the two join tables cascade. Deleting a Vorgaenge row therefore removes
                    // those rows, but any Tops or Medias row still pointing at it blocks the
                    // delete.
                    table.PrimaryKey("PK_Vorgaenge", x => x.Guid);
                    // A non-null Idgenemigungsvermerk must match a Genehmigungsvermerke Id.
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Genehmigungsvermerke_Idgenemigungsvermerk",
                        column: x => x.Idgenemigungsvermerk,
                        principalTable: "Genehmigungsvermerke",
                        principalColumn: "Id");
                    // First of three columns here that reference Medias. When set, Idbeschluss
                    // must match a Medias row, and it gets its own index below.
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idbeschluss",
                        column: x => x.Idbeschluss,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    // Idniederschrift is the second of the three references to Medias.
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idniederschrift",
                        column: x => x.Idniederschrift,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    // Idvorlage is the third. Nothing forbids all three columns of one Vorgaenge
                    // row from naming the same Medias row.
                    table.ForeignKey(
                        name: "FK_Vorgaenge_Medias_Idvorlage",
                        column: x => x.Idvorlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                });

            // Tops references Medias, Termine and Vorgaenge, all created above, so every one of
            // its constraints is declared inline. Lft, Rgt, Depth and Ebene1 are required integers
            // and Tree is required text. The schema enforces no relation between them, not even
            // Lft being below Rgt.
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
                    Bezeichnung = table.Column<string>(type: "TEXT", nullable: false),
                    Depth = table.Column<int>(type: "INTEGER", nullable: false),
                    Ebene1 = table.Column<int>(type: "INTEGER", nullable: false),
                    Idblocknummer = table.Column<int>(type: "INTEGER", nullable: true),
                    Iditsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idsitzung = table.Column<int>(type: "INTEGER", nullable: false),
                    Idtop = table.Column<int>(type: "INTEGER", nullable: true),
                    Lft = table.Column<int>(type: "INTEGER", nullable: false),
                    Nummer = table.Column<string>(type: "TEXT", nullable: false),
                    Rgt = table.Column<int>(type: "INTEGER", nullable: false),
                    Sortierung = table.Column<int>(type: "INTEGER", nullable: false),
                    Topnrtext = table.Column<string>(type: "TEXT", nullable: false),
                    Tree = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // SQLite assigns TopId, and Medias.TopId and Relations.TopId are constrained
                    // to it. The separate nullable Idtop column has no constraint.
                    table.PrimaryKey("PK_Tops", x => x.TopId);
                    // Idanlage, Idbeschluss and Idvorlage each reference Medias with NoAction.
                    // Together with Medias.TopId, added at the end, they form a cycle between the
                    // two tables.
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idanlage",
                        column: x => x.Idanlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    // Second reference to Medias, with its own index below.
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idbeschluss",
                        column: x => x.Idbeschluss,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    // Third reference to Medias.
                    table.ForeignKey(
                        name: "FK_Tops_Medias_Idvorlage",
                        column: x => x.Idvorlage,
                        principalTable: "Medias",
                        principalColumn: "MediaId");
                    // Idtermin is nullable. While foreign keys are enforced, a Termine row named
                    // here cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Tops_Termine_Idtermin",
                        column: x => x.Idtermin,
                        principalTable: "Termine",
                        principalColumn: "Id");
                    // GuidVorgang points at Vorgaenge.Guid as text, and a null value leaves the
                    // row unattached.
                    table.ForeignKey(
                        name: "FK_Tops_Vorgaenge_GuidVorgang",
                        column: x => x.GuidVorgang,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid");
                });

            // Relations attaches an IdHerkunft and TypHerkunft pair to an optional Tops row.
            migrationBuilder.CreateTable(
                name: "Relations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IdHerkunft = table.Column<int>(type: "INTEGER", nullable: false),
                    TopId = table.Column<int>(type: "INTEGER", nullable: true),
                    TypHerkunft = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The autoincrement Id is the only unique column here, so the same TopId and
                    // pair may repeat across rows.
                    table.PrimaryKey("PK_Relations", x => x.Id);
                    // NoAction: deleting a Tops row that still has Relations rows fails while
                    // foreign keys are enforced. Those rows must be deleted, or have TopId set to
                    // null, first.
                    table.ForeignKey(
                        name: "FK_Relations_Tops_TopId",
                        column: x => x.TopId,
                        principalTable: "Tops",
                        principalColumn: "TopId");
                });

            // MediaTermin joins Termine and Medias. It is separate from the four TerminId columns
            // on Medias.
            migrationBuilder.CreateTable(
                name: "MediaTermin",
                columns: table => new
                {
                    TerminId = table.Column<int>(type: "INTEGER", nullable: false),
                    VorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key leads with TerminId, so the media of one Termine row are found
                    // through the key. The index on VorlagenMediaId serves the other direction.
                    table.PrimaryKey("PK_MediaTermin", x => new { x.TerminId, x.VorlagenMediaId });
                    // Cascade from Medias: deleting a media row removes its rows here.
                    table.ForeignKey(
                        name: "FK_MediaTermin_Medias_VorlagenMediaId",
                        column: x => x.VorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Termine. Unlike the direct TerminId columns on Medias, these
                    // links vanish with the Termine row instead of blocking its deletion.
                    table.ForeignKey(
                        name: "FK_MediaTermin_Termine_TerminId",
                        column: x => x.TerminId,
                        principalTable: "Termine",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // NewsItemNewsKategorie needs both NewsItem and NewsKategorie, so it follows NewsItem.
            migrationBuilder.CreateTable(
                name: "NewsItemNewsKategorie",
                columns: table => new
                {
                    KategorienId = table.Column<int>(type: "INTEGER", nullable: false),
                    NewsId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key leads with KategorienId, so the items of a category come from the
                    // key. The index on NewsId gives the categories of one item.
                    table.PrimaryKey("PK_NewsItemNewsKategorie", x => new { x.KategorienId, x.NewsId });
                    // Cascade from NewsItem.
                    table.ForeignKey(
                        name: "FK_NewsItemNewsKategorie_NewsItem_NewsId",
                        column: x => x.NewsId,
                        principalTable: "NewsItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from NewsKategorie.
                    table.ForeignKey(
                        name: "FK_NewsItemNewsKategorie_NewsKategorie_KategorienId",
                        column: x => x.KategorienId,
                        principalTable: "NewsKategorie",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MediaVorgang and MediaVorgang1 are two separate join tables between Medias and
            // Vorgaenge. One media and Vorgaenge pair can appear in either, both or neither,
            // because the tables do not constrain each other.
            migrationBuilder.CreateTable(
                name: "MediaVorgang",
                columns: table => new
                {
                    ErgaenzendeVorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    VorgangGuid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Each pair is unique within this table only.
                    table.PrimaryKey("PK_MediaVorgang", x => new { x.ErgaenzendeVorlagenMediaId, x.VorgangGuid });
                    // Cascade from Medias.
                    table.ForeignKey(
                        name: "FK_MediaVorgang_Medias_ErgaenzendeVorlagenMediaId",
                        column: x => x.ErgaenzendeVorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Vorgaenge.
                    table.ForeignKey(
                        name: "FK_MediaVorgang_Vorgaenge_VorgangGuid",
                        column: x => x.VorgangGuid,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                });

            // A second join table between Medias and Vorgaenge, with the same shape and cascades
            // as MediaVorgang.
            migrationBuilder.CreateTable(
                name: "MediaVorgang1",
                columns: table => new
                {
                    KorrespondierendeVorlagenMediaId = table.Column<int>(type: "INTEGER", nullable: false),
                    Vorgang1Guid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Each pair is unique within this table only.
                    table.PrimaryKey("PK_MediaVorgang1", x => new { x.KorrespondierendeVorlagenMediaId, x.Vorgang1Guid });
                    // Cascade from Medias.
                    table.ForeignKey(
                        name: "FK_MediaVorgang1_Medias_KorrespondierendeVorlagenMediaId",
                        column: x => x.KorrespondierendeVorlagenMediaId,
                        principalTable: "Medias",
                        principalColumn: "MediaId",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Vorgaenge.
                    table.ForeignKey(
                        name: "FK_MediaVorgang1_Vorgaenge_Vorgang1Guid",
                        column: x => x.Vorgang1Guid,
                        principalTable: "Vorgaenge",
                        principalColumn: "Guid",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each index from here on covers one foreign key column that is not the leading column
            // of a primary key, and each such column gets one. None is unique, so repeated values
            // are allowed. Indexing a foreign key column lets SQLite find dependent rows without a
            // full scan when a principal row is deleted. Idbeschluss is indexed before its
            // constraint exists, since the constraint is only added at the end.
            migrationBuilder.CreateIndex(
                name: "IX_Beratungen_Idbeschluss",
                table: "Beratungen",
                column: "Idbeschluss");

            // Finds the Beratungen rows of one Vorgaenge row, which the cascade from Vorgaenge has
            // to locate.
            migrationBuilder.CreateIndex(
                name: "IX_Beratungen_VorgangGuid",
                table: "Beratungen",
                column: "VorgangGuid");

            // Reverse lookup in ChannelKoerperschaft: the channels of one Koerperschaften row.
            migrationBuilder.CreateIndex(
                name: "IX_ChannelKoerperschaft_KoerperschaftenId",
                table: "ChannelKoerperschaft",
                column: "KoerperschaftenId");

            // Finds the channels of one system group, which decide whether deleting a Systemgroups
            // row is blocked.
            migrationBuilder.CreateIndex(
                name: "IX_Channels_IdSystemgroup",
                table: "Channels",
                column: "IdSystemgroup");

            // Finds the Genehmigungsvermerke rows that name one Medias row.
            migrationBuilder.CreateIndex(
                name: "IX_Genehmigungsvermerke_Idbeschluss",
                table: "Genehmigungsvermerke",
                column: "Idbeschluss");

            // Finds the Genehmigungsvermerke rows of one Termine row.
            migrationBuilder.CreateIndex(
                name: "IX_Genehmigungsvermerke_TerminId",
                table: "Genehmigungsvermerke",
                column: "TerminId");

            // Reverse lookup in GruppeKoerperschaft: the groups of one Koerperschaften row.
            migrationBuilder.CreateIndex(
                name: "IX_GruppeKoerperschaft_KoerperschaftenId",
                table: "GruppeKoerperschaft",
                column: "KoerperschaftenId");

            // Finds the Koerperschaften links of one media row.
            migrationBuilder.CreateIndex(
                name: "IX_KoerperschaftMedia_MediaId",
                table: "KoerperschaftMedia",
                column: "MediaId");

            // Finds the Koerperschaften rows of one system group.
            migrationBuilder.CreateIndex(
                name: "IX_KoerperschaftSystemgroup_SystemgroupId",
                table: "KoerperschaftSystemgroup",
                column: "SystemgroupId");

            // Lookups by MediaId in MediaMedia; lookups by AnlagenMediaId already use the key.
            migrationBuilder.CreateIndex(
                name: "IX_MediaMedia_MediaId",
                table: "MediaMedia",
                column: "MediaId");

            // Finds the Medias rows of one news item.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_NewsItemId",
                table: "Medias",
                column: "NewsItemId");

            // Each of the four Termine columns on Medias gets its own index, because an index on
            // one column does not help searches on another.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId",
                table: "Medias",
                column: "TerminId");

            // Index for TerminId1.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId1",
                table: "Medias",
                column: "TerminId1");

            // Index for TerminId2.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId2",
                table: "Medias",
                column: "TerminId2");

            // Index for TerminId3.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_TerminId3",
                table: "Medias",
                column: "TerminId3");

            // Finds the Medias rows of one Tops row.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_TopId",
                table: "Medias",
                column: "TopId");

            // Finds the Medias rows of one Vorgaenge row.
            migrationBuilder.CreateIndex(
                name: "IX_Medias_VorgangGuid",
                table: "Medias",
                column: "VorgangGuid");

            // Reverse lookup in MediaTermin: the Termine rows of one media row.
            migrationBuilder.CreateIndex(
                name: "IX_MediaTermin_VorlagenMediaId",
                table: "MediaTermin",
                column: "VorlagenMediaId");

            // Finds the media linked to one Vorgaenge row in MediaVorgang.
            migrationBuilder.CreateIndex(
                name: "IX_MediaVorgang_VorgangGuid",
                table: "MediaVorgang",
                column: "VorgangGuid");

            // Finds the media linked to one Vorgaenge row in MediaVorgang1.
            migrationBuilder.CreateIndex(
                name: "IX_MediaVorgang1_Vorgang1Guid",
                table: "MediaVorgang1",
                column: "Vorgang1Guid");

            // Finds the news items that name one Medias row in Idbild.
            migrationBuilder.CreateIndex(
                name: "IX_NewsItem_Idbild",
                table: "NewsItem",
                column: "Idbild");

            // Reverse lookup in NewsItemNewsKategorie: the categories of one news item.
            migrationBuilder.CreateIndex(
                name: "IX_NewsItemNewsKategorie_NewsId",
                table: "NewsItemNewsKategorie",
                column: "NewsId");

            // Finds the Relations rows of one Tops row.
            migrationBuilder.CreateIndex(
                name: "IX_Relations_TopId",
                table: "Relations",
                column: "TopId");

            // Finds the Tops rows of one Vorgaenge row.
            migrationBuilder.CreateIndex(
                name: "IX_Tops_GuidVorgang",
                table: "Tops",
                column: "GuidVorgang");

            // The first of three indexes covering the Tops columns that reference Medias.
            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idanlage",
                table: "Tops",
                column: "Idanlage");

            // Index for Tops.Idbeschluss.
            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idbeschluss",
                table: "Tops",
                column: "Idbeschluss");

            // Finds the Tops rows of one Termine row.
            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idtermin",
                table: "Tops",
                column: "Idtermin");

            // Index for Tops.Idvorlage.
            migrationBuilder.CreateIndex(
                name: "IX_Tops_Idvorlage",
                table: "Tops",
                column: "Idvorlage");

            // The first of four indexes on Vorgaenge foreign key columns.
            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idbeschluss",
                table: "Vorgaenge",
                column: "Idbeschluss");

            // Finds the Vorgaenge rows of one Genehmigungsvermerke row.
            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idgenemigungsvermerk",
                table: "Vorgaenge",
                column: "Idgenemigungsvermerk");

            // Index for Vorgaenge.Idniederschrift.
            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idniederschrift",
                table: "Vorgaenge",
                column: "Idniederschrift");

            // Index for Vorgaenge.Idvorlage.
            migrationBuilder.CreateIndex(
                name: "IX_Vorgaenge_Idvorlage",
                table: "Vorgaenge",
                column: "Idvorlage");

            // The foreign keys from here on point at tables created after the dependent table, so
            // they could not be part of its CreateTable call. Beratungen.Idbeschluss uses
            // NoAction, like every other Medias reference outside the join tables.
            migrationBuilder.AddForeignKey(
                name: "FK_Beratungen_Medias_Idbeschluss",
                table: "Beratungen",
                column: "Idbeschluss",
                principalTable: "Medias",
                principalColumn: "MediaId");

            // Beratungen.VorgangGuid cascades, so deleting a Vorgaenge row deletes its Beratungen
            // rows. Because VorgangGuid is required, a Beratungen row cannot exist without one.
            migrationBuilder.AddForeignKey(
                name: "FK_Beratungen_Vorgaenge_VorgangGuid",
                table: "Beratungen",
                column: "VorgangGuid",
                principalTable: "Vorgaenge",
                principalColumn: "Guid",
                onDelete: ReferentialAction.Cascade);

            // Links Genehmigungsvermerke to Medias with NoAction. Vorgaenge, Genehmigungsvermerke
            // and Medias are therefore joined only by NoAction constraints, and none of them
            // deletes the others.
            migrationBuilder.AddForeignKey(
                name: "FK_Genehmigungsvermerke_Medias_Idbeschluss",
                table: "Genehmigungsvermerke",
                column: "Idbeschluss",
                principalTable: "Medias",
                principalColumn: "MediaId");

            // Completes KoerperschaftMedia with cascade, so a deleted Medias row also drops its
            // Koerperschaften links.
            migrationBuilder.AddForeignKey(
                name: "FK_KoerperschaftMedia_Medias_MediaId",
                table: "KoerperschaftMedia",
                column: "MediaId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            // Cascade on AnlagenMediaId. Deleting media 7 removes every row of the form (7, x).
            migrationBuilder.AddForeignKey(
                name: "FK_MediaMedia_Medias_AnlagenMediaId",
                table: "MediaMedia",
                column: "AnlagenMediaId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            // Cascade on MediaId as well, so deleting media 7 also removes rows of the form (x,
            // 7).
            migrationBuilder.AddForeignKey(
                name: "FK_MediaMedia_Medias_MediaId",
                table: "MediaMedia",
                column: "MediaId",
                principalTable: "Medias",
                principalColumn: "MediaId",
                onDelete: ReferentialAction.Cascade);

            // Medias.NewsItemId to NewsItem closes the cycle with NewsItem.Idbild, and both sides
            // use NoAction. A news row and a media row that point at each other cannot be deleted
            // in either order while both references are set, so one column must be set to null
            // first.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_NewsItem_NewsItemId",
                table: "Medias",
                column: "NewsItemId",
                principalTable: "NewsItem",
                principalColumn: "Id");

            // Medias.TopId to Tops closes the cycle with the three Tops columns that reference
            // Medias. The same rule applies: clear one side before deleting the other.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_Tops_TopId",
                table: "Medias",
                column: "TopId",
                principalTable: "Tops",
                principalColumn: "TopId");

            // Medias.VorgangGuid to Vorgaenge closes the cycle with the three Medias columns on
            // Vorgaenge. It uses NoAction, so MediaVorgang rows cascade away, but this direct
            // reference still blocks deleting the Vorgaenge row.
            migrationBuilder.AddForeignKey(
                name: "FK_Medias_Vorgaenge_VorgangGuid",
                table: "Medias",
                column: "VorgangGuid",
                principalTable: "Vorgaenge",
                principalColumn: "Guid");
        }
    }
}
