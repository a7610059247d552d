/*
 * Records the full entity model of RichDbContext for EF Core migrations. When a new migration is
 * added, the tooling compares the current model with the one built here to work out which schema
 * changes to emit, and then rewrites this class to match. BuildModel makes three passes over one
 * ModelBuilder. The first gives every entity type its columns, key, indexes and table. The second
 * adds foreign keys and delete rules. The last attaches collection navigations to the principal
 * types. This order matters, because a relationship can only name entity types and key properties
 * that an earlier pass has already declared.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using QUANOLIO_RICH.Database;

#nullable disable

namespace QUANOLIO_RICH.Migrations
{
    [DbContext(typeof(RichDbContext))]
    partial class RichDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Builds the model from string names and literal settings rather than from the entity
        /// classes. Editing this method by hand changes what the next added migration believes the
        /// database already contains. That migration can then omit schema changes or repeat them,
        /// so changes belong in the model classes and RichDbContext configuration.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These annotations record that lazy-loading proxies are enabled and change-tracking
            // proxies are not. Navigations such as Termin's Media collections therefore load on
            // first access through a proxy, which requires them to be virtual. Changes are still
            // detected by comparing snapshots during SaveChanges. ProductVersion names the EF Core
            // release whose tooling last wrote this model.
            modelBuilder
                .HasAnnotation("ProductVersion", "9.0.11")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // Link table with no class of its own, so it is named only by string. Each row pairs
            // one Channel with one Koerperschaft, and both columns are copied from their parents'
            // keys rather than generated.
            modelBuilder.Entity("ChannelKoerperschaft", b =>
                {
                    b.Property<int>("ChannelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftenId")
                        .HasColumnType("INTEGER");

                    // The two columns together form the key. Storing the same Channel and
                    // Koerperschaft pair a second time is therefore rejected by the database
                    // instead of creating a duplicate link.
                    b.HasKey("ChannelId", "KoerperschaftenId");

                    // The composite key already serves lookups that start from ChannelId, its
                    // leading column. This extra index covers the other direction, for example
                    // finding every Channel linked to Koerperschaft 12. It also backs the foreign
                    // key on KoerperschaftenId declared in the second pass.
                    b.HasIndex("KoerperschaftenId");

                    b.ToTable("ChannelKoerperschaft");
                });

            // Same link pattern as ChannelKoerperschaft, pairing Gruppe rows with Koerperschaft
            // rows. The key leads with GruppeId, so only KoerperschaftenId needs its own index.
            modelBuilder.Entity("GruppeKoerperschaft", b =>
                {
                    b.Property<int>("GruppeId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftenId")
                        .HasColumnType("INTEGER");

                    b.HasKey("GruppeId", "KoerperschaftenId");

                    b.HasIndex("KoerperschaftenId");

                    b.ToTable("GruppeKoerperschaft");
                });

            // Pairs Koerperschaft rows with Media rows. Here the key leads with KoerperschaftenId,
            // so the separate index goes on MediaId instead.
            modelBuilder.Entity("KoerperschaftMedia", b =>
                {
                    b.Property<int>("KoerperschaftenId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.HasKey("KoerperschaftenId", "MediaId");

                    b.HasIndex("MediaId");

                    b.ToTable("KoerperschaftMedia");
                });

            // Pairs Koerperschaft rows with Systemgroup rows. The key order again decides that
            // only SystemgroupId gets its own index.
            modelBuilder.Entity("KoerperschaftSystemgroup", b =>
                {
                    b.Property<int>("KoerperschaftenId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SystemgroupId")
                        .HasColumnType("INTEGER");

                    b.HasKey("KoerperschaftenId", "SystemgroupId");

                    b.HasIndex("SystemgroupId");

                    b.ToTable("KoerperschaftSystemgroup");
                });

            // Both columns refer to Media, so this table links Media rows to other Media rows in
            // two distinct roles. Because the key is ordered, the row (AnlagenMediaId 3, MediaId
            // 8) differs from (AnlagenMediaId 8, MediaId 3), and both may exist at once.
            modelBuilder.Entity("MediaMedia", b =>
                {
                    b.Property<int>("AnlagenMediaId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.HasKey("AnlagenMediaId", "MediaId");

                    b.HasIndex("MediaId");

                    b.ToTable("MediaMedia");
                });

            // Pairs Termin rows with Media rows through VorlagenMediaId. This link is separate
            // from the four single-column Termin references that Media itself carries.
            modelBuilder.Entity("MediaTermin", b =>
                {
                    b.Property<int>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VorlagenMediaId")
                        .HasColumnType("INTEGER");

                    b.HasKey("TerminId", "VorlagenMediaId");

                    b.HasIndex("VorlagenMediaId");

                    b.ToTable("MediaTermin");
                });

            // A mixed key of one int and one string column. VorgangGuid is TEXT because the key of
            // Vorgang is a string named Guid, not a System.Guid.
            modelBuilder.Entity("MediaVorgang", b =>
                {
                    b.Property<int>("ErgaenzendeVorlagenMediaId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

                    b.HasKey("ErgaenzendeVorlagenMediaId", "VorgangGuid");

                    b.HasIndex("VorgangGuid");

                    b.ToTable("MediaVorgang");
                });

            // A second link table between Media and Vorgang, independent of MediaVorgang. The same
            // Media and Vorgang pair may be stored in either table or in both, and each table is
            // read and written on its own.
            modelBuilder.Entity("MediaVorgang1", b =>
                {
                    b.Property<int>("KorrespondierendeVorlagenMediaId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Vorgang1Guid")
                        .HasColumnType("TEXT");

                    b.HasKey("KorrespondierendeVorlagenMediaId", "Vorgang1Guid");

                    b.HasIndex("Vorgang1Guid");

                    b.ToTable("MediaVorgang1");
                });

            // Pairs NewsItem rows with NewsKategorie rows. The key leads with KategorienId, so
            // NewsId gets the separate index for lookups from the NewsItem side.
            modelBuilder.Entity("NewsItemNewsKategorie", b =>
                {
                    b.Property<int>("KategorienId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NewsId")
                        .HasColumnType("INTEGER");

                    b.HasKey("KategorienId", "NewsId");

                    b.HasIndex("NewsId");

                    b.ToTable("NewsItemNewsKategorie");
                });

            // The key Idrich is a string that nothing generates, so it must be set before the row
            // is inserted. Idfraktion and Idherkunft are plain columns: no relationship is
            // recorded for them, so the database checks nothing about what they hold.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Annotation", b =>
                {
                    b.Property<string>("Idrich")
                        .HasColumnType("TEXT");

                    // A bool maps to an INTEGER column here, and DateTime maps to TEXT, as the
                    // next property shows. The whole model uses these two column types.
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

                    b.Property<int?>("Idfraktion")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idherkunft")
                        .HasColumnType("INTEGER");

                    // With nullable annotations disabled, IsRequired is the only thing that makes
                    // a string column NOT NULL. Saving a null Notiz fails at the database, while
                    // an empty string is accepted.
                    b.Property<string>("Notiz")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Parameters")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Typherkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Idrich");

                    // Passing a null schema places the table in the database's default schema.
                    b.ToTable("Annotations", (string)null);
                });

            // Keyed by a string Guid supplied by the application. Termin is a non-nullable
            // DateTime and therefore a required column. Idgremium, Idtermin, Idstatusns and
            // Idblocknummer are plain columns with no relationship, unlike Idbeschluss, which
            // points at Media.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Beratung", b =>
                {
                    b.Property<string>("Guid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Abstimmung")
                        .IsRequired()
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

                    // Required: every Beratung must name an existing Vorgang. The second pass
                    // makes this a cascading foreign key, so the rows form that Vorgang's
                    // Beratungsfolge.
                    b.Property<string>("VorgangGuid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Guid");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("VorgangGuid");

                    b.ToTable("Beratungen", (string)null);
                });

            // Unlike Media, Systemgroup and the other types marked ValueGeneratedOnAdd, this int
            // key has no value generation. The caller must therefore assign Id, and inserting an
            // Id that already exists fails.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Channel", b =>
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

                    // Nullable, so a Channel may exist without a Systemgroup. It is the only
                    // column of Channel that the second pass turns into a foreign key, whereas
                    // IdBesitzer and IdHerkunft stay plain.
                    b.Property<int?>("IdSystemgroup")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("IdSystemgroup");

                    b.ToTable("Channels", (string)null);
                });

            // Id is assigned by the caller. IdOwner has no relationship recorded, and Sort is a
            // long, so values beyond the int range fit.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.FavoritesCollection", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdOwner")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<long>("Sort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("FavoritesCollections", (string)null);
                });

            // IdCollection holds a FavoritesCollection id, but no relationship or index is
            // recorded for it. The database therefore enforces no link, and deleting a collection
            // leaves its items untouched unless other code removes them.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.FavoritesItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdCollection")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("FavoritesItems", (string)null);
                });

            // Id is assigned by the caller, and every column except the key is required. The bool
            // Eigene is stored as INTEGER.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Fraktion", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Eigene")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Fraktionen", (string)null);
                });

            // Every column besides the key is nullable, so a row can be saved with only its Id
            // set.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Genehmigungsvermerk", b =>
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

                    // Foreign key to Termin. It fills Termin.Genehmigungsvermerke, and no
                    // reference back to the Termin is kept on this side.
                    b.Property<int?>("TerminId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("TerminId");

                    b.ToTable("Genehmigungsvermerke", (string)null);
                });

            // Same shape as Fraktion: the Id is assigned by the caller, and the name, flag,
            // grouping and sort order are all required.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Gremium", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Eigenes")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Gremien", (string)null);
                });

            // IdFraktion and IdBesitzer are non-nullable but have no relationship recorded. A
            // Gruppe can therefore hold a Fraktion id that matches no row in Fraktionen.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Gruppe", b =>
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Gruppen", (string)null);
                });

            // Id is assigned by the caller. Rights and the three name columns are required, so a
            // Koerperschaft with no first name must store an empty string rather than null.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Koerperschaft", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GesamteBezeichnung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("IdFraktion")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdTypKoerperschaft")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nachname")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Rights")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Vorname")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Koerperschaften", (string)null);
                });

            // Two integer identities. MediaId is the key and is generated by the database, while
            // Id is an ordinary column with no index and no uniqueness rule.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Media", b =>
                {
                    // The database assigns MediaId on insert, and EF reads it back during
                    // SaveChanges. Until then a new Media row carries a temporary value, so code
                    // must not persist its MediaId anywhere before saving.
                    b.Property<int>("MediaId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Aktualisiert")
                        .HasColumnType("TEXT");

                    b.Property<int?>("AnlageBeschluss")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Betreff")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A long, so file sizes above the int limit of about 2.1 billion bytes fit.
                    b.Property<long>("Dateigroesse")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Dateiname")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Doktyp")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Doktypzusatz")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Existiert")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Exportiert")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ForceUpdate")
                        .HasColumnType("INTEGER");

                    // Not unique: two Media rows with MediaId 10 and 11 may both have Id 4.
                    // Looking rows up by Id scans the table, because only foreign key columns are
                    // indexed in this model.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdBesitzer")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Idherkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idkennung")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Kurzname")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Link")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Linktype")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Foreign key to NewsItem, filling its Anlagen collection. This is separate
                    // from NewsItem.Idbild, which points the other way.
                    b.Property<int?>("NewsItemId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Nummer")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Papierkorb")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Parameters")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("PdfPasswordProtection")
                        .HasColumnType("INTEGER");

                    // A nullable long, so rows without an order value keep null instead of zero.
                    b.Property<long?>("Sortierung")
                        .HasColumnType("INTEGER");

                    // TerminId through TerminId3 are four separate nullable foreign keys to
                    // Termin, one for each Termin collection: Akten, Anlagen, Einladungen and
                    // Niederschriften. For example, a Media row with TerminId2 set to 7 appears
                    // only in Termin 7's Einladungen. The same row can also sit in another
                    // Termin's Akten through TerminId.
                    b.Property<int?>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId1")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId2")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId3")
                        .HasColumnType("INTEGER");

                    // Foreign key to Top, filling Top.Akten.
                    b.Property<int?>("TopId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Topnr")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Typ")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Volltexterstellt")
                        .HasColumnType("INTEGER");

                    // Nullable string foreign key to Vorgang, filling Vorgang.Akten. It is
                    // independent of the MediaVorgang and MediaVorgang1 link tables, and of the
                    // Media references held on Vorgang itself.
                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

                    b.HasKey("MediaId");

                    // Every index in this model sits on a foreign key column. For Media that means
                    // one index per reference: to NewsItem, to each of the four Termin roles, to
                    // Top and to Vorgang.
                    b.HasIndex("NewsItemId");

                    b.HasIndex("TerminId");

                    b.HasIndex("TerminId1");

                    b.HasIndex("TerminId2");

                    b.HasIndex("TerminId3");

                    b.HasIndex("TopId");

                    b.HasIndex("VorgangGuid");

                    b.ToTable("Medias", (string)null);
                });

            // The key is assigned by the caller. IdChannel, IdKoerperschaft and IdParent are plain
            // columns with no relationship recorded, so deleting a Channel does not reach its
            // Messages through the database, and nothing checks that IdParent names an existing
            // Message.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Message", b =>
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Messages", (string)null);
                });

            // Key generated on insert. Id, Typ and Doktyp are plain columns, so several items may
            // refer to the same Id under different Typ values.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewInformationItem", b =>
                {
                    b.Property<int>("NewInformationItemId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Ablage")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Doktyp")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Gelesen")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("NewInformationItemId");

                    b.ToTable("NewInformationItems", (string)null);
                });

            // Id is assigned by the caller. Idbild is the only reference here, pointing at a Media
            // row as Bild. The many NewsKategorie links live in NewsItemNewsKategorie.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewsItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ArchivierenAb")
                        .HasColumnType("TEXT");

                    b.Property<string>("Author")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Betreff")
                        .IsRequired()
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

                    b.Property<int>("IdStatus")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idbild")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Inhalt")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Idbild");

                    b.ToTable("NewsItem", (string)null);
                });

            // IdParent refers back to NewsKategorie itself, so categories form a hierarchy. Null
            // marks a category with no parent.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewsKategorie", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("IdParent")
                        .HasColumnType("INTEGER");

                    b.Property<int>("IdStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Typ")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("IdParent");

                    b.ToTable("NewsKategorie", (string)null);
                });

            // Key generated on insert. TopId links a Relation to a Top, while IdHerkunft and
            // TypHerkunft are plain values with no relationship.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Relation", b =>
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

                    b.ToTable("Relations", (string)null);
                });

            // String key: each Bezeichnung holds exactly one Einstellung. Inserting an existing
            // Bezeichnung again fails, so changing a setting means updating the row that already
            // exists.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.RichSetting", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Bezeichnung");

                    b.ToTable("RichSettings", (string)null);
                });

            // Key generated on insert, and the call has no schema argument, which also yields the
            // default schema. LastAttempt is a non-nullable DateTime, so a task saved without
            // setting it stores DateTime.MinValue.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.RichTask", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Attempts")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Done")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("LastAttempt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Parameters")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("RichTasks");
                });

            // Key and value pairs, one row per Key. A null Value is rejected when saving.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.RimProperty", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Key");

                    b.ToTable("RimProperties", (string)null);
                });

            // Unlike Channel and Gruppe, this type's Id is generated on insert. IdHerkunft is
            // nullable, while TypHerkunft and Sortierung are required.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Systemgroup", b =>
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Systemgroups", (string)null);
                });

            // Id is assigned by the caller. Apart from Aktualisiert, Idfraktion and Idgremium, all
            // columns are required, including every Videoconference string, so a Termin without a
            // video conference still has to store empty strings in them.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Termin", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Aktualisiert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Beginn")
                        .HasColumnType("TEXT");

                    b.Property<string>("Bemerkung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Ende")
                        .HasColumnType("TEXT");

                    b.Property<string>("GesamteUebersicht")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Gremium")
                        .IsRequired()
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Uebersicht")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceLink")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceLinkDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceNotice")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceSystem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VideoconferenceTiptext")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Termine", (string)null);
                });

            // TopId is generated on insert. Idtop is a separate plain int, not a reference to
            // another Top. Lft, Rgt, Depth and Ebene1 are required integers, and no constraint is
            // recorded that relates them to each other.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Top", b =>
                {
                    b.Property<int>("TopId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .IsRequired()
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Rgt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Topnrtext")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Tree")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("TopId");

                    b.HasIndex("GuidVorgang");

                    b.HasIndex("Idanlage");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idtermin");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Tops", (string)null);
                });

            // String key: one row per setting Name, with Type and Value both required.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.UserSetting", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Name");

                    b.ToTable("UserSettings", (string)null);
                });

            // MediaId holds a Media key but has no relationship or index recorded. Deleting a
            // Media row therefore leaves its Volltextindex rows in place unless other code removes
            // them.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Volltextindex", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("MediaId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Volltext")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Volltextindizes", (string)null);
                });

            // String key Guid supplied by the caller. Iditsitzung is the only required int, and
            // every other Id column is nullable.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Vorgang", b =>
                {
                    b.Property<string>("Guid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Betreff")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Federfuehrung")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Idbeschluss")
                        .HasColumnType("INTEGER");

                    // Foreign key to Genehmigungsvermerk under this exact spelling, which the
                    // second pass repeats. Renaming it on only one side would break the
                    // relationship.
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
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Typ")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Guid");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("Idgenemigungsvermerk");

                    b.HasIndex("Idniederschrift");

                    b.HasIndex("Idvorlage");

                    b.ToTable("Vorgaenge", (string)null);
                });

            // The second pass starts here. Both link foreign keys are required and cascade, so
            // deleting a Channel removes its link rows, and deleting a Koerperschaft removes its
            // own. Neither delete reaches the row on the other side.
            modelBuilder.Entity("ChannelKoerperschaft", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Channel", null)
                        .WithMany()
                        .HasForeignKey("ChannelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Koerperschaft", null)
                        .WithMany()
                        .HasForeignKey("KoerperschaftenId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a Gruppe or a Koerperschaft removes only the link rows that name it.
            modelBuilder.Entity("GruppeKoerperschaft", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Gruppe", null)
                        .WithMany()
                        .HasForeignKey("GruppeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Koerperschaft", null)
                        .WithMany()
                        .HasForeignKey("KoerperschaftenId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a Media row or a Koerperschaft removes its link rows here, while the
            // partner rows stay.
            modelBuilder.Entity("KoerperschaftMedia", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Koerperschaft", null)
                        .WithMany()
                        .HasForeignKey("KoerperschaftenId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Cascades from both Koerperschaft and Systemgroup to their link rows.
            modelBuilder.Entity("KoerperschaftSystemgroup", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Koerperschaft", null)
                        .WithMany()
                        .HasForeignKey("KoerperschaftenId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Systemgroup", null)
                        .WithMany()
                        .HasForeignKey("SystemgroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Two cascade paths run from Media into this one table. Deleting Media 5 removes every
            // row whose AnlagenMediaId is 5 as well as every row whose MediaId is 5.
            modelBuilder.Entity("MediaMedia", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("AnlagenMediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("MediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a Termin or a Media row removes the matching link rows in MediaTermin.
            modelBuilder.Entity("MediaTermin", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany()
                        .HasForeignKey("TerminId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("VorlagenMediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a Vorgang removes its rows here and, through the next block, its rows in
            // MediaVorgang1. The linked Media rows remain.
            modelBuilder.Entity("MediaVorgang", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("ErgaenzendeVorlagenMediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Vorgang", null)
                        .WithMany()
                        .HasForeignKey("VorgangGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Same cascade rules as MediaVorgang, applied to the second link table.
            modelBuilder.Entity("MediaVorgang1", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", null)
                        .WithMany()
                        .HasForeignKey("KorrespondierendeVorlagenMediaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.Vorgang", null)
                        .WithMany()
                        .HasForeignKey("Vorgang1Guid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a category or a news item removes only the link rows that name it.
            modelBuilder.Entity("NewsItemNewsKategorie", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.NewsKategorie", null)
                        .WithMany()
                        .HasForeignKey("KategorienId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("QUANOLIO_RICH.Models.dao.NewsItem", null)
                        .WithMany()
                        .HasForeignKey("NewsId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Beschluss is optional and records no delete rule, so EF's default for optional
            // references applies: deleting that Media sets Idbeschluss to null on tracked
            // Beratungen. The Vorgang reference is required and cascades, so deleting a Vorgang
            // deletes its whole Beratungsfolge.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Beratung", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Beschluss");

                    b.Navigation("Vorgang");
                });

            // Optional reference with no inverse collection, since Systemgroup has no list of its
            // Channels. Finding them means querying IdSystemgroup, which the first pass indexed.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Channel", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");

                    b.Navigation("Systemgroup");
                });

            // Beschluss is navigable from this side. The Termin link has no navigation here and
            // appears only as Termin.Genehmigungsvermerke.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Genehmigungsvermerk", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");

                    b.Navigation("Beschluss");
                });

            // Seven optional references that Media declares without navigations of its own, each
            // feeding a named collection on the principal. Termin takes four of them, one per
            // Media column. Because none records a delete rule, deleting a Termin, Top, NewsItem
            // or Vorgang clears these columns on tracked Media rather than deleting the Media.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Media", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.NewsItem", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("NewsItemId");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany("Akten")
                        .HasForeignKey("TerminId");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("TerminId1");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany("Einladungen")
                        .HasForeignKey("TerminId2");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", null)
                        .WithMany("Niederschriften")
                        .HasForeignKey("TerminId3");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Top", null)
                        .WithMany("Akten")
                        .HasForeignKey("TopId");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Vorgang", null)
                        .WithMany("Akten")
                        .HasForeignKey("VorgangGuid");
                });

            // Bild points at a Media row, and Media keeps no collection of the NewsItems that use
            // it as an image.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewsItem", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Bild")
                        .WithMany()
                        .HasForeignKey("Idbild");

                    b.Navigation("Bild");
                });

            // Self-reference with no Children collection. A category's subcategories are found by
            // querying IdParent, and deleting a parent clears IdParent on tracked children.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewsKategorie", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.NewsKategorie", "Parent")
                        .WithMany()
                        .HasForeignKey("IdParent");

                    b.Navigation("Parent");
                });

            // Relation keeps no navigation to its Top. Top.Relations is the only way to reach it
            // through navigations.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Relation", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Top", null)
                        .WithMany("Relations")
                        .HasForeignKey("TopId");
                });

            // Three separate references go to Media, as Anlage, Beschluss and Vorlage, each
            // through its own column. One Media row can fill several roles at once, for example
            // the same row as both Vorlage and Beschluss. The Termin reference also fills
            // Termin.Tops.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Top", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Vorgang", "Vorgang")
                        .WithMany()
                        .HasForeignKey("GuidVorgang");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Anlage")
                        .WithMany()
                        .HasForeignKey("Idanlage");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Termin", "Termin")
                        .WithMany("Tops")
                        .HasForeignKey("Idtermin");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Vorlage")
                        .WithMany()
                        .HasForeignKey("Idvorlage");

                    b.Navigation("Anlage");

                    b.Navigation("Beschluss");

                    b.Navigation("Termin");

                    b.Navigation("Vorgang");

                    b.Navigation("Vorlage");
                });

            // Beschluss, Niederschrift and Vorlage each point at Media through their own column.
            // These run opposite to Media.VorgangGuid, so a Media row can be a Vorgang's Vorlage
            // without belonging to that Vorgang's Akten.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Vorgang", b =>
                {
                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Genehmigungsvermerk", "Genehmigungsvermerk")
                        .WithMany()
                        .HasForeignKey("Idgenemigungsvermerk");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Niederschrift")
                        .WithMany()
                        .HasForeignKey("Idniederschrift");

                    b.HasOne("QUANOLIO_RICH.Models.dao.Media", "Vorlage")
                        .WithMany()
                        .HasForeignKey("Idvorlage");

                    b.Navigation("Beschluss");

                    b.Navigation("Genehmigungsvermerk");

                    b.Navigation("Niederschrift");

                    b.Navigation("Vorlage");
                });

            // The third pass attaches collection navigations to principals. Each name here must
            // match a WithMany name in the second pass, as Anlagen does with Media.NewsItemId.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.NewsItem", b =>
                {
                    b.Navigation("Anlagen");
                });

            // Six collections. Akten, Anlagen, Einladungen and Niederschriften read Media through
            // TerminId, TerminId1, TerminId2 and TerminId3 in that order. Genehmigungsvermerke and
            // Tops come from their own foreign keys.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Termin", b =>
                {
                    b.Navigation("Akten");

                    b.Navigation("Anlagen");

                    b.Navigation("Einladungen");

                    b.Navigation("Genehmigungsvermerke");

                    b.Navigation("Niederschriften");

                    b.Navigation("Tops");
                });

            // Akten is filled from Media.TopId, and Relations from Relation.TopId.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Top", b =>
                {
                    b.Navigation("Akten");

                    b.Navigation("Relations");
                });

            // Akten comes from the optional Media.VorgangGuid, and Beratungsfolge from the
            // required, cascading Beratung.VorgangGuid.
            modelBuilder.Entity("QUANOLIO_RICH.Models.dao.Vorgang", b =>
                {
                    b.Navigation("Akten");

                    b.Navigation("Beratungsfolge");
                });
#pragma warning restore 612, 618
        }
    }
}
