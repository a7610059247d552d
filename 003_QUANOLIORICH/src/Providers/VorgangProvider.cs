/*
 * Loads agenda items (Top) and proceedings (Vorgang), together with their related documents, from
 * the database through Entity Framework Core, and answers existence checks on them. Each method
 * creates its own context from a factory resolved once in the constructor and disposes it before
 * returning, so no context is shared between calls. The Get methods read with AsNoTracking and
 * eager-load a fixed graph of navigations, so callers receive detached objects. The single-result
 * lookups use Single or First and throw when nothing matches, so the matching Has method can be
 * called first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
	/// <summary>
	/// Kontrakt für <see cref="VorgangProvider"/>.
	/// </summary>
	public interface IVorgangProvider
	{
		/// <summary>Top zu einer IT-Sitzungs-ID, inklusive Vorgang, Medien und Termin.</summary>
		Top GetTopByIdItSitzung(int idItSitzung);

		/// <summary>
		/// The implementation loads the same graph as the IT-Sitzung lookup, except for the Termin.
		/// </summary>
		Top GetTopByIdSitzung(int idSitzung);

		/// <summary>
		/// The Termin is not loaded here either.
		/// </summary>
		Top GetTopByTopId(int topId);

		/// <summary>Vorgang zu einer Top-ID, inklusive Beratungsfolge und Medien.</summary>
		Vorgang GetVorgangByIdTop(int idTop);

		/// <summary>
		/// Loads the same Vorgang graph as the lookup by Top ID, selected by Guid instead.
		/// </summary>
		Vorgang GetVorgangByGuid(string guid);

		/// <summary>Tops eines Termins, nach Sortierung geordnet.</summary>
		List<Top> GetTopsForTermin(int idTermin);

		/// <summary>
		/// The Has methods run an Any query and load no entities, so they carry no Include chains.
		/// </summary>
		bool HasTopByIdItSitzung(int idItSitzung);

		bool HasTopByIdSitzung(int idSitzung);

		bool HasVorgangByIdTop(int idTop);

		bool HasVorgangByGuid(string guid);

		/// <summary>
		/// Prüft, ob eine Beratung mit dem Beschluss (<see cref="Beratung.Idbeschluss"/>) existiert.
		/// </summary>
		bool HasBeratungForBeschluss(int mediaId);

		/// <summary>Idtop des Vorgangs der ersten Beratung zum Beschluss.</summary>
		int GetIdTopForBeschluss(int mediaId);
	}

	/// <inheritdoc cref="IVorgangProvider"/>
	public class VorgangProvider : IVorgangProvider
	{
		/// <summary>
		/// A factory is used instead of one context so that each method gets a context that lives
		/// only for that call.
		/// </summary>
		private readonly IDbContextFactory<RichDbContextBase> dbFactory;

		/// <summary>
		/// GetRequiredService throws if no context factory for RichDbContextBase is registered, so
		/// construction fails early.
		/// </summary>
		public VorgangProvider(IServiceProvider services)
		{
			this.dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
		}

		/// <summary>
		/// Single throws InvalidOperationException when no Top or more than one Top has this
		/// Iditsitzung.
		/// </summary>
		public Top GetTopByIdItSitzung(int idItSitzung)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				// Every chain starts with its own Include(t => t.Vorgang) because each ThenInclude
				// continues only the path it follows; EF Core still loads the Vorgang once and
				// attaches every chain to it.
				return ctx.Tops.AsNoTracking()
						  .Include(t => t.Vorgang).ThenInclude(v => v.Beratungsfolge).ThenInclude(m => m.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Niederschrift)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Akten)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Anlage)
						  .Include(t => t.Akten)
						  .Include(t => t.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Relations)
						  .Include(t => t.Termin)
						  .Single(t => t.Iditsitzung == idItSitzung);
			}
		}

		/// <summary>
		/// Same graph as GetTopByIdItSitzung without the Termin; Single throws unless exactly one
		/// Top has this Idsitzung.
		/// </summary>
		public Top GetTopByIdSitzung(int idSitzung)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Tops.AsNoTracking()
						  .Include(t => t.Vorgang).ThenInclude(v => v.Beratungsfolge).ThenInclude(m => m.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Niederschrift)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Akten)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Anlage)
						  .Include(t => t.Akten)
						  .Include(t => t.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Relations)
						  .Single(t => t.Idsitzung == idSitzung);
			}
		}

		/// <summary>
		/// Same graph and the same Single rule, keyed by TopId.
		/// </summary>
		public Top GetTopByTopId(int topId)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Tops.AsNoTracking()
						  .Include(t => t.Vorgang).ThenInclude(v => v.Beratungsfolge).ThenInclude(m => m.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Niederschrift)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Akten)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Anlage)
						  .Include(t => t.Akten)
						  .Include(t => t.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Relations)
						  .Single(t => t.TopId == topId);
			}
		}

		/// <summary>
		/// Unlike the Top lookups, this graph also loads the Vorgang's own Beschluss and its
		/// supplementary and corresponding Vorlagen, but not its Akten.
		/// </summary>
		public Vorgang GetVorgangByGuid(string guid)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Vorgaenge.AsNoTracking()
							.Include(v => v.Niederschrift)
							.Include(v => v.Beratungsfolge).ThenInclude(b => b.Beschluss).ThenInclude(m => m.Anlagen)
							.Include(v => v.Vorlage).ThenInclude(m => m.Anlagen)
							.Include(v => v.Beschluss).ThenInclude(m => m.Anlagen)
							.Include(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
							.Include(v => v.ErgaenzendeVorlagen).ThenInclude(g => g.Anlagen)
							.Include(v => v.KorrespondierendeVorlagen).ThenInclude(g => g.Anlagen)
							.Single(v => v.Guid == guid);
			}
		}

		/// <summary>
		/// Single throws if several Vorgaenge point to the same Top, not only if none does.
		/// </summary>
		public Vorgang GetVorgangByIdTop(int idTop)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Vorgaenge.AsNoTracking()
						  .Include(v => v.Niederschrift)
						  .Include(v => v.Beratungsfolge).ThenInclude(b => b.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(v => v.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(v => v.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(v => v.ErgaenzendeVorlagen).ThenInclude(g => g.Anlagen)
						  .Include(v => v.KorrespondierendeVorlagen).ThenInclude(g => g.Anlagen)
						  .Single(v => v.Idtop == idTop);
			}
		}

		/// <summary>
		/// Returns an empty list rather than throwing when the Termin has no Tops; Tops with equal
		/// Sortierung come back in no guaranteed order.
		/// </summary>
		public List<Top> GetTopsForTermin(int idTermin)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Tops.AsNoTracking()
						  .Include(t => t.Vorgang).ThenInclude(v => v.Beratungsfolge).ThenInclude(m => m.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Niederschrift)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Akten)
						  .Include(t => t.Vorgang).ThenInclude(v => v.Genehmigungsvermerk).ThenInclude(g => g.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Vorlage).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Anlage)
						  .Include(t => t.Akten)
						  .Include(t => t.Beschluss).ThenInclude(m => m.Anlagen)
						  .Include(t => t.Relations)
						  .Where(t => t.Idtermin == idTermin)
						  .OrderBy(t => t.Sortierung)
						  .ToList();
			}
		}

		/// <summary>
		/// True for one or more matches, so it does not show whether GetTopByIdItSitzung would
		/// throw for duplicates.
		/// </summary>
		public bool HasTopByIdItSitzung(int idItSitzung)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Tops.Any(t => t.Iditsitzung == idItSitzung);
			}
		}

		/// <summary>
		/// Same existence check keyed by Idsitzung; true for duplicates too, while the Get method
		/// would throw.
		/// </summary>
		public bool HasTopByIdSitzung(int idSitzung)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Tops.Any(t => t.Idsitzung == idSitzung);
			}
		}

		/// <summary>
		/// Same existence check keyed by the Vorgang's Idtop.
		/// </summary>
		public bool HasVorgangByIdTop(int idTop)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Vorgaenge.Any(v => v.Idtop == idTop);
			}
		}

		/// <summary>
		/// Same existence check keyed by the Vorgang's Guid.
		/// </summary>
		public bool HasVorgangByGuid(string guid)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Vorgaenge.Any(v => v.Guid == guid);
			}
		}

		/// <summary>
		/// mediaId is matched against Beratung.Idbeschluss, so it is the ID of the Beschluss media,
		/// not of the Beratung.
		/// </summary>
		public bool HasBeratungForBeschluss(int mediaId)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Beratungen.Any(b => b.Idbeschluss == mediaId);
			}
		}

		/// <summary>
		/// First without OrderBy lets the database pick among several Beratungen for the same
		/// Beschluss. It throws when none exists, and Idtop.Value throws when that Vorgang has no
		/// Top. The query is tracked, but the context is disposed right after, so only the number
		/// is returned.
		/// </summary>
		public int GetIdTopForBeschluss(int mediaId)
		{
			using (RichDbContextBase ctx = this.dbFactory.CreateDbContext())
			{
				return ctx.Beratungen.Include(b => b.Vorgang).First(b => b.Idbeschluss == mediaId).Vorgang.Idtop.Value;
			}
		}
	}
}
