using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using LibData.classes.zendeno;

namespace LibData.Migrations
{
    [DbContext(typeof(RichDbContext))]
    [Migration("20220929090718_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Snapshot of the model as it stands after this migration; EF Core diffs the next
        /// migration against it, so any edit here changes what later migrations generate and must
        /// match the live model classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the EF Core tooling version that wrote this snapshot; it is data for the
            // migration tooling, not a runtime requirement.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.25");

            // Id has no ValueGeneratedOnAdd, so the key value is supplied by the caller rather
            // than by SQLite; the same holds for Gremium, NewsKategorie, Channel, Gruppe,
            // Koerperschaft, Message, NewsItem, Termin and Genehmigungsvermerk.
            modelBuilder.Entity("LibData.classes.dao.Fraktion", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    // SQLite has no boolean type; bool maps to INTEGER holding 0 or 1.
                    b.Property<bool>("Eigene")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Gruppierung")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Sortierung")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Fraktionen");
                });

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

            // NewInformationItemId is the generated surrogate key; Id is a plain column, so
            // several rows may carry the same Id, for instance with different Typ values.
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

            // Id is generated on insert, so new log rows are added with Id left at its default and
            // SQLite assigns the value.
            modelBuilder.Entity("LibData.classes.dao.RichLog", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // DateTime is stored as TEXT in SQLite, so comparisons on this column work on
                    // the stored string form.
                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Success")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("RichLogs");
                });

            // The setting name is the key, so one row per name; saving a name again must update
            // the row, not insert one.
            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

            // Done and LastAttempt are nullable; a null Done can mark a task that has not
            // finished.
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

            // VolltextindexId is the surrogate key; Id together with Typ points at the indexed
            // object, and nothing here makes that pair unique.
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

            // The key is the string Idrich, while Id is a nullable int, so an annotation can exist
            // before it has a numeric Id.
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

            // Beratung is keyed by a TEXT GUID and is not generated, so the caller must supply it.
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

            // MediaId is the generated local key; Id is a plain column and is not unique, so the
            // same Id can appear in several rows.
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

                    // Sortierung is a long here, while most other tables use int.
                    b.Property<long?>("Sortierung")
                        .HasColumnType("INTEGER");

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

            // The composite key makes each Media–Koerperschaft pair unique; the extra index on
            // KoerperschaftId serves lookups from the second column, which the key index does not
            // cover.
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

            // Sort keeps the order of attachments within one parent Media.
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

            // Message has IdChannel and IdParent but no relationship is configured for them, so
            // the database enforces neither.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.NewsItem", b =>
                {
                    b.Property<int>("Id")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Author")
                        .HasColumnType("TEXT");

                    b.Property<string>("Betreff")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Erstelltam")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Geaendertam")
                        .HasColumnType("TEXT");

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

            // Unlike Channel or Gruppe, Systemgroup has a generated Id.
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

            // Aktualisiert, Beginn and Ende are non-nullable here, so every Termin row must carry
            // all three.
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

            // TopId is the generated local key; Idtop is a separate nullable column.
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

                    // Lft and Rgt are plain integer columns; no index or constraint here ties them
                    // together.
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

            // Aeanderungsdatum and Erstellungsdatum are nullable, while Erstelltam and Geaendertam
            // are required.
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

            // Vorgang is keyed by a TEXT Guid supplied by the caller.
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

                    // Type is part of the key, so the same document may be linked to one Vorgang
                    // several times as long as each link has a different Type; a second link with
                    // the same three values is rejected.
                    b.HasKey("VorgangGuid", "MediaId", "Type");

                    b.HasIndex("MediaId");

                    b.ToTable("VorgangMedia");
                });

            // Relationships are declared in a second pass, after every entity is defined, because
            // each HasOne names its target by string and that entity must already be in the model.
            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    // No navigation on the Right side; KoerperschaftId is nullable and has no
                    // OnDelete here, so a right can exist without a Koerperschaft and deleting one
                    // does not remove its rights.
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            // Beratung uses VorgangGUID (upper-case) while Media and VorgangMedia use VorgangGuid;
            // the column names differ only in case and must be kept as written.
            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
                    // Media as Beschluss has no inverse collection; the same pattern repeats for
                    // Genehmigungsvermerk, Top, Vorgang and NewsItem.Bild, so a Media can be
                    // referenced as Beschluss, Vorlage, Anlage, Niederschrift or Bild by many rows
                    // without any of them showing up on the Media side.
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Vorgang", "Vorgang")
                        .WithMany("Beratungsfolge")
                        .HasForeignKey("VorgangGUID");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Channel", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Systemgroup", "Systemgroup")
                        .WithMany()
                        .HasForeignKey("IdSystemgroup");
                });

            // The join tables ChannelKoerperschaft, GruppeKoerperschaft, MediaKoerperschaft and
            // SystemgroupKoerperschaft all cascade from both sides, so deleting a Koerperschaft
            // strips all its memberships at once.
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

            modelBuilder.Entity("LibData.zendeNo.DAO.Genehmigungsvermerk", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Media", "Beschluss")
                        .WithMany()
                        .HasForeignKey("Idbeschluss");

                    b.HasOne("LibData.zendeNo.DAO.Termin", null)
                        .WithMany("Genehmigungsvermerke")
                        .HasForeignKey("TerminId");
                });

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

            // Media hangs off a Termin through four separate nullable foreign keys, TerminId to
            // TerminId3, one per collection (Akten, Anlagen, Einladungen, Niederschriften); the
            // numbered suffixes are what EF Core generates when one type has several unnamed
            // relationships to the same principal, so renaming a collection can change which
            // column maps to which list.
            modelBuilder.Entity("LibData.zendeNo.DAO.Media", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.NewsItem", null)
                        .WithMany("Anlagen")
                        .HasForeignKey("NewsItemId");

                    // TerminId feeds Termin.Akten; the numbered columns below feed Anlagen,
                    // Einladungen and Niederschriften in that order.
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

                    // Joins on VorgangGuid (lower-case "uid") against Vorgang.Guid, a TEXT key, so
                    // the match depends on the exact string stored, including case.
                    b.HasOne("LibData.zendeNo.DAO.Vorgang", null)
                        .WithMany("Akten")
                        .HasForeignKey("VorgangGuid");
                });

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

            // Both ends point at Media, so a Media row can be the parent and the attachment of
            // different links; deleting either Media cascades to the link row.
            modelBuilder.Entity("LibData.zendeNo.DAO.MediaMedia", b =>
                {
                    // Anlage has no inverse collection, so from an attachment there is no
                    // navigation back to the documents that contain it.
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

            // Deleting a NewsKategorie cascades to all its NewsItem rows because IdKategorie is
            // required.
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

            // Every foreign key on Top is optional and has no OnDelete, so removing the referenced
            // Vorgang, Media or Termin leaves the Top in place.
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

                    // Termin.Tops is fed by Top.Idtermin; Top has no key on Idsitzung or
                    // Iditsitzung, so those are plain values, not links.
                    b.HasOne("LibData.zendeNo.DAO.Termin", "Termin")
                        .WithMany("Tops")
                        .HasForeignKey("Idtermin");

                    b.HasOne("LibData.zendeNo.DAO.Media", "Vorlage")
                        .WithMany()
                        .HasForeignKey("Idvorlage");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

            // Vorgang refers to Genehmigungsvermerk through Idgenemigungsvermerk, spelled as
            // written; renaming the property needs a matching column rename.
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

            // Both ends of VorgangMedia are required and cascade, so the link row vanishes when
            // either its Media or its Vorgang is deleted.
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
