/*
 * Defines the Entity Framework Core context for the app's SQLite database. RichDbContextBase lists
 * the entity sets and maps tables, relationships and properties stored as JSON, while
 * RichDbContext decides which file is used and how it is opened. The runtime constructor builds
 * the file path, opens the connection and sends the encryption key and WAL mode before any query
 * runs. The design-time factory instead builds a context for migration tooling, which sends no
 * key.
 */
using System.IO;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using Newtonsoft.Json;

using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Database;

public class RichDbContext : RichDbContextBase
{
	/// <summary>
	/// Full path of the database file; the key constructor sets it before touching the connection,
	/// because OnConfiguring reads it when EF first initializes the context.
	/// </summary>
	private readonly string dataPath = string.Empty;

	public RichDbContext()
	{
	}

	/// <summary>
	/// Constructor that accepts database password
	/// </summary>
	/// <param name="passwordBytes">Password bytes for database encryption</param>
	public RichDbContext( string dataPath, byte[] passwordBytes ) : this()
	{
		this.dataPath = Path.Combine( dataPath, "rich2.sqlite" );
		// GetDbConnection makes EF run OnConfiguring, so dataPath must already be assigned on the
		// line above; swapping the two would configure SQLite with the wrong file name.
		var connection = Database.GetDbConnection();
		connection.Open();
		using var command = connection.CreateCommand();
		command.CommandText = $"PRAGMA key = \"x'{BitConverter.ToString( passwordBytes ).Replace( "-", string.Empty )}'\";PRAGMA journal_mode = WAL;";
		command.ExecuteNonQuery();
	}

	/// <summary>
	/// Used by the design-time factory; OnConfiguring still runs for this context and points SQLite
	/// at Migration.sqlite, with no key sent.
	/// </summary>
	public RichDbContext( DbContextOptions options ) : base( options ) => dataPath = "Migration.sqlite";

	protected override void OnConfiguring( DbContextOptionsBuilder optionsBuilder )
	{
		// Lazy-loading proxies load navigation properties on first access, which needs them
		// declared virtual and the context still alive when they are read.
		optionsBuilder.UseLazyLoadingProxies()
			.UseSqlite( $"Filename={dataPath}" );
	}
}

