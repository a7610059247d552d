/*
 * Adds a Relations table to an SQLite database through Entity Framework Core and records the full
 * model that results from it. Up creates the table with a nullable TopId column that points at
 * Tops.TopId, plus an index on that column. Down drops the table again, and that removes the index
 * and the foreign key with it. BuildTargetModel issues no SQL: it rebuilds, as metadata only,
 * every entity, key, index and relationship of the context as it stands once this step is applied.
 * Its Relation entry must match what Up creates, so a change on one side needs the same change on
 * the other.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using LibData.classes.zendeno;


namespace LibData.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to RichDbContext, and the Migration attribute
    /// gives its identifier. EF Core sorts migrations by that identifier. After Up succeeds, it
    /// writes the identifier into the migrations history table. Changing the string makes the
    /// tooling treat the step as a new, unapplied migration.
    /// </summary>
    [DbContext(typeof(RichDbContext))]
    [Migration("20240214081455_AddRelationsTop")]
    public class AddRelationsTop : Migration
    {
        /// <summary>
        /// Runs when the database moves forward to this migration. It needs the Tops table and its
        /// TopId column to exist already, because the new foreign key refers to them. On SQLite the
        /// foreign key is declared inside the CREATE TABLE statement, since SQLite cannot add a
        /// foreign key to an existing table with ALTER TABLE. That is why the key belongs in this
        /// constraints block and not in a later step.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id gets the SQLite AUTOINCREMENT keyword through the annotation, so ids of deleted
            // rows are not handed out again. IdHerkunft and TypHerkunft are NOT NULL, so every
            // insert must give them a value, although an unset C# int still arrives as 0 and
            // passes. TopId is nullable, so a Relation row can exist that points at no Top.
            migrationBuilder.CreateTable(
                name: "Relations",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IdHerkunft = table.Column<int>(nullable: false),
                    TypHerkunft = table.Column<int>(nullable: false),
                    TopId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Names the primary key constraint with EF Core's usual pattern, so the
                    // constraint stays consistent with what the tooling expects for the Relation
                    // entity in the target model below.
                    table.PrimaryKey("PK_Relations", x => x.Id);
                    // With Restrict, deleting a Tops row that a Relations row still refers to is
                    // refused wherever SQLite enforces foreign keys. For example, a Relation with
                    // TopId 7 blocks the delete of Top 7 until its TopId is set to null or the
                    // Relation is removed. Rows whose TopId is null are never checked against
                    // Tops.
                    table.ForeignKey(
                        name: "FK_Relations_Tops_TopId",
                        column: x => x.TopId,
                        principalTable: "Tops",
                        principalColumn: "TopId",
                        onDelete: ReferentialAction.Restrict);
                });

            // The index name and column match the HasIndex("TopId") on the Relation entity in the
            // target model, so the two stay aligned. Lookups of the relations for one Top, such as
            // loading the Relations navigation of a Top, can use this index instead of scanning
            // the table.
            migrationBuilder.CreateIndex(
                name: "IX_Relations_TopId",
                table: "Relations",
                column: "TopId");
        }

        /// <summary>
        /// Reverses Up when the database is rolled back past this migration. Every row stored in
        /// Relations is lost; Tops and all other tables stay untouched.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and foreign key in SQLite, so no separate
            // DropIndex or DropForeignKey step is needed, and the order of calls cannot go wrong
            // here.
            migrationBuilder.DropTable(
                name: "Relations");
        }

        /// <summary>
        /// Describes the complete model once this migration has been applied, entity by entity.
        /// Property blocks come first and relationship blocks follow at the end, so every entity
        /// type named in a HasOne call has already been declared.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the tooling version that produced this model as an annotation. It is
            // metadata only and changes no table.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.32");

            // Every property carries an explicit SQLite type: int and bool both map to INTEGER, so
            // a bool such as Eigene is stored as 0 or 1. Id has no ValueGeneratedOnAdd, so EF Core
            // generates no key here, and code that inserts a Fraktion must set Id itself.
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

            // Has the same shape as Fraktion but uses its own table and a bool named Eigenes. Its
            // Id is not generated either, so a new Gremium needs an Id from the caller, and
            // reusing an existing Id violates the key.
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

            // The key is the generated NewInformationItemId, while Id is an ordinary column. With
            // no unique index on Id, or on Id together with Typ, several rows may carry the same
            // Id and Typ.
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

                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.HasKey("NewInformationItemId");

                    b.ToTable("NewInformationItems");
                });

            // Its Id is supplied, not generated. It is the principal side of NewsItem.IdKategorie,
            // set up further down with cascade delete, so removing a category also removes its
            // news items.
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

            // Id is generated on insert. The Date value is a DateTime kept in a TEXT column, which
            // is how the EF Core SQLite provider stores dates.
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

            // Uses the string Bezeichnung as its primary key, so each name holds at most one row.
            // Adding a second RichPreference with a name that already exists breaks the key
            // instead of creating a duplicate.
            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

            // Id is generated on insert. Date is required, while Done and LastAttempt are nullable
            // DateTimes, so a row can exist with neither of them set. Attempts and Action are
            // plain required integers with no range limit in the model.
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

            // Id is generated on insert. KoerperschaftId is optional and indexed; the relationship
            // that gives it meaning, to Koerperschaft.Rights, is declared in the relationship
            // section further down.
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

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("Rights");
                });

            // Keyed by the string Name, so each setting name appears at most once. Type and Value
            // are both free text, and the model itself does not tie them together.
            modelBuilder.Entity("LibData.classes.dao.UserSetting", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Name");

                    b.ToTable("UserSettings");
                });

            // The key is the generated VolltextindexId and not the Id and Typ pair. With no unique
            // index on that pair, the same Id and Typ can have more than one Volltext row.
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

            // The primary key is the string Idrich, which the caller must supply. The int Id
            // column is a separate, nullable value and is not part of the key. Erstelltam and
            // Erstelltvonid are required, while the Geaendert columns are nullable.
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

                    b.HasKey("Idrich");

                    b.ToTable("Annotations");
                });

            // Keyed by the string GUID, which the caller must supply. Idbeschluss and VorgangGUID
            // get indexes because they are foreign keys, to Media and to Vorgang.Guid, as
            // configured at the end of this model. Termin is a required DateTime, while every
            // Id... column here is nullable.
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

                    b.Property<string>("VorgangGUID")
                        .HasColumnType("TEXT");

                    b.HasKey("GUID");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("VorgangGUID");

                    b.ToTable("Beratungen");
                });

            // Id is supplied and not generated. IdSystemgroup is the optional foreign key to
            // Systemgroup and is indexed for that reason; IdBesitzer and IdHerkunft are plain
            // columns with no relationship in this model.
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

            // A join entity whose composite key (ChannelId, KoerperschaftId) stops the same
            // channel and Koerperschaft from being linked twice. Lookups by ChannelId can use the
            // key's index because it is the leading column. KoerperschaftId is second in the key,
            // so it needs the extra index below for lookups from the Koerperschaft side.
            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    b.Property<int>("ChannelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("ChannelId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("ChannelKoerperschaft");
                });

            // Its Id is supplied. Idbeschluss points at a Media row, and TerminId places the note
            // in the Genehmigungsvermerke collection of a Termin. Both are optional and indexed.
            // Idgremium, Idherkunft and Idkennung are plain columns.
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

            // Id is supplied and not generated. IdBesitzer and IdFraktion are required plain
            // integers here, with no foreign key declared for them in this model.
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

            // Works the same way as ChannelKoerperschaft: the composite key makes each group and
            // Koerperschaft pair unique, and the extra index on KoerperschaftId serves lookups
            // from that side.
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

            // Id is supplied. Koerperschaft is the principal for the Rights collection and for
            // four join entities (channel, group, media and system group). Deleting it therefore
            // cascades into those join tables, while Right rows only lose their optional link.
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

            // The key is the generated MediaId, while Id is a separate required integer with no
            // unique index. Media carries many optional foreign keys (NewsItemId, four Termin
            // columns, TopId and VorgangGuid), and each of them is indexed below. Which column is
            // set decides which parent collection the row shows up in.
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

                    // A long mapped to INTEGER, so sizes beyond the int range fit, since SQLite
                    // integers hold 64 bits.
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

                    // The four Termin columns each feed a different collection on Termin, as the
                    // relationship section shows: TerminId goes to Akten, TerminId1 to Anlagen,
                    // TerminId2 to Einladungen and TerminId3 to Niederschriften. For example, a
                    // Media with only TerminId2 = 5 appears only among the Einladungen of Termin
                    // 5.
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

                    // MediaId is the key that every join table and every reference to Media in
                    // this model points at; the int Id property is not used for that.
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

            // A join between Media and Koerperschaft. The composite key keeps each pair unique,
            // and the index on KoerperschaftId covers lookups from the Koerperschaft side because
            // MediaId leads the key.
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

            // Links one Media to another as an attachment, with a Sort value for its position. The
            // composite key allows the same attachment only once under a given parent, and the
            // index on AnlageId supports finding the parents of an attachment.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("AnlageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    b.HasKey("MediaId", "AnlageId");

                    b.HasIndex("AnlageId");

                    b.ToTable("MediaMedia");
                });

            // Id is supplied. IdChannel, IdKoerperschaft and IdParent are plain columns: this
            // model declares no relationship for them, so the database does not check them against
            // Channels, Koerperschaften or other messages.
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

            // Id is supplied. IdKategorie is required and cascades from NewsKategorie, while
            // Idbild optionally points at a Media used as the picture. Both are indexed because
            // they are foreign keys.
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

            // This entry has to match the table that Up creates: a generated Id, required
            // IdHerkunft and TypHerkunft, and a nullable, indexed TopId. If the two drift apart,
            // the next migration generated from the model will try to correct the difference.
            modelBuilder.Entity("LibData.zendeNo.DAO.Relation", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TopId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TopId");

                    b.ToTable("Relations");
                });

            // Id is generated here, unlike most entities in this model that use an Id key.
            // Channels refer to it optionally, and SystemgroupKoerperschaft links it to
            // Koerperschaft with cascade delete.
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

            // The composite key (SystemgroupId, KoerperschaftId) prevents duplicate memberships;
            // the extra index on KoerperschaftId covers lookups from that side.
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

            // Id is supplied. Beginn, Ende and Aktualisiert are required DateTimes stored as TEXT.
            // Termin is the principal for Tops, Genehmigungsvermerke, TerminMedia and four
            // separate Media collections.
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

            // Links a Termin to a Media with a Sort value. The key (TerminId, MediaId) allows a
            // Media once per Termin, and the index on MediaId serves lookups from the Media side.
            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    b.Property<int>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    b.HasKey("TerminId", "MediaId");

                    b.HasIndex("MediaId");

                    b.ToTable("TerminMedia");
                });

            // TopId is generated on insert, and it is the column that Relations.TopId refers to.
            // Top has several optional foreign keys (GuidVorgang, Idanlage, Idbeschluss, Idtermin,
            // Idvorlage), and each is indexed below.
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

                    // Each of these indexes backs one of the optional references configured for
                    // Top in the relationship section. Idtop, Idsitzung and Iditsitzung have no
                    // index and no relationship in this model.
                    b.HasIndex("GuidVorgang");

                    b.HasIndex("Idanlage");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idtermin");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Tops");
                });

            // Id is generated on insert. TopId is optional and places the file in the TopAnhaenge
            // collection of a Top. Groesse is a long, so large sizes fit.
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

            // Keyed by the string Guid, which the caller must supply. That same value is what
            // Beratung.VorgangGUID, Media.VorgangGuid, Top.GuidVorgang and
            // VorgangMedia.VorgangGuid refer to.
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

            // Links a Vorgang to a Media. The key includes Type, so the same Media can be tied to
            // the same Vorgang more than once if each link has a different Type. For example, (G,
            // 10, 1) and (G, 10, 2) are both allowed, while a second (G, 10, 1) breaks the key.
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

                    b.HasKey("VorgangGuid", "MediaId", "Type");

                    b.HasIndex("MediaId");

                    b.ToTable("VorgangMedia");
                });

            // This is where the relationship section starts. A Right optionally belongs to a
            // Koerperschaft through its Rights collection, and Right itself has no navigation
            // back. No OnDelete is given, so EF Core applies its default for optional
            // relationships instead of cascading.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            // Both references are optional. Beschluss points at a Media with no inverse
            // collection, and Vorgang places the Beratung in that Vorgang's Beratungsfolge
            // collection through the string VorgangGUID.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGUID");
                });

            // Optional and one-way: Channel can reach its Systemgroup, but Systemgroup has no
            // collection of channels in this model.
            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");
                });

            // Both sides are required and use cascade delete, so deleting either a Channel or a
            // Koerperschaft removes the join rows that link them. The other side is left in place.
            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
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

            // Beschluss is an optional, one-way link to Media. The Termin link has no navigation
            // on Genehmigungsvermerk and fills Termin.Genehmigungsvermerke.
            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");
                });

            // Required on both sides with cascade delete, just like the channel join: removing a
            // Gruppe or a Koerperschaft deletes only their link rows.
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

            // Seven optional parents, none with a navigation on Media itself. The four Termin
            // links use different columns and collections, so a single Media can belong to several
            // Termin collections at once if more than one column is set.
            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.NewsItem", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("NewsItemId");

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

                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("Akten")
                        .HasForeignKey("TopId");

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", null)
                        .WithMany("Akten")
                        .HasForeignKey("VorgangGuid");
                });

            // Required on both sides with cascade delete: removing a Media or a Koerperschaft
            // removes every MediaKoerperschaft row for it.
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

            // Both foreign keys point at Media and both cascade. Deleting a Media therefore
            // removes every MediaMedia row where it is either the parent or the attachment, while
            // the Media row on the other side of each link stays.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Anlage")
                        .WithMany()
                        .HasForeignKey("AnlageId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany("MediaMedias")
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Kategorie is required with cascade delete, so removing a NewsKategorie also removes
            // all of its NewsItem rows. Bild is an optional, one-way link to a Media.
            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    b.HasOne("LibData.classes.dao.NewsKategorie", "Kategorie")
                        .WithMany("News")
                        .HasForeignKey("IdKategorie")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Media", "Bild")
                        .WithMany()
                        .HasForeignKey("Idbild");
                });

            // Optional, with no navigation on Relation; it fills Top.Relations. With no OnDelete,
            // it follows the optional-relationship default, which matches the Restrict that Up
            // puts in the database.
            modelBuilder.Entity("LibData.zendeNo.DAO.Relation", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("Relations")
                        .HasForeignKey("TopId");
                });

            // Required on both sides with cascade delete: removing a Systemgroup or a
            // Koerperschaft deletes only their membership rows.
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

            // Media has no inverse collection here, while Termin sees these rows as Vorlagen. Both
            // sides cascade, so deleting either end removes the link row.
            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Termin", "Termin")
                        .WithMany("Vorlagen")
                        .HasForeignKey("TerminId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Five optional, one-way links, except Termin, which also gives Termin its Tops
            // collection. Three of them point at Media under different roles (Anlage, Beschluss,
            // Vorlage), so one Media can fill several roles for the same Top.
            modelBuilder.Entity("LibData.zendeNo.DAO.Top", b =>
                {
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

            // Optional, with no navigation on TopAnhang; it fills Top.TopAnhaenge. With no
            // OnDelete, it uses the optional-relationship default instead of cascading.
            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

            // Four optional, one-way links. Three go to Media (Beschluss, Niederschrift, Vorlage),
            // and one goes to Genehmigungsvermerk through the column spelled Idgenemigungsvermerk,
            // which has to be referred to by exactly that spelling.
            modelBuilder.Entity("LibData.zendeNo.DAO.Vorgang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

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

            // Both sides are required with cascade delete. Removing a Vorgang or a Media deletes
            // its VorgangMedia rows, of every Type, and Vorgang sees these rows as its Vorlagen
            // collection.
            modelBuilder.Entity("LibData.zendeNo.DAO.VorgangMedia", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Media")
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Vorlagen")
                        .HasForeignKey("VorgangGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }

}
