/*
 * Describes, as one EF Core model, every entity type mapped by the context RichDbContext: its
 * table name, its columns and their store types, its primary key, its indexes and the
 * relationships between entities. BuildModel first declares each entity's columns and key in its
 * own block. It then comes back to the same entity names in a second group of blocks that add
 * foreign keys and navigations, so those later blocks build on types already declared above. When
 * a migration is added, EF Core's migrations tooling compares this recorded model with the model
 * built from the current code, and the differences become that migration's steps. Editing this
 * method therefore changes what the next migration will create or drop; it does not change the
 * live database.
 */
using System;
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LibData.Migrations
{
    [DbContext(typeof(RichDbContext))]
    partial class RichDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Calls the builder's Entity method with string names only and never references an entity
        /// class by type, so this description does not follow later edits to those classes. It
        /// changes only when it is rewritten. Calling Entity again with a name that is already
        /// declared returns the builder for that same entity. That is how the relationship blocks
        /// further down extend the entities declared first.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "3.1.32");

            // Every column in this model uses one of two store types. DateTime values go into TEXT
            // columns, while bool, int and long all share INTEGER. A nullable CLR type such as
            // DateTime? gives a nullable column, and a non-nullable one such as DateTime gives a
            // NOT NULL column. String columns carry no IsRequired, so they accept null.
            modelBuilder.Entity("LibData.classes.dao.FavoritesCollection", b =>
                {
                    // Id has no ValueGeneratedOnAdd, unlike RichLog or Right further down, so the
                    // database assigns no value here. The caller must set Id before saving, and
                    // two rows with the same Id break the primary key. An int Id that is never set
                    // stays 0, so a second unset row collides with the first.
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    // GeaendertAm and GeloeschtAm map to nullable TEXT columns, so a row can exist
                    // with neither set. ErstelltAm above is NOT NULL, and if the caller never
                    // assigns it, DateTime's default value is stored.
                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    // IdOwner is a plain integer column. No relationship in this model starts from
                    // it, so no foreign key constraint or index backs it.
                    b.Property<int>("IdOwner")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // Sort is a long and is stored in the same INTEGER store type as the int
                    // columns, so its full 64-bit range is kept.
                    b.Property<long>("Sort")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("FavoritesCollections");
                });

            // The link from a FavoritesItem to its FavoritesCollection exists only in the values
            // the calling code writes. No relationship or index is declared for any of its Id
            // columns.
            modelBuilder.Entity("LibData.classes.dao.FavoritesItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("ErstelltAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeaendertAm")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("GeloeschtAm")
                        .HasColumnType("TEXT");

                    // IdCollection is not declared as a foreign key to FavoritesCollections.Id.
                    // Deleting a collection leaves its items untouched, and the model places no
                    // check that the number matches an existing collection.
                    b.Property<int>("IdCollection")
                        .HasColumnType("INTEGER");

                    // The pair IdHerkunft and TypHerkunft appears again in Channel, Relation,
                    // Systemgroup and Media, and in a differently cased form in Annotation. In
                    // none of them does this model declare a relationship for the pair.
                    b.Property<int>("IdHerkunft")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TypHerkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("FavoritesItems");
                });

            // Id is supplied by the caller, as in Gremium below. Eigene is a bool kept as INTEGER,
            // and Gruppierung and Sortierung are NOT NULL ints that are stored as 0 when left
            // unset. No entity here has a foreign key to Fraktionen: the IdFraktion and Idfraktion
            // columns of Annotation, Gruppe, Koerperschaft and Termin are plain values.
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

            // Same column layout as Fraktion, with the flag named Eigenes. No relationship targets
            // Gremien, so the Idgremium columns in Beratung, Genehmigungsvermerk and Termin are
            // not tied to this table by the model.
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

            // The key is the separate NewInformationItemId, so Id below is an ordinary column.
            // Several rows may hold the same Id, for example one per Typ or Doktyp value, without
            // a key conflict.
            modelBuilder.Entity("LibData.classes.dao.NewInformationItem", b =>
                {
                    // ValueGeneratedOnAdd lets the caller leave NewInformationItemId at 0. The
                    // store assigns the value on insert, and EF reads it back into the tracked
                    // entity after SaveChanges.
                    b.Property<int>("NewInformationItemId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Ablage and Gelesen are NOT NULL flags kept as INTEGER values, so each row
                    // must store one of the two bool states.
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

            // Principal of NewsItem's required Kategorie relationship, declared further down. Its
            // collection navigation is News, and deleting a category cascades to every news item
            // whose IdKategorie matches its Id.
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

            // RichLog rows get their Id from the database on insert. Date is NOT NULL, and Text
            // may be null.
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

            // Keyed by the string Bezeichnung, so each name holds at most one Einstellung value.
            // Saving a second row with the same Bezeichnung violates the key, and a row whose
            // Bezeichnung is null cannot be saved, because EF requires a value for a key property.
            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

            // Id is generated on insert. Date is NOT NULL, while Done and LastAttempt are
            // nullable, so a row can be stored before either of those values exists. Action and
            // Attempts are NOT NULL ints that start at 0 when unset.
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

                    // Parameters, ErrorText and InfoText are free TEXT columns. The model places
                    // no length limit or format on them.
                    b.Property<string>("Parameters")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("RichTasks");
                });

            // Dependent side of Koerperschaft's Rights collection. KoerperschaftId is nullable, so
            // a Right can be stored with no Koerperschaft at all. The index below serves lookups
            // of all rights belonging to one Koerperschaft.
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

                    // EF adds an index for each foreign key that is not already the leading column
                    // of a key or index. This is why the join tables further down index only their
                    // second key column.
                    b.HasIndex("KoerperschaftId");

                    b.ToTable("Rights");
                });

            // Keyed by the string Name, so each name holds one row. Type and Value are nullable
            // text columns with no constraint between them.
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

            // Like NewInformationItem, keyed by the separate, database-generated VolltextindexId.
            // The pair of Id and Typ is therefore not unique in the schema. No index is declared
            // on Id or Typ, so a query filtering on them reads the whole table.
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

            // Keyed by the string Idrich, which the caller supplies. The integer Id column is
            // nullable and separate from the key, so an annotation can be stored before it has any
            // Id value.
            modelBuilder.Entity("LibData.zendeNo.DAO.Annotation", b =>
                {
                    b.Property<string>("Idrich")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Anzeigen")
                        .HasColumnType("INTEGER");

                    // Erstelltam and Erstelltvonid are NOT NULL, while Geaendertam and
                    // Geaendertvonid are nullable. A row can therefore carry its creation values
                    // with both change columns left null.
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

                    // ParameterSerialized holds text with no declared format. Media has a column
                    // with the same name and store type.
                    b.Property<string>("ParameterSerialized")
                        .HasColumnType("TEXT");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.Property<int>("Typherkunft")
                        .HasColumnType("INTEGER");

                    b.HasKey("Idrich");

                    b.ToTable("Annotations");
                });

            // Keyed by the string GUID. It is the dependent in two optional relationships set up
            // below: Beschluss, through Idbeschluss, points to a Media, and Vorgang, through
            // VorgangGUID, fills Vorgang's Beratungsfolge collection. The two HasIndex calls index
            // exactly those two foreign key columns.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    b.Property<string>("GUID")
                        .HasColumnType("TEXT");

                    b.Property<string>("Abstimmung")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Anzahlabstimmung")
                        .HasColumnType("INTEGER");

                    // Gremium is kept as text beside the nullable Idgremium. No relationship ties
                    // either of them to the Gremien table.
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

                    // This Termin is a NOT NULL date column, not a link to the Termine table. The
                    // nullable Idtermin above it is a plain column with no relationship either.
                    b.Property<DateTime>("Termin")
                        .HasColumnType("TEXT");

                    b.Property<string>("VorgangGUID")
                        .HasColumnType("TEXT");

                    b.HasKey("GUID");

                    b.HasIndex("Idbeschluss");

                    b.HasIndex("VorgangGUID");

                    b.ToTable("Beratungen");
                });

            // Id is supplied by the caller. IdSystemgroup is an optional foreign key to
            // Systemgroup and is indexed below, while IdBesitzer is a plain nullable int. The
            // Koerperschaft members of a channel are linked through ChannelKoerperschaft, not
            // through a column here.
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

            // Join table between Channel and Koerperschaft, keyed by the pair of ids, so a given
            // Koerperschaft can be linked to a given Channel only once. The key's leading column,
            // ChannelId, already serves lookups by channel, so only KoerperschaftId gets its own
            // index, for lookups from the Koerperschaft side.
            modelBuilder.Entity("LibData.zendeNo.DAO.ChannelKoerperschaft", b =>
                {
                    b.Property<int>("ChannelId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("KoerperschaftId")
                        .HasColumnType("INTEGER");

                    // Example: rows (5, 7) and (5, 8) can both exist, but a second (5, 7) violates
                    // the key.
                    b.HasKey("ChannelId", "KoerperschaftId");

                    b.HasIndex("KoerperschaftId");

                    b.ToTable("ChannelKoerperschaft");
                });

            // Id is supplied by the caller. Of its nullable integer columns, only Idbeschluss (to
            // a Media) and TerminId (into Termin's Genehmigungsvermerke) are foreign keys, and
            // they are the two columns indexed below. Abweichend, Idgremium, Idherkunft and
            // Idkennung are plain values.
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

            // IdBesitzer and IdFraktion are NOT NULL plain ints with no relationship, and IsAdmin
            // is a NOT NULL flag. Membership of a Gruppe is kept in GruppeKoerperschaft.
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

            // Same composite-key join layout as ChannelKoerperschaft, here linking Gruppe and
            // Koerperschaft. Both sides are required and cascade on delete, as declared further
            // down.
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

            // Principal for Right and for four join tables: ChannelKoerperschaft,
            // GruppeKoerperschaft, MediaKoerperschaft and SystemgroupKoerperschaft. Each of these
            // relationships matches against Id. Deleting a Koerperschaft cascades to its rows in
            // the four join tables. Its Rights are not deleted with it, because that relationship
            // declares no cascade.
            modelBuilder.Entity("LibData.zendeNo.DAO.Koerperschaft", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GesamteBezeichnung")
                        .HasColumnType("TEXT");

                    // IdFraktion is nullable and is not a foreign key to Fraktionen in this model.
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

            // Keyed by the generated MediaId, with a separate NOT NULL Id column. Its nullable
            // columns NewsItemId, TerminId through TerminId3, TopId and VorgangGuid are each the
            // foreign key of a one-to-many relationship declared below, and all seven are indexed.
            // Many other entities also point at Media, through Beschluss, Bild, Anlage, Vorlage,
            // Niederschrift and the join tables.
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

                    // Exportiert is a NOT NULL DateTime, while Aktualisiert above is nullable. A
                    // Media saved without setting Exportiert stores DateTime's default value.
                    b.Property<DateTime>("Exportiert")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ForceUpdate")
                        .HasColumnType("INTEGER");

                    // Id is NOT NULL and is not part of the key. Nothing here makes it unique, and
                    // no relationship uses it, because every relationship to Media matches against
                    // MediaId.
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

                    // TerminId, TerminId1, TerminId2 and TerminId3 each point to Termine.Id for a
                    // different Termin collection: Akten, Anlagen, Einladungen and
                    // Niederschriften, in that order. Example: a Media with TerminId2 = 12 and the
                    // other three null appears only in the Einladungen of Termin 12.
                    b.Property<int?>("TerminId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId1")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId2")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TerminId3")
                        .HasColumnType("INTEGER");

                    // TopId places the Media in Top's Akten collection. The Topnr text column
                    // below is not linked to anything.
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

                    // VorgangGuid places the Media in Vorgang's Akten collection, matched against
                    // Vorgang's string key Guid.
                    b.Property<string>("VorgangGuid")
                        .HasColumnType("TEXT");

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

            // Join table between Media and Koerperschaft, keyed by (MediaId, KoerperschaftId), so
            // each pair is stored once. The key already leads with MediaId, so only
            // KoerperschaftId is indexed on its own.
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

            // Links one Media to another. MediaId names the owning Media, whose MediaMedias
            // collection lists these rows, and AnlageId names the attached Media, which has no
            // collection pointing back. The key (MediaId, AnlageId) allows each attachment once
            // per owner, and Sort is a NOT NULL int stored on each row. Example: rows (3, 9, 0)
            // and (3, 4, 1) attach Media 9 and Media 4 to Media 3.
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

            // IdChannel, IdKoerperschaft and IdParent are plain integer columns. This model
            // declares no relationship and no index for any of them, so a Message is matched to
            // other rows only by the values the calling code writes.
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

            // Id is supplied by the caller. IdKategorie is a required, cascading foreign key to
            // NewsKategorie, and Idbild is an optional one to a Media named Bild; both are
            // indexed. The Anlagen collection is filled from Media rows whose NewsItemId equals
            // this Id.
            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    // ArchivierenAb and GueltigVon are NOT NULL, while GueltigBis is nullable. A
                    // row may leave GueltigBis empty, but it always stores the other two, using
                    // DateTime's default when they are never set.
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

            // Relation has a database-generated Id and an optional TopId into Top's Relations
            // collection. IdHerkunft and TypHerkunft are NOT NULL plain ints.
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

            // Id is generated on insert. Principal of Channel's optional Systemgroup link and of
            // SystemgroupKoerperschaft's required, cascading join rows. IdHerkunft is nullable
            // here, unlike the same column in Channel and Relation.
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

            // Join table between Systemgroup and Koerperschaft with the same composite-key layout
            // as the other Koerperschaft joins. KoerperschaftId has its own index, because the key
            // leads with SystemgroupId.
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

            // Id is supplied by the caller. Termin is the principal for Akten, Anlagen,
            // Einladungen and Niederschriften (through Media's four Termin columns), for
            // Genehmigungsvermerke, for Tops (through Top.Idtermin) and for Vorlagen (through the
            // TerminMedia join table).
            modelBuilder.Entity("LibData.zendeNo.DAO.Termin", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    // Aktualisiert is NOT NULL here, unlike the nullable column of the same name
                    // in Media.
                    b.Property<DateTime>("Aktualisiert")
                        .HasColumnType("TEXT");

                    // Beginn and Ende are both NOT NULL. The model declares no constraint that
                    // relates the two values.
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

                    // Idstatusel, Idstatusns and Idtermintyp are NOT NULL ints with no
                    // relationship, so each row stores 0 when they are left unset.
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

                    // All Videoconference columns are nullable text with no relationship or index.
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

            // Join table behind Termin's Vorlagen, keyed by (TerminId, MediaId), so a Media
            // appears once per Termin; Sort is NOT NULL. This link is separate from Media's own
            // Termin columns. A Media can be in a Termin's Vorlagen and, through TerminId1, in
            // that same Termin's Anlagen at the same time.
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

            // Keyed by the generated TopId. It has five optional links, declared below: Vorgang
            // via GuidVorgang; the Media roles Anlage, Beschluss and Vorlage via Idanlage,
            // Idbeschluss and Idvorlage; and Termin via Idtermin. The five HasIndex calls match
            // these five foreign keys. Top is the principal for Media's Akten, for Relations and
            // for TopAnhaenge.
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

                    // Idtop, Idsitzung, Iditsitzung and Idblocknummer are plain columns. None of
                    // them is a foreign key, including Idtop, which has no relationship to this
                    // same table.
                    b.Property<int?>("Idtop")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Idvorlage")
                        .HasColumnType("INTEGER");

                    // Depth, Ebene1, Lft and Rgt are NOT NULL ints, and Tree is nullable text. The
                    // model puts no index or constraint on any of them, so any agreement among
                    // their values is kept by the code that writes Tops.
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

            // Id is generated on insert, and the optional TopId into Top's TopAnhaenge is indexed.
            // Erstelltam and Geaendertam are NOT NULL, whereas Erstellungsdatum and
            // Aeanderungsdatum are nullable, so these are four independent columns.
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

                    // Groesse is a long stored as INTEGER, so sizes above the int range are kept.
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

            // Keyed by the string Guid. It has optional, indexed links to three Media roles
            // (Beschluss, Niederschrift, Vorlage) and to a Genehmigungsvermerk. It is the
            // principal for Beratung's Beratungsfolge, Media's Akten and VorgangMedia's Vorlagen.
            // Idsitzung, Idtop and Iditsitzung are not foreign keys.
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

            // Keyed by three columns (VorgangGuid, MediaId, Type), so the same Media may be linked
            // to the same Vorgang once for each distinct Type. Example: ("G", 4, 1) and ("G", 4,
            // 2) can coexist, but a second ("G", 4, 1) cannot. The key leads with VorgangGuid, so
            // only MediaId needs its own index.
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

            // From here on, each block returns to an entity declared above and adds only
            // relationships. HasOne with a null navigation means the dependent has no reference
            // property, and WithMany names the principal's collection, here Koerperschaft.Rights.
            // No OnDelete is given, so EF's default for an optional relationship applies, and
            // deleting a Koerperschaft does not delete its rights.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            // WithMany() without a name means Media exposes no collection of the Beratungen that
            // use it as Beschluss. The Vorgang link, by contrast, fills Vorgang.Beratungsfolge.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGUID");
                });

            // Optional link with no collection on Systemgroup and no cascade, so deleting a
            // Systemgroup does not delete its channels.
            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");
                });

            // Both sides are IsRequired with Cascade. A join row needs both ids, and deleting
            // either a Channel or a Koerperschaft deletes the join rows that reference it while
            // leaving the row on the other side intact.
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

            // TerminId fills Termin.Genehmigungsvermerke, and the Beschluss link to Media has no
            // inverse collection. Neither link cascades.
            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");
                });

            // Required and cascading on both sides, as with ChannelKoerperschaft: deleting a
            // Gruppe or a Koerperschaft removes their join rows.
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

            // Seven optional one-to-many links, none with a navigation on Media. Each names a
            // collection on the principal and the Media column that fills it. Termin appears four
            // times, each time with its own column. With one shared column, a Media linked to a
            // Termin would show up in all four of Akten, Anlagen, Einladungen and Niederschriften.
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

                    // VorgangGuid is matched against Vorgang's string key, so this link is made by
                    // the Guid text rather than by an integer id.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", null)
                        .WithMany("Akten")
                        .HasForeignKey("VorgangGuid");
                });

            // Both sides are required and cascade, so deleting a Media or a Koerperschaft removes
            // the MediaKoerperschaft rows that name it.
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

            // Both foreign keys point at Media, and both cascade. Deleting a Media removes the
            // rows where it is the owner and also the rows where it is the attachment. Only the
            // owner side has a collection, MediaMedias; the Anlage side uses WithMany() with no
            // name.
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

            // Kategorie is required with cascade, so every NewsItem carries an IdKategorie, and
            // deleting a NewsKategorie deletes its news items. Bild stays optional, and neither it
            // nor the Anlagen link from Media declares OnDelete, so deleting a news item does not
            // delete those Media rows.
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

            // Optional link from Relation.TopId into Top's Relations collection, with no
            // navigation on Relation and no cascade.
            modelBuilder.Entity("LibData.zendeNo.DAO.Relation", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("Relations")
                        .HasForeignKey("TopId");
                });

            // Required and cascading on both sides: deleting a Systemgroup or a Koerperschaft
            // removes their SystemgroupKoerperschaft rows.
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

            // The Media side uses WithMany() with no collection, and the Termin side fills
            // Vorlagen. Both are required and cascade, so deleting a Termin removes its
            // TerminMedia rows but not the Media rows themselves.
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

            // The three Media roles each use their own column and have no inverse collections.
            // Only Termin gets an inverse, Termin.Tops, and the Vorgang link via GuidVorgang also
            // has no collection on Vorgang.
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

            // Optional link from TopAnhang.TopId into Top's TopAnhaenge, with no navigation on
            // TopAnhang and no cascade.
            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

            // Vorgang depends on Genehmigungsvermerk through Idgenemigungsvermerk, while
            // Genehmigungsvermerk has no link back to Vorgang. All four links here are optional
            // and declare no cascade.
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

            // Vorgang's Vorlagen collection is filled from this join table, and the Media side has
            // no collection. Termin has a collection of the same name, filled through TerminMedia;
            // the two are separate tables.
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