/// <summary>
/// Holds the entity sets and model mapping shared by RichDbContext, with no connection setup of its
/// own.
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
	public DbSet<Vorgang> Vorgaenge { get; set; }
	public DbSet<Genehmigungsvermerk> Genehmigungsvermerke { get; set; }
    public DbSet<Beratung> Beratungen { get; set; }
	public DbSet<Volltextindex> Volltextindizes { get; set; }
	public DbSet<Annotation> Annotations { get; set; }
	public DbSet<UserSetting> UserSettings { get; set; }
	public DbSet<RichTask> RichTasks { get; set; }
	public DbSet<Gruppe> Gruppen { get; set; }
	public DbSet<Message> Messages { get; set; }
	public DbSet<Systemgroup> Systemgroups { get; set; }
	public DbSet<Channel> Channels { get; set; }
	public DbSet<FavoritesCollection> FavoritesCollections { get; set; }
	public DbSet<FavoritesItem> FavoritesItems { get; set; }
	public DbSet<RimProperty> RimProperties { get; set; }
	public DbSet<RichSetting> RichSetting { get; set; }

	protected RichDbContextBase()
	{
	}

	public RichDbContextBase( DbContextOptions options ) : base( options )
	{
	}

	protected override void OnModelCreating( ModelBuilder modelBuilder )
    {
        modelBuilder.Entity<Termin>( e =>
        {
            // WithMany() with no inverse gives a one-sided many-to-many through a join table that
            // EF names by convention.
            e.HasMany( t => t.Vorlagen ).WithMany();
            // One-to-many: each Top points back to its Termin through the Idtermin foreign key.
            e.HasMany( t => t.Tops ).WithOne( t => t.Termin ).HasForeignKey( t => t.Idtermin );
            e.ToTable( "Termine" );
        } );

        modelBuilder.Entity<Top>().ToTable( "Tops" );

        modelBuilder.Entity<Media>( e =>
        {
            // Both lists are unnamed many-to-many links: MediaMedia (AnlagenMediaId, MediaId) and
            // KoerperschaftMedia (KoerperschaftenId, MediaId).
            e.HasMany( m => m.Anlagen ).WithMany();
            e.HasMany( m => m.Koerperschaften ).WithMany();
            Json( e.Property( m => m.Parameters ) );
		} );

        // explicit setting vorgang key nazls to "Vorgaenge" table instead of "Vorgangs" by pluaralizer
        modelBuilder.Entity<Vorgang>( e =>
                {
                    e.HasMany( v => v.ErgaenzendeVorlagen ).WithMany();
                    e.HasMany( v => v.KorrespondierendeVorlagen ).WithMany();

                    e.ToTable( "Vorgaenge" );
                } );

		modelBuilder.Entity<RichTask>( e =>
		{
			// Plain JSON, so numbers come back as long and lists as JArray; the type is stored by name.
			Json( e.Property( t => t.Parameters ) );
			e.Property( t => t.Type ).HasConversion<string>();
		} );

		modelBuilder.Entity<Volltextindex>().ToTable( "Volltextindizes" );
        modelBuilder.Entity<NewInformationItem>().ToTable( "NewInformationItems" );
        modelBuilder.Entity<NewsItem>().ToTable( "NewsItem" );
        modelBuilder.Entity<NewsKategorie>( e =>
        {
            // Unlike the other links, this many-to-many is mapped from both ends, so News and
            // NewsItem.Kategorien share one join table.
            e.HasMany( k => k.News ).WithMany( n => n.Kategorien );
            e.ToTable( "NewsKategorie" );
        } );
        
        modelBuilder.Entity<Fraktion>().ToTable( "Fraktionen" );
        modelBuilder.Entity<Gremium>().ToTable( "Gremien" );
        modelBuilder.Entity<Koerperschaft>( e =>
        {
            Json( e.Property( k => k.Rights ) );
        } );
        modelBuilder.Entity<Vorgang>().ToTable( "Vorgaenge" );
        modelBuilder.Entity<Genehmigungsvermerk>().ToTable( "Genehmigungsvermerke" );
        // Required as in the schema: deleting a Vorgang deletes its Beratungen.
        modelBuilder.Entity<Beratung>().ToTable( "Beratungen" ).Property( b => b.VorgangGuid ).IsRequired();
        modelBuilder.Entity<Volltextindex>().ToTable( "Volltextindizes" );

		modelBuilder.Entity<Annotation>( e =>
		{
			Json( e.Property( a => a.Parameters ) );
		} );

		modelBuilder.Entity<UserSetting>().ToTable( "UserSettings" );

		modelBuilder.Entity<Gruppe>( e =>
		{
			// Gruppe, Systemgroup and Channel each get their own one-sided many-to-many link to
			// Koerperschaft.
			e.HasMany( t => t.Koerperschaften ).WithMany();
			e.ToTable( "Gruppen" );
		} );
		modelBuilder.Entity<Message>().ToTable( "Messages" );

		modelBuilder.Entity<Systemgroup>( e =>
		{
			e.HasMany( t => t.Koerperschaften ).WithMany();
			e.ToTable( "Systemgroups" );
		} );

		modelBuilder.Entity<Channel>( e =>
		{
			e.HasMany( t => t.Koerperschaften ).WithMany();
			e.ToTable( "Channels" );
		} );

		modelBuilder.Entity<Relation>().ToTable( "Relations" );
        
        modelBuilder.Entity<FavoritesCollection>().ToTable( "FavoritesCollections" );

		modelBuilder.Entity<FavoritesItem>().ToTable( "FavoritesItems" );

		modelBuilder.Entity<RimProperty>().ToTable( "RimProperties" );
		modelBuilder.Entity<RichSetting>().ToTable( "RichSettings" );
	}

	/// <summary>
	/// Stores the value as JSON text in its TEXT column. The comparer compares the JSON, so a
	/// dictionary changed in place is saved too.
	/// </summary>
	private static void Json<T>( PropertyBuilder<T> property ) where T : class => property.HasConversion(
		v => JsonConvert.SerializeObject( v ),
		v => JsonConvert.DeserializeObject<T>( v )!,
		new ValueComparer<T>(
			( a, b ) => JsonConvert.SerializeObject( a ) == JsonConvert.SerializeObject( b ),
			v => JsonConvert.SerializeObject( v ).GetHashCode(),
			v => JsonConvert.DeserializeObject<T>( JsonConvert.SerializeObject( v ) )! ) );
}

public class RichDbContextFactoryMigration : IDesignTimeDbContextFactory<RichDbContext>
{
    public RichDbContext CreateDbContext( string[] args )
    {
        var optionsBuilder = new DbContextOptionsBuilder<RichDbContext>();
        optionsBuilder.UseSqlite( "Data Source=rich.sqlite" );

        var ctx = new RichDbContext( optionsBuilder.Options );
        return ctx;
    }
}
