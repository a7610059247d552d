/*
 * Configures an Entity Framework Core context for a set of entities, most exposed as DbSet
 * properties. OnModelCreating maps those entities to explicit table names and sets up the join
 * entities. These join entities have composite keys that link Media, Vorgang, Termin, Systemgroup,
 * Gruppe and Channel to their partners, mainly Koerperschaft. A separate design-time factory
 * builds a RichDbContext on a local SQLite file so migration tooling can create a context without
 * the application's own setup.
 */
using LibData.classes.dao;
using LibData.zendeNo.DAO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace LibData.classes.zendeno
{
  /// <summary>
  /// Table names do not always follow the DbSet property names: NewsItems maps to table NewsItem
  /// and TopRelations to table Relations.
  /// </summary>
  public class RichDbContextBase : DbContext
  {
    public DbSet<Termin> Termine { get; set; }
    public DbSet<Top> Tops { get; set; }
    public DbSet<Relation> TopRelations { get; set; }
    public DbSet<Media> Medias { get; set; }
    public DbSet<NewInformationItem> NewInformationItems { get; set; }
    public DbSet<NewsItem> NewsItems { get; set; }
    public DbSet<NewsKategorie> NewsKategorien { get; set; }
    public DbSet<Fraktion> Fraktionen { get; set; }
    public DbSet<Gremium> Gremien { get; set; }
    public DbSet<Koerperschaft> Koerperschaften { get; set; }
    public DbSet<Right> Rights { get; set; }
    public DbSet<Vorgang> Vorgaenge { get; set; }
    public DbSet<Genehmigungsvermerk> Genehmigungsvermerke { get; set; }
    public DbSet<Beratung> Beratungen { get; set; }
    public DbSet<Volltextindex> Volltextindizes { get; set; }
    public DbSet<TopAnhang> TopAnhaenge { get; set; }
    public DbSet<Annotation> Annotations { get; set; }
    public DbSet<UserSetting> UserSettings { get; set; }

    public DbSet<RichPreference> RichPreferences { get; set; }
    public DbSet<RichLog> RichLogs { get; set; }
    public DbSet<RichTask> RichTasks { get; set; }
    public DbSet<Gruppe> Gruppen { get; set; }
    public DbSet<Message> Messages { get; set; }
    public DbSet<Systemgroup> Systemgroups { get; set; }
    public DbSet<Channel> Channels { get; set; }
    public DbSet<FavoritesCollection> Collections { get; set; }
    public DbSet<FavoritesItem> Favorites { get; set; }
    public DbSet<TerminMedia> TerminMedia { get; set; }
    public DbSet<VorgangMedia> VorgangMedia { get; set; }

    /// <summary>
    /// A derived context built through this constructor has no options, so it must configure a
    /// database provider itself, for example in OnConfiguring.
    /// </summary>
    protected RichDbContextBase() { }

    /// <summary>
    /// Provider and connection come entirely from the caller's options, which are handed to
    /// DbContext unchanged.
    /// </summary>
    public RichDbContextBase(DbContextOptions options)
        : base(options)  {}

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
      // One-to-many: a Termin owns its Tops, and each Top points back to at most one Termin
      // through its Idtermin column.
      modelBuilder.Entity<Termin>().ToTable( "Termine").HasMany(t => t.Tops).WithOne(t => t.Termin).HasForeignKey(t => t.Idtermin);
      modelBuilder.Entity<Top>().ToTable("Tops");
      modelBuilder.Entity<Media>().ToTable("Medias");
      modelBuilder.Entity<NewInformationItem>().ToTable("NewInformationItems");
      modelBuilder.Entity<NewsItem>().ToTable("NewsItem");
      modelBuilder.Entity<NewsKategorie>().ToTable("NewsKategorie");
      modelBuilder.Entity<Fraktion>().ToTable("Fraktionen");
      modelBuilder.Entity<Gremium>().ToTable("Gremien");
      modelBuilder.Entity<Koerperschaft>().ToTable("Koerperschaften");
      modelBuilder.Entity<Right>().ToTable("Rights");
      modelBuilder.Entity<Vorgang>().ToTable("Vorgaenge");
      modelBuilder.Entity<Genehmigungsvermerk>().ToTable("Genehmigungsvermerke");
      modelBuilder.Entity<Beratung>().ToTable("Beratungen");
      modelBuilder.Entity<Volltextindex>().ToTable("Volltextindizes");
      modelBuilder.Entity<TopAnhang>().ToTable("TopAnhaenge");
      modelBuilder.Entity<Annotation>().ToTable("Annotations");
      modelBuilder.Entity<UserSetting>().ToTable("UserSettings");
      modelBuilder.Entity<RichPreference>().ToTable("RichPreferences");
      modelBuilder.Entity<RichLog>().ToTable("RichLogs");
      modelBuilder.Entity<RichTask>().ToTable("RichTasks");
      modelBuilder.Entity<Gruppe>().ToTable("Gruppen");
      modelBuilder.Entity<Message>().ToTable("Messages");
      modelBuilder.Entity<Systemgroup>().ToTable("Systemgroups");
      modelBuilder.Entity<Channel>().ToTable("Channels");
      modelBuilder.Entity<Relation>().ToTable("Relations");
      modelBuilder.Entity<FavoritesCollection>().ToTable("FavoritesCollections");
      modelBuilder.Entity<FavoritesItem>().ToTable("FavoritesItems");


      // MediaMedia has no DbSet, so it is reached only through Media.MediaMedias, and its table
      // name comes from the type name by convention. The composite key allows each
      // MediaId/AnlageId pair only once. Its foreign key is left to convention.
      modelBuilder.Entity<MediaMedia>().HasKey(mm => new { mm.MediaId, mm.AnlageId });
      modelBuilder.Entity<MediaMedia>().HasOne(mm => mm.Media).WithMany(m => m.MediaMedias);

      // Type is part of the key, so the same media can be attached to one Vorgang several times,
      // once per distinct Type value. The TerminMedia and VorgangMedia tables take their names
      // from their DbSet properties.
      modelBuilder.Entity<VorgangMedia>().HasKey(vm => new { vm.VorgangGuid, vm.MediaId, vm.Type });
      modelBuilder.Entity<VorgangMedia>().HasOne(vm => vm.Vorgang).WithMany(v => v.Vorlagen);

      // Each Termin/MediaId pair may exist only once, and a Termin lists these links in Vorlagen.
      modelBuilder.Entity<TerminMedia>().HasKey(tm => new { tm.TerminId, tm.MediaId });
      modelBuilder.Entity<TerminMedia>().HasOne(tm => tm.Termin).WithMany(t => t.Vorlagen);

      // This is an explicit many-to-many join between Systemgroup and Koerperschaft. Both foreign
      // keys are named, and the composite key rejects a duplicate pairing.
      modelBuilder.Entity<SystemgroupKoerperschaft>().HasKey(sk => new { sk.SystemgroupId, sk.KoerperschaftId });
      modelBuilder.Entity<SystemgroupKoerperschaft>().HasOne(sk => sk.Systemgroup)
        .WithMany(s => s.SystemgroupKoerperschaften)
        .HasForeignKey(sk => sk.SystemgroupId);
      modelBuilder.Entity<SystemgroupKoerperschaft>().HasOne(sk => sk.Koerperschaft)
        .WithMany(k => k.SystemgroupKoerperschaften)
        .HasForeignKey(sk => sk.KoerperschaftId);
      // Gruppe to Koerperschaft uses the same join pattern, with one row per
      // GruppeId/KoerperschaftId pair.
      modelBuilder.Entity<GruppeKoerperschaft>().HasKey(gk => new { gk.GruppeId, gk.KoerperschaftId });
      modelBuilder.Entity<GruppeKoerperschaft>().HasOne(sk => sk.Gruppe)
        .WithMany(s => s.GruppeKoerperschaften)
        .HasForeignKey(sk => sk.GruppeId);
      modelBuilder.Entity<GruppeKoerperschaft>().HasOne(sk => sk.Koerperschaft)
        .WithMany(k => k.GruppeKoerperschaften)
        .HasForeignKey(sk => sk.KoerperschaftId);
      // Channel to Koerperschaft follows the same pattern, so a Channel can be tied to several
      // Koerperschaften and the reverse.
      modelBuilder.Entity<ChannelKoerperschaft>().HasKey(mk => new { mk.ChannelId, mk.KoerperschaftId });
      modelBuilder.Entity<ChannelKoerperschaft>().HasOne(sk => sk.Channel)
        .WithMany(s => s.ChannelKoerperschaften)
        .HasForeignKey(sk => sk.ChannelId);
      modelBuilder.Entity<ChannelKoerperschaft>().HasOne(sk => sk.Koerperschaft)
        .WithMany(k => k.ChannelKoerperschaften)
        .HasForeignKey(sk => sk.KoerperschaftId);
      // Media to Koerperschaft follows the same pattern, and Media.MediaKoerperschaften holds the
      // links.
      modelBuilder.Entity<MediaKoerperschaft>().HasKey(mk => new { mk.MediaId, mk.KoerperschaftId });
      modelBuilder.Entity<MediaKoerperschaft>().HasOne(sk => sk.Media)
        .WithMany(s => s.MediaKoerperschaften)
        .HasForeignKey(sk => sk.MediaId);
      modelBuilder.Entity<MediaKoerperschaft>().HasOne(sk => sk.Koerperschaft)
        .WithMany(k => k.MediaKoerperschaften)
        .HasForeignKey(sk => sk.KoerperschaftId);
    }
  }

  /// <summary>
  /// EF Core design-time tools find and call this factory when they need a context outside the
  /// running application.
  /// </summary>
  public class RichDbContextFactoryMigration : IDesignTimeDbContextFactory<RichDbContext>
  {
    public RichDbContext CreateDbContext(string[] args)
    {
      // Migration only!
      var optionsBuilder = new DbContextOptionsBuilder<RichDbContext>()
          .UseSqlite("Data Source=rich.db");
      // The relative SQLite path is resolved against the working directory of the tool process, so
      // the rich.db file ends up there.
      return new RichDbContext(optionsBuilder.Options);
    }

  }
}
