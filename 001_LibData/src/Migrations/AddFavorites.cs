/*
 * Adds two tables, FavoritesCollections and FavoritesItems, to the SQLite schema behind
 * RichDbContext, and records the full entity model the context has once they exist. Up creates
 * both tables with plain integer keys and no foreign key between them, and Down drops them again.
 * BuildTargetModel only describes every entity, key, index and relationship of the context as
 * data; it creates or alters no table itself. EF Core runs Up when the database is updated past
 * this migration and Down when it is rolled back below it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using LibData.classes.zendeno;

namespace LibData.Migrations
{
    /// <summary>
    /// Ties this migration to RichDbContext, so the EF tooling applies it only to the database of
    /// that context and reads BuildTargetModel as that context's model.
    /// </summary>
    [DbContext(typeof(RichDbContext))]
    [Migration("20231205092338_AddFavorites")]
    public class AddFavorites : Migration
    {
        /// <summary>
        /// Creates only the two favorites tables. Every other entity in BuildTargetModel is left
        /// untouched here, so running Up on a database changes nothing outside these two tables.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Value-type columns are declared nullable: false, so each row must carry IdOwner,
            // Sort and ErstelltAm. Name, GeaendertAm and GeloeschtAm may stay null. Sort is a
            // long, and SQLite's 64-bit INTEGER holds its full range. The column spec has no
            // autoincrement annotation, and the target model below marks no value generation for
            // Id, so EF inserts whatever Id the entity holds.
            migrationBuilder.CreateTable(
                name: "FavoritesCollections",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    IdOwner = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Sort = table.Column<long>(nullable: false),
                    ErstelltAm = table.Column<DateTime>(nullable: false),
                    GeaendertAm = table.Column<DateTime>(nullable: true),
                    GeloeschtAm = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // The only constraint is the primary key on Id. Nothing makes IdOwner or Name
                    // unique, so one owner can hold several collections with the same name as far
                    // as the database is concerned.
                    table.PrimaryKey("PK_FavoritesCollections", x => x.Id);
                });

            // IdCollection is a plain integer with no foreign key to FavoritesCollections. The
            // database accepts an item whose IdCollection matches no collection, and deleting a
            // collection leaves its items in place. Keeping items and collections consistent rests
            // with the code that writes them. IdHerkunft and TypHerkunft are both required
            // integers.
            migrationBuilder.CreateTable(
                name: "FavoritesItems",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    IdCollection = table.Column<int>(nullable: false),
                    IdHerkunft = table.Column<int>(nullable: false),
                    TypHerkunft = table.Column<int>(nullable: false),
                    ErstelltAm = table.Column<DateTime>(nullable: false),
                    GeaendertAm = table.Column<DateTime>(nullable: true),
                    GeloeschtAm = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // The key is Id alone. The same IdCollection, IdHerkunft and TypHerkunft
                    // combination can therefore appear in any number of rows, for example twice in
                    // one collection, unless the writing code prevents it.
                    table.PrimaryKey("PK_FavoritesItems", x => x.Id);
                });
        }

        /// <summary>
        /// Reverses Up by dropping both tables. Any favorites stored in them are lost on rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table references the other, so dropping FavoritesCollections first cannot
            // fail on a constraint. If a foreign key from FavoritesItems to FavoritesCollections
            // is ever added, the order of these two drops would matter.
            migrationBuilder.DropTable(
                name: "FavoritesCollections");

            // After this second drop the schema again matches the state before Up, because Up
            // added nothing else.
            migrationBuilder.DropTable(
                name: "FavoritesItems");
        }

        /// <summary>
        /// Describes the whole model of RichDbContext as it stands after this migration. EF reads
        /// it as the target state of this step. Entities are named by type-name strings, so the
        /// description keeps its shape even if the classes change later. It is read as data only
        /// and never run against the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The ProductVersion annotation is metadata on the model. It has no effect on any
            // table or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.32");

            // This entity and FavoritesItem must match the tables built in Up. Table names, column
            // names, nullability and keys here agree with the CreateTable calls above. If they
            // drifted apart, the next migration EF scaffolds would try to reconcile them with
            // extra schema changes.
            modelBuilder.Entity("LibData.classes.dao.FavoritesCollection", b =>
                {
                    // Unlike RichLog or Media, this key carries no ValueGeneratedOnAdd. EF
                    // therefore treats it as never generated and sends the entity's own Id on
                    // insert; an unset int goes out as 0.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    // In this SQLite model every DateTime, nullable or not, is stored as TEXT.
                    // Required and optional dates differ only in the CLR type, DateTime versus
                    // DateTime?.
                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdOwner")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // Maps the long Sort column to INTEGER, the same storage class used for int
                    // and bool in this model.
                    b.Property<long>("Sort")
                        .HasColumnType("INTEGER");

                    // Id alone forms the key, matching PK_FavoritesCollections in Up.
                    b.HasKey("Id");

                    // Matches the table name used in Up and Down.
                    b.ToTable("FavoritesCollections");
                });

            // No relationship for FavoritesItem appears in the relationship blocks further down.
            // This is consistent with Up, which creates no foreign key for IdCollection.
            modelBuilder.Entity("LibData.classes.dao.FavoritesItem", b =>
                {
                    // As with FavoritesCollection, there is no value generation here, so the item
                    // key is set by the application.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    // This is an ordinary required integer, not a navigation. EF will not load the
                    // owning collection through it or check that the collection exists.
                    b.Property<int>("IdCollection")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    // Stored as a plain INTEGER. The schema gives its values no meaning and no
                    // range check, so any int is accepted.
                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    // Single-column key matching PK_FavoritesItems from Up.
                    b.HasKey("Id");

                    b.ToTable("FavoritesItems");
                });

            // The key Id has no value generation, so Fraktion ids are supplied by the code that
            // inserts them. Eigene is a bool stored as INTEGER, because SQLite has no boolean
            // type; EF reads and writes it as 0 or 1.
            modelBuilder.Entity("LibData.classes.dao.Fraktion", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Eigene")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Fraktionen");
                });

            // Same shape as Fraktion, with Eigenes in place of Eigene. The key is again supplied
            // rather than generated.
            modelBuilder.Entity("LibData.classes.dao.Gremium", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Eigenes")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Gremien");
                });

            // This entity has two integer ids. The key is NewInformationItemId, which the database
            // assigns on insert, while Id is an ordinary column. So several rows may carry the
            // same Id, for example with different Typ or Doktyp values, without any key conflict.
            modelBuilder.Entity("LibData.classes.dao.NewInformationItem", b =>
                {
                    b.Property<int>("NewInformationItemId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Ablage")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Doktyp")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Gelesen")
                        .HasColumnType("INTEGER");

                    // Not part of any key or index, so lookups by this column scan the table.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    // The generated surrogate column is the key, not the Id column above it.
                    b.HasKey("NewInformationItemId");

                    b.ToTable("NewInformationItems");
                });

            // Principal end of the required NewsItem.Kategorie relationship declared below.
            // Because that relationship cascades, deleting a category row also deletes every
            // NewsItem pointing at it.
            modelBuilder.Entity("LibData.classes.dao.NewsKategorie", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("NewsKategorie");
                });

            // Id is generated on add, so new log entries can be added with Id 0 and the database
            // assigns the real value. Success is a bool kept as INTEGER, and Date is stored as
            // TEXT like every DateTime here.
            modelBuilder.Entity("LibData.classes.dao.RichLog", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Success")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("RichLogs");
                });

            // Keyed by the string Bezeichnung, so there is at most one row per name. Inserting a
            // second preference with the same Bezeichnung fails on the primary key instead of
            // adding a duplicate.
            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    // A string key has no value generation, so a preference needs its Bezeichnung
                    // set before it can be saved.
                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

            // The key is generated on add. Done and LastAttempt are nullable dates, so a task row
            // can exist before any attempt or completion is recorded. Attempts and Action are
            // required integers with no range enforced by the schema.
            modelBuilder.Entity("LibData.classes.dao.RichTask", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Action")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Attempts")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Done")
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorText")
                        .HasColumnType("TEXT");

                    b.Property<string>("InfoText")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("LastAttempt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Parameters")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("RichTasks");
                });

            // Id is generated on add. KoerperschaftId is a nullable int that serves as the foreign
            // key of the optional relationship to Koerperschaft declared below, so a right can
            // exist without any Koerperschaft.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("HasRight")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The index covers the foreign key column of the Koerperschaft relationship.
                    // Each index in this model that sits on a column named in a relationship below
                    // serves that foreign key.
                    b.HasIndex("KoerperschaftId");

                    b.ToTable("Rights");
                });

            // Keyed by Name, so each setting name appears once. Type and Value are both free text,
            // and the schema does not check that Value fits Type.
            modelBuilder.Entity("LibData.classes.dao.UserSetting", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    // As with RichPreference, the string key must be set before saving, because
                    // nothing generates it.
                    b.HasKey("Name");

                    b.ToTable("UserSettings");
                });

            // Uses a generated surrogate key, VolltextindexId, beside ordinary Id and Typ columns.
            // The same Id and Typ pair can therefore appear in more than one row.
            modelBuilder.Entity("LibData.classes.dao.Volltextindex", b =>
                {
                    b.Property<int>("VolltextindexId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.Property<string>("Volltext")
                        .HasColumnType("TEXT");

                    b.HasKey("VolltextindexId");

                    b.ToTable("Volltextindizes");
                });

            // The key is the string Idrich. The integer Id is nullable and not part of the key, so
            // an annotation row can exist with no Id at all. Erstelltvonid is required, while
            // Geaendertvonid and Idfraktion may be null.
            modelBuilder.Entity("LibData.zendeNo.DAO.Annotation", b =>
                {
                    b.Property<string>("Idrich")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Anzeigen")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstelltam")
                        .HasColumnType("TEXT");

                    b.Property<int>("Erstelltvonid")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Geaendertam")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Geaendertvonid")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idfraktion")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idherkunft")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Notiz")
                        .HasColumnType("TEXT");

                    b.Property<string>("ParameterSerialized")
                        .HasColumnType("TEXT");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.Property<int>("Typherkunft")
                        .HasColumnType("INTEGER");

                    // The string key is not generated, so Idrich must be filled in before an
                    // annotation is saved.
                    b.HasKey("Idrich");

                    b.ToTable("Annotations");
                });

            // Keyed by a string GUID. VorgangGUID is the foreign key to Vorgang, whose key is also
            // a string, and Idbeschluss points at a Media row. Both relationships are optional and
            // declared further down.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    b.Property<string>("GUID")
                        .HasColumnType("TEXT");

                    b.Property<string>("Abstimmung")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Anzahlabstimmung")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Gremium")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idbeschluss")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idblocknummer")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idgremium")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idstatusns")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idtermin")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Termin")
                        .HasColumnType("TEXT");

                    // A nullable string, so a Beratung may be stored without belonging to any
                    // Vorgang.
                    b.Property<string>("VorgangGUID")
                        .HasColumnType("TEXT");

                    // The text key is compared as a string. Two GUID values that differ only in
                    // letter case or formatting count as different keys.
                    b.HasKey("GUID");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("VorgangGUID");

                    b.ToTable("Beratungen");
                });

            // Channel has a supplied key. Its only declared relationship is the optional link to
            // Systemgroup through IdSystemgroup, so IdBesitzer and IdHerkunft are unchecked
            // integers.
            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstellt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendert")
                        .HasColumnType("TEXT");

                    b.Property<int?>("IdBesitzer")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("IdSystemgroup")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("IdSystemgroup");

                    b.ToTable("Channels");
                });

            // Join entity between Channel and Koerperschaft. The composite key allows at most one
            // row per pair, and both foreign keys are required and cascade, so deleting either
            // side removes the link rows.
            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    b.Property<int>("ChannelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    // Key order is ChannelId then KoerperschaftId. The separate index on
                    // KoerperschaftId below serves lookups from the Koerperschaft side, which the
                    // key does not cover as its leading column.
                    b.HasKey("ChannelId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("ChannelKoerperschaft");
                });

            // The key is supplied. Idbeschluss links to a Media row and TerminId to a Termin, both
            // optional. The other Id columns have no relationship and are not checked by the
            // database.
            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Abweichend")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Doktyp")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idbeschluss")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idgremium")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idherkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idkennung")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("TerminId");

                    b.ToTable("Genehmigungsvermerke");
                });

            // IdFraktion is a required int, but no relationship for it is declared, so the
            // database accepts any number there. The same holds for IdBesitzer.
            modelBuilder.Entity("LibData.zendeNo.DAO.Gruppe", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstellt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendert")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdBesitzer")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdFraktion")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsAdmin")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Gruppen");
                });

            // Join entity between Gruppe and Koerperschaft with the same composite-key and cascade
            // rules as ChannelKoerperschaft.
            modelBuilder.Entity("LibData.zendeNo.DAO.GruppeKoerperschaft", b =>
                {
                    b.Property<int>("GruppeId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("GruppeId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("GruppeKoerperschaft");
                });

            // Principal end of Right.Rights and of the join collections ChannelKoerperschaften,
            // GruppeKoerperschaften, MediaKoerperschaften and SystemgroupKoerperschaften declared
            // below. Deleting a Koerperschaft cascades only into the four join tables. Rights rows
            // keep their KoerperschaftId under the optional relationship's default behaviour.
            modelBuilder.Entity("LibData.zendeNo.DAO.Koerperschaft", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GesamteBezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<int?>("IdFraktion")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdTypKoerperschaft")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nachname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Vorname")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Koerperschaften");
                });

            // The key is MediaId, generated on add, while Id is an ordinary required int. Every
            // relationship below that targets Media uses MediaId, so columns such as Idbeschluss,
            // Idbild or Idvorlage hold MediaId values, not Media.Id values.
            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    b.Property<int>("MediaId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Aktualisiert")
                        .HasColumnType("TEXT");

                    b.Property<int?>("AnlageBeschluss")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Betreff")
                        .HasColumnType("TEXT");

                    b.Property<string>("Bookmarktext")
                        .HasColumnType("TEXT");

                    b.Property<long>("Dateigroesse")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Dateiname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Doktyp")
                        .HasColumnType("TEXT");

                    b.Property<string>("Doktypzusatz")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Existiert")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Exportiert")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ForceUpdate")
                        .HasColumnType("INTEGER");

                    // Not unique and not indexed, so two Media rows may share this value.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdBesitzer")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idherkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idkennung")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsPlaceholder")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Kurzname")
                        .HasColumnType("TEXT");

                    b.Property<string>("Link")
                        .HasColumnType("TEXT");

                    b.Property<string>("Linktype")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // This is the optional foreign key behind NewsItem.Anlagen. A Media row
                    // belongs to at most one NewsItem through it.
                    b.Property<int?>("NewsItemId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nummer")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Papierkorb")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ParameterSerialized")
                        .HasColumnType("TEXT");

                    b.Property<bool>("PdfPasswordProtection")
                        .HasColumnType("INTEGER");

                    b.Property<long?>("Sortierung")
                        .HasColumnType("INTEGER");

                    // Each of these four columns is a separate optional foreign key to Termin,
                    // feeding a different Termin collection: Akten, Anlagen, Einladungen and
                    // Niederschriften. One Media row can sit in up to four of a Termin's lists at
                    // once, one per column.
                    b.Property<int?>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId1")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId2")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId3")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TopId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Topnr")
                        .HasColumnType("TEXT");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Volltexterstellt")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

                    // The seven indexes after the key all sit on foreign key columns of the
                    // optional relationships declared for Media below.
                    b.HasKey("MediaId");

                    b.HasIndex("NewsItemId");

                    b.HasIndex("TerminId");

                    b.HasIndex("TerminId1");

                    b.HasIndex("TerminId2");

                    b.HasIndex("TerminId3");

                    b.HasIndex("TopId");

                    b.HasIndex("VorgangGuid");

                    b.ToTable("Medias");
                });

            // Join entity between Media and Koerperschaft. The composite key allows one row per
            // pair, and deleting either side cascades to the link rows.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaKoerperschaft", b =>
                {
                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("MediaId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("MediaKoerperschaft");
                });

            // A self-join on Media. MediaId is the owning document and AnlageId the attached one,
            // both pointing at Media.MediaId. Sort is a required int that carries the order of
            // attachments within one MediaId.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AnlageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    // With the key on MediaId and AnlageId, one document can list a given
                    // attachment only once. The same attachment can still hang under any number of
                    // other documents.
                    b.HasKey("MediaId", "AnlageId");

                    b.HasIndex("AnlageId");

                    b.ToTable("MediaMedia");
                });

            // Message has a supplied key. IdChannel, IdKoerperschaft and IdParent are stored as
            // plain integers with no declared relationship or index, so the database does not
            // check them and queries on them scan the table.
            modelBuilder.Entity("LibData.zendeNo.DAO.Message", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstellt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geloescht")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdChannel")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdKoerperschaft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("IdParent")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("System")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Messages");
                });

            // Required IdKategorie links to NewsKategorie with cascade, while Idbild optionally
            // points at a Media row used as Bild. GueltigVon is required and GueltigBis is
            // optional, so an item can have an open end.
            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ArchivierenAb")
                        .HasColumnType("TEXT");

                    b.Property<string>("Author")
                        .HasColumnType("TEXT");

                    b.Property<string>("Betreff")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Erstelltam")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendertam")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Gelesen")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("GueltigBis")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("GueltigVon")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdKategorie")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdStatus")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idbild")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Inhalt")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("IdKategorie");

                    b.HasIndex("Idbild");

                    b.ToTable("NewsItem");
                });

            // Systemgroup is one of the few entities here with a database-generated int key.
            // IdHerkunft is nullable while TypHerkunft is required.
            modelBuilder.Entity("LibData.zendeNo.DAO.Systemgroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstellt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendert")
                        .HasColumnType("TEXT");

                    b.Property<int?>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Systemgroups");
                });

            // Join entity between Systemgroup and Koerperschaft with a composite key and cascading
            // deletes on both sides.
            modelBuilder.Entity("LibData.zendeNo.DAO.SystemgroupKoerperschaft", b =>
                {
                    b.Property<int>("SystemgroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("SystemgroupId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("SystemgroupKoerperschaft");
                });

            // Termin has a supplied key. It is the principal of Genehmigungsvermerke, Tops,
            // Vorlagen through TerminMedia, and the four Media collections fed by TerminId to
            // TerminId3. Idfraktion and Idgremium are unchecked integers.
            modelBuilder.Entity("LibData.zendeNo.DAO.Termin", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Aktualisiert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Beginn")
                        .HasColumnType("TEXT");

                    b.Property<string>("Bemerkung")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Ende")
                        .HasColumnType("TEXT");

                    b.Property<string>("GesamteUebersicht")
                        .HasColumnType("TEXT");

                    b.Property<string>("Gremium")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idfraktion")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idgremium")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idstatusel")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idstatusns")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idtermintyp")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Ort")
                        .HasColumnType("TEXT");

                    b.Property<string>("Uebersicht")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceLink")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceLinkDescription")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceNotice")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceSystem")
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceTiptext")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Termine");
                });

            // Join entity between Termin and Media that carries a Sort value. The Termin side
            // exposes it as Vorlagen, and the Media side has no inverse collection.
            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    b.Property<int>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    // One row per Termin and Media pair, so the same document cannot be listed
                    // twice under one Termin even with different Sort values.
                    b.HasKey("TerminId", "MediaId");

                    b.HasIndex("MediaId");

                    b.ToTable("TerminMedia");
                });

            // TopId is the generated key, and Idtop is a separate nullable int outside any key or
            // relationship. Foreign keys to Top, from Media.TopId and TopAnhang.TopId, hold TopId
            // values.
            modelBuilder.Entity("LibData.zendeNo.DAO.Top", b =>
                {
                    b.Property<int>("TopId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<int>("Depth")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Ebene1")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GuidVorgang")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idanlage")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idbeschluss")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idblocknummer")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Iditsitzung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idsitzung")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idtermin")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idtop")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idvorlage")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Lft")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nummer")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rgt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Topnrtext")
                        .HasColumnType("TEXT");

                    b.Property<string>("Tree")
                        .HasColumnType("TEXT");

                    b.HasKey("TopId");

                    b.HasIndex("GuidVorgang");

                    b.HasIndex("Idanlage");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idtermin");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Tops");
                });

            // The key is generated on add. Its only relationship is the optional TopId link, so
            // Idsitzung is an unchecked integer.
            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Aeanderungsdatum")
                        .HasColumnType("TEXT");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Dateiname")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Erstelltam")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Erstellungsdatum")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Geaendertam")
                        .HasColumnType("TEXT");

                    b.Property<long>("Groesse")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idsitzung")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsLink")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TopId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TopId");

                    b.ToTable("TopAnhaenge");
                });

            // Keyed by the string Guid, with no generation, so each Vorgang needs its Guid set
            // before saving. It is referenced by string columns in Beratung, Media, Top and
            // VorgangMedia.
            modelBuilder.Entity("LibData.zendeNo.DAO.Vorgang", b =>
                {
                    b.Property<string>("Guid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Betreff")
                        .HasColumnType("TEXT");

                    b.Property<string>("Federfuehrung")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idbeschluss")
                        .HasColumnType("INTEGER");

                    // The property name is used as spelled. It is the foreign key of the
                    // Genehmigungsvermerk relationship declared below, so renaming it on the class
                    // would change the column and the relationship together.
                    b.Property<int?>("Idgenemigungsvermerk")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Iditsitzung")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idniederschrift")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idsitzung")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idtop")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idvorlage")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nummer")
                        .HasColumnType("TEXT");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.HasKey("Guid");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idgenemigungsvermerk");

                    b.HasIndex("Idniederschrift");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Vorgaenge");
                });

            // Join entity between Vorgang and Media, with Type and Sort carried on each row.
            modelBuilder.Entity("LibData.zendeNo.DAO.VorgangMedia", b =>
                {
                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    // Type is part of the key. The same Media can be linked to one Vorgang several
                    // times, once per distinct Type value, but never twice with the same Type.
                    b.HasKey("VorgangGuid", "MediaId", "Type");

                    b.HasIndex("MediaId");

                    b.ToTable("VorgangMedia");
                });

            // From here on, entity blocks are opened again only to add relationships, after every
            // entity's properties and keys are defined. Relationships without an explicit OnDelete
            // are all optional and fall back to EF's default for optional links, which does not
            // cascade.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    // The null navigation name means Right has no property back to its
                    // Koerperschaft. The link exists only through KoerperschaftId and the Rights
                    // collection on Koerperschaft.
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            // Both Beratung relationships are optional because their foreign keys are nullable.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    // WithMany() without a name means Media has no collection of the Beratung rows
                    // pointing at it through Idbeschluss.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    // Joins on Beratung.VorgangGUID against Vorgang's string key. The Vorgang side
                    // sees these rows as Beratungsfolge.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGUID");
                });

            // Channel.Systemgroup is optional and has no inverse collection, so a Systemgroup
            // cannot list its channels through the model.
            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");
                });

            // Every join relationship in this section is marked IsRequired and cascades. A link
            // row cannot exist without both ends, and it disappears when either end is deleted.
            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    // The Channel side exposes the link rows as ChannelKoerperschaften.
                    b.HasOne("LibData.zendeNo.DAO.Channel", "Channel")
                        .WithMany("ChannelKoerperschaften")
                        .HasForeignKey("ChannelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", "Koerperschaft")
                        .WithMany("ChannelKoerperschaften")
                        .HasForeignKey("KoerperschaftId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Genehmigungsvermerk links optionally to a Media row as Beschluss and to a Termin.
            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    // No navigation on the Genehmigungsvermerk side. It is reachable from Termin
                    // through Genehmigungsvermerke only.
                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");
                });

            // Same cascade pattern as ChannelKoerperschaft, with GruppeKoerperschaften exposed on
            // both Gruppe and Koerperschaft.
            modelBuilder.Entity("LibData.zendeNo.DAO.GruppeKoerperschaft", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Gruppe", "Gruppe")
                        .WithMany("GruppeKoerperschaften")
                        .HasForeignKey("GruppeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", "Koerperschaft")
                        .WithMany("GruppeKoerperschaften")
                        .HasForeignKey("KoerperschaftId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Media carries seven optional links, none with a navigation on the Media side. Each
            // principal sees Media rows only through its named collection.
            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    // Feeds NewsItem.Anlagen through NewsItemId. This is separate from
                    // NewsItem.Bild, which is declared later through Idbild.
                    b.HasOne("LibData.zendeNo.DAO.NewsItem", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("NewsItemId");

                    // Four relationships from Media to Termin follow, each tied to its own column.
                    // EF keeps them apart by foreign key, so setting TerminId1 places a document
                    // in Anlagen and not in Akten.
                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Akten")
                        .HasForeignKey("TerminId");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("TerminId1");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Einladungen")
                        .HasForeignKey("TerminId2");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Niederschriften")
                        .HasForeignKey("TerminId3");

                    // Feeds Top.Akten through TopId, which refers to Top's generated key.
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("Akten")
                        .HasForeignKey("TopId");

                    // Feeds Vorgang.Akten through the string VorgangGuid. The column name differs
                    // in case from Beratung's VorgangGUID, but both point at Vorgang's key.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", null)
                        .WithMany("Akten")
                        .HasForeignKey("VorgangGuid");
                });

            // Cascading join between Koerperschaft and Media. Deleting a Media row removes its
            // MediaKoerperschaften rows.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaKoerperschaft", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", "Koerperschaft")
                        .WithMany("MediaKoerperschaften")
                        .HasForeignKey("KoerperschaftId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany("MediaKoerperschaften")
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Both ends of MediaMedia are Media rows. If either the owning document or the
            // attachment is deleted, the link row goes with it.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    // The attachment side has no inverse collection, so an attached Media row
                    // cannot list the documents it is attached to.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Anlage")
                        .WithMany()
                        .HasForeignKey("AnlageId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // The owning side exposes its attachment links as MediaMedias.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany("MediaMedias")
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The category link is required and cascades, while the picture link is optional.
            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    // Deleting a NewsKategorie deletes every NewsItem in its News collection.
                    b.HasOne("LibData.classes.dao.NewsKategorie", "Kategorie")
                        .WithMany("News")
                        .HasForeignKey("IdKategorie")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Bild points at Media.MediaId with no inverse collection. Deleting that Media
                    // row does not remove the NewsItem.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Bild")
                        .WithMany()
                        .HasForeignKey("Idbild");
                });

            // Cascading join between Systemgroup and Koerperschaft, exposed as
            // SystemgroupKoerperschaften on both sides.
            modelBuilder.Entity("LibData.zendeNo.DAO.SystemgroupKoerperschaft", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", "Koerperschaft")
                        .WithMany("SystemgroupKoerperschaften")
                        .HasForeignKey("KoerperschaftId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany("SystemgroupKoerperschaften")
                        .HasForeignKey("SystemgroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Media has no collection for these rows, so TerminMedia links are reached from Termin
            // only.
            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Termin exposes these rows as Vorlagen. This is distinct from Top.Vorlage and
                    // Vorgang.Vorlage, which are single Media references through Idvorlage.
                    b.HasOne("LibData.zendeNo.DAO.Termin", "Termin")
                        .WithMany("Vorlagen")
                        .HasForeignKey("TerminId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Top has five optional references: one to Vorgang through the string GuidVorgang,
            // three to Media, and one to Termin.
            modelBuilder.Entity("LibData.zendeNo.DAO.Top", b =>
                {
                    // No inverse collection on Vorgang, so a Vorgang cannot list its Tops through
                    // the model.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany()
                        .HasForeignKey("GuidVorgang");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Anlage")
                        .WithMany()
                        .HasForeignKey("Idanlage");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Termin", "Termin")
                        .WithMany("Tops")
                        .HasForeignKey("Idtermin");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Vorlage")
                        .WithMany()
                        .HasForeignKey("Idvorlage");
                });

            // The Top side sees these rows as TopAnhaenge, and TopAnhang has no navigation back.
            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

            // Each Vorgang reference is optional. Three point at Media.MediaId and one at
            // Genehmigungsvermerk.
            modelBuilder.Entity("LibData.zendeNo.DAO.Vorgang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    // Joins through the column spelled Idgenemigungsvermerk. Genehmigungsvermerk
                    // has no collection of the Vorgang rows that reference it.
                    b.HasOne("LibData.zendeNo.DAO.Genehmigungsvermerk", "Genehmigungsvermerk")
                        .WithMany()
                        .HasForeignKey("Idgenemigungsvermerk");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Niederschrift")
                        .WithMany()
                        .HasForeignKey("Idniederschrift");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Vorlage")
                        .WithMany()
                        .HasForeignKey("Idvorlage");
                });

            // Media is the other required end. Deleting either the Media row or the Vorgang
            // removes the matching VorgangMedia rows.
            modelBuilder.Entity("LibData.zendeNo.DAO.VorgangMedia", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Vorgang exposes these link rows as Vorlagen, one entry for each Media and
                    // Type pair in the composite key.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Vorlagen")
                        .HasForeignKey("VorgangGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
        }
    }
}
