/*
 * Adds a non-null ArchivierenAb date column to the NewsItem table and records the entity model
 * that results. EF Core runs Up when migrating forward, which fills the new column in existing
 * rows with the default value. It runs Down when reverting, which drops the column and every value
 * in it. BuildTargetModel changes no schema itself: it declares, entity by entity and then
 * relationship by relationship, the model the database should match once Up has run. The two class
 * attributes tie the step to RichDbContext and give the identifier it is recorded under.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using LibData.classes.zendeno;

namespace LibData.Migrations
{
    /// <summary>
    /// DbContext limits this step to RichDbContext's migrations. The Migration identifier is what
    /// EF Core writes to its history table once the step is applied, and sorting by that identifier
    /// fixes where this step runs among the others.
    /// </summary>
    [DbContext(typeof(RichDbContext))]
    [Migration("20231108141854_AddProperty-ArchivierenAb")]
    public class AddPropertyArchivierenAb : Migration
    {
        /// <summary>
        /// Forward step. The column is declared non-nullable, so rows that already exist need a
        /// value. The default below is written into each of them. The model below gives this
        /// property no default, so inserts made through EF Core afterwards send the entity's own
        /// value.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default equals DateTime.MinValue with an unspecified kind. A NewsItem row that
            // existed before the migration therefore reads back with ArchivierenAb ==
            // DateTime.MinValue, and any comparison with a real date puts it earlier.
            migrationBuilder.AddColumn<DateTime>(
                name: "ArchivierenAb",
                table: "NewsItem",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
        }

        /// <summary>
        /// Reverse step. It removes the column and every value stored in it. Running Up again
        /// afterwards refills existing rows with DateTime.MinValue, not with their earlier values.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Names the same column and table as Up, so the two steps undo each other's schema
            // change exactly.
            migrationBuilder.DropColumn(
                name: "ArchivierenAb",
                table: "NewsItem");
        }

        /// <summary>
        /// Describes the complete model after Up. EF Core exposes it as this migration's
        /// TargetModel. Entity types are named by string, not by CLR type, so the description does
        /// not follow later changes to the classes. Properties, keys, indexes and tables of all
        /// entities come first. The relationships come only in the second run of Entity calls
        /// further down, after every entity they name has been declared.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Metadata only: records the EF Core version the model was described with and changes
            // no table.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.32");

            // Fraktion maps to the Fraktionen table, so the table name differs from the entity
            // name.
            modelBuilder.Entity("LibData.classes.dao.Fraktion", b =>
                {
                    // This key has no ValueGeneratedOnAdd, so the database does not produce it.
                    // Every insert must set Id itself, and a second row with an Id that already
                    // exists fails on the primary key.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    // Booleans such as Eigene are held in INTEGER columns, the same store type as
                    // the plain numbers around them.
                    b.Property<bool>("Eigene")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Fraktionen");
                });

            // Same layout as Fraktion, with Eigenes in place of Eigene. Its Id is likewise set by
            // the caller, not generated.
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

            modelBuilder.Entity("LibData.classes.dao.NewInformationItem", b =>
                {
                    // Here the key is a separate NewInformationItemId that the database generates
                    // on insert. The entity can therefore be added without choosing a key value.
                    b.Property<int>("NewInformationItemId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Ablage")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Doktyp")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Gelesen")
                        .HasColumnType("INTEGER");

                    // Id is outside the key, and no index or constraint is declared on it, so
                    // several rows can hold the same Id. Typ is likewise a plain column.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .HasColumnType("TEXT");

                    b.HasKey("NewInformationItemId");

                    b.ToTable("NewInformationItems");
                });

            // Principal of the required NewsItem.IdKategorie link declared near the end. Its Id is
            // not generated, so a category must exist with an explicit Id before a news item can
            // point at it.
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

            modelBuilder.Entity("LibData.classes.dao.RichLog", b =>
                {
                    // RichLog's Id is generated by the database. Date is a DateTime stored in a
                    // TEXT column; every DateTime property in this model, nullable or not, uses
                    // TEXT.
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

            // RichPreference has no numeric key.
            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    // The string Bezeichnung is the key, so each name can occur once. Storing a
                    // second value under an existing name needs an update, because a second insert
                    // with that name fails on the key.
                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

            modelBuilder.Entity("LibData.classes.dao.RichTask", b =>
                {
                    // Generated Id, like RichLog.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Action")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Attempts")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Done and LastAttempt are nullable, so a task row can exist with neither set.
                    // Date and Attempts are non-nullable value types and always carry a value.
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

            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("HasRight")
                        .HasColumnType("INTEGER");

                    // KoerperschaftId is nullable and indexed. It is the foreign key, declared in
                    // the relationship section, that places a Right in Koerperschaft.Rights. A
                    // Right may also exist with no Koerperschaft at all.
                    b.Property<int?>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("Rights");
                });

            // UserSetting is keyed by Name, the same single-string-key pattern as RichPreference.
            modelBuilder.Entity("LibData.classes.dao.UserSetting", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // Type and Value are both strings, so whatever a setting holds is stored as
                    // text and must be converted by the code that reads and writes it.
                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Name");

                    b.ToTable("UserSettings");
                });

            modelBuilder.Entity("LibData.classes.dao.Volltextindex", b =>
                {
                    // Like NewInformationItem: a generated surrogate key, with Id and Typ as
                    // ordinary columns. No index is declared on either of them.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Annotation", b =>
                {
                    // Annotations are keyed by the string Idrich, not by an integer.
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

                    // Id is nullable and outside the key, so an annotation row can exist without
                    // any Id. Erstelltam and Erstelltvonid are non-nullable, while the Geaendert
                    // columns may stay empty.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    // Beratung is keyed by the string GUID.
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

                    // The two indexes match the two foreign keys declared in the relationship
                    // section: Idbeschluss to a Media row, and VorgangGUID to the string key Guid
                    // of a Vorgang.
                    b.HasIndex("Idbeschluss");

                    b.HasIndex("VorgangGUID");

                    b.ToTable("Beratungen");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    // Channel's Id is set by the caller, while Systemgroup's Id, declared further
                    // down, is generated. IdSystemgroup is the optional link between them and is
                    // indexed for that reason.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    // Join entity between Channel and Koerperschaft.
                    b.Property<int>("ChannelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    // The composite key makes each pair unique: (ChannelId 3, KoerperschaftId 7)
                    // can be stored once, and a second identical row fails. The key starts with
                    // ChannelId, so only KoerperschaftId gets its own index for lookups from the
                    // Koerperschaft side.
                    b.HasKey("ChannelId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("ChannelKoerperschaft");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    // Id is set by the caller. Idbeschluss and TerminId are the two optional
                    // links, to a Media row and to the Termin whose Genehmigungsvermerke
                    // collection lists this row. Abweichend, Idgremium, Idherkunft and Idkennung
                    // are plain nullable integers.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Gruppe", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Erstellt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendert")
                        .HasColumnType("TEXT");

                    // IdBesitzer and IdFraktion are non-nullable, but no relationship in this
                    // model uses them. They are plain integers, not foreign keys.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.GruppeKoerperschaft", b =>
                {
                    // Join entity with the same layout as ChannelKoerperschaft: one row per
                    // Gruppe–Koerperschaft pair, and an index on the second key column.
                    b.Property<int>("GruppeId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("GruppeId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("GruppeKoerperschaft");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Koerperschaft", b =>
                {
                    // Koerperschaft is the principal side of Right and of the four join entities
                    // ChannelKoerperschaft, GruppeKoerperschaft, MediaKoerperschaft and
                    // SystemgroupKoerperschaft. Its Id is set by the caller.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GesamteBezeichnung")
                        .HasColumnType("TEXT");

                    // IdFraktion is a plain nullable integer. No relationship in this model ties
                    // it to Fraktion.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    // Media uses a generated surrogate key, MediaId. Its many nullable foreign
                    // keys let one row hang under a NewsItem, a Termin in one of four roles, a Top
                    // or a Vorgang, each through its own column.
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

                    b.Property<bool>("ForceUpdate")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Exportiert")
                        .HasColumnType("TEXT");

                    // Id is separate from the key MediaId and is not indexed. Foreign keys that
                    // point at Media, such as MediaKoerperschaft.MediaId, target MediaId because
                    // no other principal key is declared.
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

                    // TerminId through TerminId3 all point at Termin but fill different
                    // collections there: Akten, Anlagen, Einladungen and Niederschriften, in that
                    // order. The column that is set decides the list: a row with TerminId2 = 12
                    // appears in Termin 12's Einladungen.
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

                    // One index for each foreign key column, seven in all, matching the seven
                    // Media relationships declared near the end.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.MediaKoerperschaft", b =>
                {
                    // Join entity between Media and Koerperschaft, keyed by the pair. An index on
                    // KoerperschaftId serves lookups from the Koerperschaft side.
                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("MediaId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("MediaKoerperschaft");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    // Links one Media row to another, and both key columns reference Media. The
                    // pair key allows a given AnlageId under a given MediaId only once. Sort lies
                    // outside the key, so changing it updates a column rather than the row's
                    // identity.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Message", b =>
                {
                    // Message's Id is set by the caller. IdChannel, IdKoerperschaft and IdParent
                    // are plain integers; the model declares no foreign key or index on them.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    // The entity whose table Up changes. Its Id is set by the caller. IdKategorie
                    // is a required link to NewsKategorie, and Idbild is an optional link to a
                    // Media row through the Bild navigation.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    // Matches the column added in Up: a non-nullable DateTime in a TEXT column.
                    // The model gives it no default value, so DateTime.MinValue from Up reaches
                    // only rows that existed when the column was added.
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

                    // Sortierung is nullable here, unlike the non-nullable Sortierung of Fraktion,
                    // Gremium, Systemgroup, Top and TopAnhang.
                    b.Property<int?>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("IdKategorie");

                    b.HasIndex("Idbild");

                    b.ToTable("NewsItem");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Systemgroup", b =>
                {
                    // Systemgroup's Id is generated by the database. Channel.IdSystemgroup and
                    // SystemgroupKoerperschaft.SystemgroupId refer to it.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.SystemgroupKoerperschaft", b =>
                {
                    // Join entity between Systemgroup and Koerperschaft, with the same pair key
                    // and second-column index as the other Koerperschaft joins.
                    b.Property<int>("SystemgroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    b.HasKey("SystemgroupId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("SystemgroupKoerperschaft");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Termin", b =>
                {
                    // Termin's Id is set by the caller. Media (through four columns), Top,
                    // Genehmigungsvermerk and TerminMedia all point at it. Idgremium, Idfraktion
                    // and the status columns here are plain integers with no relationship
                    // declared.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    // A second route, besides Media's TerminId columns, for tying Media to a
                    // Termin. It has one row per pair, with Sort as extra data.
                    b.Property<int>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    // The key starts with TerminId, so MediaId gets its own index for lookups from
                    // the Media side.
                    b.HasKey("TerminId", "MediaId");

                    b.HasIndex("MediaId");

                    b.ToTable("TerminMedia");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Top", b =>
                {
                    // Top uses a generated TopId. Idtop, Idsitzung, Iditsitzung and Idblocknummer
                    // are ordinary columns with no relationship declared.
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

                    // The five indexes below match the five optional foreign keys of Top that are
                    // declared in the relationship section.
                    b.HasKey("TopId");

                    b.HasIndex("GuidVorgang");

                    b.HasIndex("Idanlage");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idtermin");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Tops");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    // Generated Id. Erstelltam and Geaendertam are non-nullable, while
                    // Aeanderungsdatum and Erstellungsdatum may be null. TopId is the optional
                    // link that fills Top.TopAnhaenge.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Vorgang", b =>
                {
                    // Vorgang is keyed by the string Guid, which Beratung.VorgangGUID,
                    // Media.VorgangGuid, Top.GuidVorgang and VorgangMedia.VorgangGuid reference.
                    // Of its integer columns, only the four indexed ones are foreign keys.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.VorgangMedia", b =>
                {
                    // Join entity between Vorgang and Media that carries a Type value.
                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sort")
                        .HasColumnType("INTEGER");

                    // Type is part of the three-column key, so the same Vorgang and Media may be
                    // linked once for each Type. ("G", 5, 0) and ("G", 5, 1) can coexist, but a
                    // second ("G", 5, 0) fails. Sort stays outside the key.
                    b.HasKey("VorgangGuid", "MediaId", "Type");

                    b.HasIndex("MediaId");

                    b.ToTable("VorgangMedia");
                });

            // Start of the relationship pass. A null navigation name in HasOne means the dependent
            // has no reference property. The WithMany argument names the collection on the
            // principal. Optional links like this one declare no OnDelete, so they keep EF Core's
            // default for optional relationships.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    // Beschluss points at a Media row, and Media has no inverse collection for it.
                    // Vorgang is joined through its string key and fills Vorgang.Beratungsfolge.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGUID");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    // Optional link from Channel to Systemgroup. WithMany() without a name means
                    // Systemgroup keeps no collection of its channels.
                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    // Both ends are required and cascade. Deleting a Channel or a Koerperschaft
                    // deletes the join rows that name it, and a join row cannot be saved without
                    // both ends.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    // Both links are optional. Beschluss has no inverse on Media, while the Termin
                    // link has no reference on this side and fills Termin.Genehmigungsvermerke.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.GruppeKoerperschaft", b =>
                {
                    // Same required, cascading pattern as ChannelKoerperschaft. Removing either a
                    // Gruppe or a Koerperschaft also removes their pairing rows.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    // Seven optional links from Media, none with a reference navigation on the
                    // Media side. The four Termin links that follow differ only in foreign key
                    // column and collection name, so the column, not the target type, decides the
                    // role.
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

            // Required and cascading on both sides. Deleting a Media row or a Koerperschaft
            // removes the MediaKoerperschaft rows that pair them.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    // Both ends point at Media, and each is required and cascades. Deleting one
                    // Media row removes every link where it appears as MediaId or as AnlageId.
                    // Only the MediaId side has an inverse collection, MediaMedias.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    // IdKategorie is required and cascades, so deleting a NewsKategorie deletes
                    // its NewsItem rows, reached through NewsKategorie.News. The Bild link is
                    // optional and has no inverse on Media.
                    b.HasOne("LibData.classes.dao.NewsKategorie", "Kategorie")
                        .WithMany("News")
                        .HasForeignKey("IdKategorie")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LibData.zendeNo.DAO.Media", "Bild")
                        .WithMany()
                        .HasForeignKey("Idbild");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.SystemgroupKoerperschaft", b =>
                {
                    // Required, cascading links from the join row to Koerperschaft and to
                    // Systemgroup, each filling a SystemgroupKoerperschaften collection.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.TerminMedia", b =>
                {
                    // The Media end has no inverse collection. The Termin end fills
                    // Termin.Vorlagen. Both are required and cascade, so deleting either side
                    // removes the join row.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Top", b =>
                {
                    // Five optional links. Three of them point at Media under different navigation
                    // names: Anlage, Beschluss and Vorlage. Only the Termin link has an inverse
                    // collection, Termin.Tops.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    // Optional link that fills Top.TopAnhaenge. TopAnhang itself has no reference
                    // navigation back to Top.
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Vorgang", b =>
                {
                    // Four optional links, none with an inverse collection. Three go to Media as
                    // Beschluss, Niederschrift and Vorlage, and one goes to Genehmigungsvermerk
                    // through the column spelled Idgenemigungsvermerk.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.VorgangMedia", b =>
                {
                    // Both ends are required and cascade. The Vorgang end fills a collection also
                    // named Vorlagen, as Termin's does for TerminMedia. The Media end has no
                    // inverse, so the link can be navigated only from the Vorgang side.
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
