using System;
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations
{
    [DbContext(typeof(RichDbContext))]
    [Migration("20230118072113_CleanupProperties")]
    partial class CleanupProperties
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "3.1.30");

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

            modelBuilder.Entity("LibData.classes.dao.RichPreference", b =>
                {
                    b.Property<string>("Bezeichnung")
                        .HasColumnType("TEXT");

                    b.Property<string>("Einstellung")
                        .HasColumnType("TEXT");

                    b.HasKey("Bezeichnung");

                    b.ToTable("RichPreferences");
                });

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

                    b.HasKey("VorgangGuid", "MediaId", "Type");

                    b.HasIndex("MediaId");

                    b.ToTable("VorgangMedia");
                });

            modelBuilder.Entity("LibData.classes.dao.Right", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Koerperschaft", null)
                        .WithMany("Rights")
                        .HasForeignKey("KoerperschaftId");
                });

            modelBuilder.Entity("LibData.zendeNo.DAO.Beratung", b =>
                {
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

            modelBuilder.Entity("LibData.zendeNo.DAO.TopAnhang", b =>
                {
                    b.HasOne("LibData.zendeNo.DAO.Top", null)
                        .WithMany("TopAnhaenge")
                        .HasForeignKey("TopId");
                });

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
