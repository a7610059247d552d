/*
 * Runs the filtered queries that return documents and attachments of several Doktyp kinds, news
 * items, annotations and chat messages. Each public method wraps a synchronous Entity Framework
 * query in Task.Run, opens its own context from the injected factory and disposes it once the list
 * is built. Every method takes two LinqKit predicates. expression is translated into the database
 * query, while termsExpression runs in memory, after AsEnumerable, on the rows that pass
 * expression. Several methods take a favoritesOnly flag: they first load favorite IdHerkunft
 * values into an array and narrow the media set with it. The only shared state is the factory and
 * the user settings provider, which the shared and faction annotation queries read for the current
 * user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers;

/// <summary>
/// Keeps no per-call state: every method creates and disposes its own DbContext, so calls never
/// share a context.
/// </summary>
public class RechercheProvider : IRechercheProvider
{
	/// <summary>
	/// Called once per method call, because a DbContext is not meant for concurrent use; each
	/// Task.Run body needs its own instance rather than one held here.
	/// </summary>
	private readonly IDbContextFactory<RichDbContextBase> dbFactory;
	/// <summary>
	/// Read only by GetAnnotationsShared and GetAnnotationsFaction, for the "userid" setting.
	/// </summary>
	private readonly IUserSettingsProvider                userSettings;

	/// <summary>
	/// Resolves both dependencies at construction. GetRequiredService throws
	/// InvalidOperationException if either is not registered, so a missing registration fails here
	/// and not at the first query.
	/// </summary>
	public RechercheProvider(IServiceProvider services)
	{
		dbFactory    = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
		userSettings = services.GetRequiredService<IUserSettingsProvider>();
	}

	/// <summary>
	/// Returns Doktyp "E" documents paired with the Termin whose Id equals the media's Idherkunft
	/// and with each of the media's full-text index rows. The inner joins drop media that have no
	/// matching Termin or no index row. A media with several index rows appears once per row.
	/// expression must be translatable by EF Core because it runs before AsEnumerable, while
	/// termsExpression may use any C# because it filters rows already read.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetDocumentsE(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression)
	{
		return Task.Run(() =>
		{
			// Disposed when the lambda ends, after ToList has read every row. Moving ToList out of
			// this scope would enumerate a disposed context.
			using var db = dbFactory.CreateDbContext();

			var res =
				db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "E")
				  .Join(
					  db.Termine,
					  m => m.Idherkunft,
					  t => t.Id,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t,
					  })
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Same query shape as GetDocumentsE, restricted to Doktyp "N"; a change to the join chain
	/// usually has to be made in both.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetDocumentsN(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			var res =
				db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "N")
				  .Join(
					  db.Termine,
					  m => m.Idherkunft,
					  t => t.Id,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t,
					  })
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Returns Doktyp "T" documents with a Termin reached in either of two ways, each paired with
	/// its full-text index rows.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetDocumentsT(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression,
		bool                                   favoritesOnly)
	{
		return Task.Run(() =>
		{
			using var db                     = dbFactory.CreateDbContext();
			// Set in both branches below so the starter holds a predicate before it reaches Where.
			// The value And returns is discarded because the starter itself keeps the combined
			// predicate.
			var       favoritesMediaExpress  = PredicateBuilder.New<Media>();

			if (favoritesOnly)
			{
				// Loaded once into an array, so the later Contains becomes a list of constant
				// values in the media query. Only items whose collection exists survive the join
				// with FavoritesCollections. An empty array leaves no media at all when
				// favoritesOnly is true.
				var favIdHerkunfts = db.FavoritesItems
				                       .Join(db.FavoritesCollections,
					                       f => f.IdCollection,
					                       c => c.Id,
					                       (f, c) => f)
				                       .Where(f => f.TypHerkunft == 505)
				                       .Select(f => f.IdHerkunft)
				                       .ToArray();
				favoritesMediaExpress.And(m => favIdHerkunfts.Contains(m.Idherkunft));
			}
			else
			{
				// Pass-through predicate, so without favorites every D/T media is kept.
				favoritesMediaExpress.And(m => true);
			}

			// Left as an unexecuted query and used twice below, so each Union branch applies the
			// same type and favorites filter in SQL.
			var medias = db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T")
			               .Where(favoritesMediaExpress);

			// The first branch takes media whose Idherkunft equals a Top's Idtop, together with
			// that Top's Termin. The int? cast matches the key type of Idtop, and Tops without an
			// Idtermin are skipped. The second branch takes media listed in a Termin's Vorlagen
			// collection, matched by MediaId. Union removes pairs found by both routes: a media
			// reached both through its Top and through the same Termin's Vorlagen gives one row,
			// not two.
			var res =
				medias
				  .Join(
					  db.Tops.Where(t => t.Idtermin != null),
					  m => (int?)m.Idherkunft,
					  t => t.Idtop,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t.Termin,
					  })
				  .Union(
					  medias
					    .Join(
						    db.Termine
						      .Select(t => new
						       {
							       Termin   = t,
							       Vorlagen = t.Vorlagen
						       })
						      .SelectMany(tvs => tvs.Vorlagen, (tvs, v) => new
						       {
							       Termin = tvs.Termin,
							       Media  = v,
						       }),
						    m => m.MediaId,
						    tm => tm.Media.MediaId,
						    (m, tm) => new
						    {
								  Media   = m,
								  Termin  = tm.Termin,
						    })
					  )
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Returns Doktyp "B" documents joined to Tops on Idherkunft = Idsitzung in two branches, each
	/// with its own favorites filter, then paired with their full-text index rows.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetDocumentsB(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression,
		bool                                   favoritesOnly)
	{
		return Task.Run(() =>
		{
			using var db                    = dbFactory.CreateDbContext();
			var       favoritesMediaExpress  = PredicateBuilder.New<Media>();
			// The two starters gate different branches: favoritesMediaExpress gates the Tops
			// without Idtop, and favoritesTopExpress gates the Tops with one.
			var       favoritesTopExpress   = PredicateBuilder.New<Media>();

			if (favoritesOnly)
			{
				// Favorites with TypHerkunft 200 gate the first branch and those with 505 gate the
				// second; both lists are compared with the media's Idherkunft.
				var favIdHerkunftsTop = db.FavoritesItems
				                          .Join(db.FavoritesCollections,
					                          f => f.IdCollection,
					                          c => c.Id,
					                          (f, c) => f)
				                          .Where(f => f.TypHerkunft == 200)
				                          .Select(f => f.IdHerkunft)
				                          .ToArray();
				favoritesMediaExpress.And(m => favIdHerkunftsTop.Contains(m.Idherkunft));

				var favIdHerkunftsVorgang = db.FavoritesItems
				                          .Join(db.FavoritesCollections,
					                          f => f.IdCollection,
					                          c => c.Id,
					                          (f, c) => f)
				                          .Where(f => f.TypHerkunft == 505)
				                          .Select(f => f.IdHerkunft)
				                          .ToArray();
				favoritesTopExpress.And(m => favIdHerkunftsVorgang.Contains(m.Idherkunft));

			}
			else
			{
				favoritesMediaExpress.And(m => true);
				favoritesTopExpress.And(m => true);
			}


			// The first branch keeps Tops with no Idtop and a non-null Idtermin. The second keeps
			// Tops with an Idtop and does not check Idtermin, so its Top is not required to have a
			// Termin. Both branches join on Idsitzung, so one media pairs with every matching Top,
			// and Union collapses pairs that repeat the same Media and Termin.
			var res =
				db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "B")
				  .Where(favoritesMediaExpress)
				  .Join(
					  db.Tops.Where(t => t.Idtop == null && t.Idtermin != null)
					    .Include(t => t.Termin),
					  m => m.Idherkunft,
					  t => t.Idsitzung,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t.Termin,
					  })
				  .Union(
					  db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "B")
					    .Where(favoritesTopExpress)
					    .Join(
						    db.Tops.Where(t => t.Idtop != null)
						      .Include(t => t.Termin),
						    m => m.Idherkunft,
						    t => t.Idsitzung,
						    (m, t) => new
						    {
								  Media   = m,
								  Termin  = t.Termin,
						    })
					  )
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Returns Typ "A" attachments of Doktyp "T" with a Termin, found either through a Top or
	/// through the D/T document that shares their Idherkunft, each paired with its index rows.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetAttachmentsT(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression,
		bool                                   favoritesOnly)
	{
		return Task.Run(() =>
		{
			using var db                      = dbFactory.CreateDbContext();
			var       favoritesAnlageExpress  = PredicateBuilder.New<Media>();

			if (favoritesOnly)
			{
				var favIdHerkunftsTop = db.FavoritesItems
				                          .AsNoTracking()
				                          .Join(db.FavoritesCollections,
					                          f => f.IdCollection,
					                          c => c.Id,
					                          (f, c) => f)
				                          .Where(f => f.TypHerkunft == 200)
				                          .Select(f => f.IdHerkunft)
				                          .ToArray();
				var favIdHerkunftsVorgang = db.FavoritesItems
				                              .AsNoTracking()
				                              .Join(db.FavoritesCollections,
					                              f => f.IdCollection,
					                              c => c.Id,
					                              (f, c) => f)
				                              .Where(f => f.TypHerkunft == 505)
				                              .Select(f => f.IdHerkunft)
				                              .ToArray();
				// The sign of the media Id picks the list. A negative Id is checked against the
				// TypHerkunft 200 favorites and a positive Id against the 505 favorites. An Id of
				// 0 matches neither, so it is dropped whenever favoritesOnly is true. Example: Id
				// -4 with Idherkunft 17 passes only if 17 is in favIdHerkunftsTop.
				favoritesAnlageExpress.And(m => (m.Id < 0 && favIdHerkunftsTop.Contains(m.Idherkunft)) ||
				                                (m.Id > 0 && favIdHerkunftsVorgang.Contains(m.Idherkunft)));
			}
			else
			{
				favoritesAnlageExpress.And(m => true);
			}

			var attachments = db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "T")
			                    .Where(favoritesAnlageExpress);

			// The second branch goes through the D/T document with the same Idherkunft as the
			// attachment, then finds the Termin whose Vorlagen contain that document by MediaId.
			// The result keeps the attachment, not the document, as Media. If several documents
			// share an Idherkunft, the attachment pairs with each of their Termine, and Union
			// removes repeated Media/Termin pairs.
			var res =
				attachments
				  .Join(
					  db.Tops.Where(t => t.Idtermin != null),
					  m => (int?)m.Idherkunft,
					  t => t.Idtop,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t.Termin,
					  })
				  .Union(
					  attachments
					    .Join(
						    db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T"),
						    a => a.Idherkunft,
						    m => m.Idherkunft,
						    (a, m) => new
						    {
								  Anlage  = a,
								  Vorlage = m,
						    })
					    .Join(
						    db.Termine
						      .Select(t => new
						       {
							       Termin   = t,
							       Vorlagen = t.Vorlagen,
						       })
						      .SelectMany(tvs => tvs.Vorlagen, (tvs, v) => new
						       {
							       Termin = tvs.Termin,
							       Media  = v,
						       }),
						    am => am.Vorlage.MediaId,
						    tm => tm.Media.MediaId,
						    (am, tm) => new
						    {
								  Media   = am.Anlage,
								  Termin  = tm.Termin,
						    }
					    )
					  )
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsNoTracking()
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Attachment counterpart of GetDocumentsB for Typ "A", Doktyp "B". Favorites with TypHerkunft
	/// 200 gate the branch of Tops without Idtop, and favorites with 505 gate the branch of Tops
	/// with one.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetAttachmentsB(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression,
		bool                                   favoritesOnly)
	{
		return Task.Run(() =>
		{
			using var db                     = dbFactory.CreateDbContext();
			var       favoritesMediaExpress  = PredicateBuilder.New<Media>();
			var       favoritesAnlageExpress = PredicateBuilder.New<Media>();

			if (favoritesOnly)
			{
				var favIdHerkunftsTop = db.FavoritesItems
				                          .Join(db.FavoritesCollections,
					                          f => f.IdCollection,
					                          c => c.Id,
					                          (f, c) => f)
				                          .Where(f => f.TypHerkunft == 200)
				                          .Select(f => f.IdHerkunft)
				                          .ToArray();
				favoritesMediaExpress.And(m => favIdHerkunftsTop.Contains(m.Idherkunft));
				var favIdHerkunftsVorgang = db.FavoritesItems
				                              .Join(db.FavoritesCollections,
					                              f => f.IdCollection,
					                              c => c.Id,
					                              (f, c) => f)
				                              .Where(f => f.TypHerkunft == 505)
				                              .Select(f => f.IdHerkunft)
				                              .ToArray();
				favoritesAnlageExpress.And(m => favIdHerkunftsVorgang.Contains(m.Idherkunft));
			}
			else
			{
				favoritesMediaExpress.And(m => true);
				favoritesAnlageExpress.And(m => true);
			}
			// The base media filter is repeated in each branch because the two favorite predicates
			// differ. The first branch does not require Idtermin, so its Termin can be null. A
			// media that passes both filters can show up in both branches, and Union merges
			// identical Media/Termin pairs.
			var res =
				db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "B")
				  .Where(favoritesMediaExpress)
				  .Join(
					  db.Tops.Where(t => t.Idtop == null),
					  m => m.Idherkunft,
					  t => t.Idsitzung,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t.Termin,
					  })
				  .Union(
					  db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "B")
					    .Where(favoritesAnlageExpress)
					    .Join(
						    db.Tops.Where(t => t.Idtop != null),
						    m => m.Idherkunft,
						    t => t.Idsitzung,
						    (m, t) => new
						    {
								  Media   = m,
								  Termin  = t.Termin,
						    })
					  )
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsNoTracking()
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Typ "A", Doktyp "S" attachments joined directly to the Termin whose Id equals their
	/// Idherkunft. There is no favorites filter, and rows without a Termin or an index row are
	/// dropped.
	/// </summary>
	public Task<List<MediaTerminVolltext>> GetAttachmentsS(
		ExpressionStarter<MediaTerminVolltext> termsExpression,
		ExpressionStarter<MediaTerminVolltext> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();
			var res =
				db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "S")
				  .Join(
					  db.Termine,
					  m => m.Idherkunft,
					  t => t.Id,
					  (m, t) => new
					  {
							Media   = m,
							Termin  = t
					  })
				  .Join(
					  db.Volltextindizes,
					  mt => mt.Media.MediaId,
					  v => v.MediaId,
					  (mt, v) => new MediaTerminVolltext
					  {
							Media        = mt.Media,
							Termin       = mt.Termin,
							Volltextindex = v,
					  })
				  .Where(expression)
				  .AsNoTracking()
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}


	/// <summary>
	/// Returns news items, not index rows. expression filters NewsItems in SQL, while the favorites
	/// and term checks run in memory on NewsVolltext pairs, so termsExpression sees NewsVolltext
	/// and expression sees NewsItem. The surviving pairs are then folded back into news items.
	/// </summary>
	public Task<List<NewsItem>> GetNewsDownloads(
		ExpressionStarter<NewsVolltext> termsExpression,
		ExpressionStarter<NewsItem> expression,
		bool favoritesOnly)
	{
		return Task.Run(() =>
		{
			using var db                    = dbFactory.CreateDbContext();
			// Applied in memory after AsEnumerable, so its Any over News.Anlagen relies on the
			// Include of Anlagen below.
			var       favoritesMediaExpress = PredicateBuilder.New<NewsVolltext>();

			if (favoritesOnly)
			{
				var favIdHerkunftsNews = db.FavoritesItems
				                           .Join(db.FavoritesCollections,
					                           f => f.IdCollection,
					                           c => c.Id,
					                           (f, c) => f)
				                           .Where(f => f.TypHerkunft == 2900)
				                           .Select(f => f.IdHerkunft)
				                           .ToArray();
				// Compares each attachment's Id, not its MediaId, with the TypHerkunft 2900
				// favorites; a news item with no attachments never passes.
				favoritesMediaExpress.And(nv => nv.News.Anlagen.Any(m => favIdHerkunftsNews.Contains(m.Id)));
			}
			else
			{
				favoritesMediaExpress.And(nv => true);
			}


			// After AsEnumerable, SelectMany runs one Volltextindizes query per news item on the
			// still-open context, matching index rows whose MediaId belongs to any of that item's
			// Anlagen. DefaultIfEmpty keeps an item with no index row as a single pair whose
			// Volltextindex is null, so termsExpression must accept a null Volltextindex. GroupBy
			// on News.Id then keeps the first surviving pair: a news item with three matching
			// index rows is returned once.
			var res =
				db.NewsItems
				  .Include(n => n.Kategorien)
				  .Include(n => n.Bild)
				  .Include(n => n.Anlagen)
				  .Where(expression)
				  .AsEnumerable()
				  .SelectMany(n => db.Volltextindizes
				                     .Where(v => n.Anlagen.Select(m => m.MediaId)
				                                  .Contains(v.MediaId))
				                     .DefaultIfEmpty(),
					  (n, v) => new NewsVolltext
					  {
							News         = n,
							Volltextindex = v,
					  })
				  .Where(favoritesMediaExpress)
				  .Where(termsExpression)
				  .GroupBy(nmv => nmv.News.Id)
				  .Select(g => g.First())
				  .Select(nv => nv.News)
				  .ToList();
			return res;
		});
	}

	/// <summary>
	/// Pairs annotations with the media they point to, choosing the media set and join key by
	/// Typherkunft. 900 matches Typ "A", 905 matches Typ "RIM", and 600, 700 and 800 match D
	/// documents of Doktyp B, E and N, all by media Id. 505 instead matches D/T documents by
	/// Idherkunft, so one annotation can pair with several documents.
	/// </summary>
	public Task<List<AnnotationMedia>> GetAnnotationsDokument(
		ExpressionStarter<AnnotationMedia> termsExpression,
		ExpressionStarter<AnnotationMedia> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			// Parameters is required to be non-null in SQL before the in-memory step reads it.
			// After AsEnumerable, an annotation is kept only if Parameters has a "type" entry
			// other than "ink", so annotations without that key are dropped.
			var res =
				db.Annotations.Where(a => a.Typherkunft == 900)
				  .Join(
					  db.Medias.Where(m => m.Typ == "A"),
					  a => a.Idherkunft,
					  m => m.Id,
					  (a, m) => new AnnotationMedia
					  {
							Annotation = a,
							Media      = m
					  })
				  .Union(db.Annotations.Where(a => a.Typherkunft == 905)
				           .Join(
					           db.Medias.Where(m => m.Typ == "RIM"),
					           a => a.Idherkunft,
					           m => m.Id,
					           (a, m) => new AnnotationMedia
					           {
									 Annotation = a,
									 Media      = m
					           }))
				  .Union(db.Annotations.Where(a => a.Typherkunft == 505)
				           .Join(
					           db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T"),
					           a => a.Idherkunft,
					           m => m.Idherkunft,
					           (a, m) => new AnnotationMedia
					           {
									 Annotation = a,
									 Media      = m
					           }))
				  .Union(db.Annotations.Where(a => a.Typherkunft == 600)
				           .Join(
					           db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "B"),
					           a => a.Idherkunft,
					           m => m.Id,
					           (a, m) => new AnnotationMedia
					           {
									 Annotation = a,
									 Media      = m
					           }))
				  .Union(db.Annotations.Where(a => a.Typherkunft == 700)
				           .Join(
					           db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "E"),
					           a => a.Idherkunft,
					           m => m.Id,
					           (a, m) => new AnnotationMedia
					           {
									 Annotation = a,
									 Media      = m
					           }))
				  .Union(db.Annotations.Where(a => a.Typherkunft == 800)
				           .Join(
					           db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "N"),
					           a => a.Idherkunft,
					           m => m.Id,
					           (a, m) => new AnnotationMedia
					           {
									 Annotation = a,
									 Media      = m
					           }))
				  .Where(am => am.Annotation.Parameters != null)
				  .Where(expression)
				  .AsEnumerable()
				  .Where(am =>
				             am.Annotation.Parameters.TryGetValue("type", out var type) && type != "ink")
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Returns non-system messages in channels whose Systemgroup has TypHerkunft 102. Channels
	/// without a Systemgroup fall out of the inner join.
	/// </summary>
	public Task<List<MessageChannel>> GetMessagesPrivate(
		ExpressionStarter<MessageChannel> termsExpression,
		ExpressionStarter<MessageChannel> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			// Left as a query, so it is composed into the message query below and runs as part of
			// one statement.
			var allChannels = db.Channels
				.Join(
					db.Systemgroups.Where(s => s.TypHerkunft == 102),
					c => c.IdSystemgroup, s => s.Id, (c, s) => c);

			var channelsFilter = db.Messages
			   .Where(m => m.System == false)
			   .Join(allChannels, m => m.IdChannel, c => c.Id, (m, c) => new MessageChannel
			    {
					Message = m, Channel = c,
			    })
			   .Where(expression)
			   .AsEnumerable()
			   .Where(termsExpression)
			   .ToList();

			return channelsFilter;
		});
	}

	/// <summary>
	/// Counterpart of GetMessagesPrivate on the channel side: channels in groups with any
	/// TypHerkunft other than 102, plus channels with no IdSystemgroup.
	/// </summary>
	public Task<List<MessageChannel>> GetMessagesShared(
		ExpressionStarter<MessageChannel> termsExpression,
		ExpressionStarter<MessageChannel> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			// Channels with a null IdSystemgroup can never match the inner join, so they are added
			// back through Union.
			var allChannels = db.Channels
				.Join(
					db.Systemgroups.Where(s => s.TypHerkunft != 102),
					c => c.IdSystemgroup, s => s.Id, (c, s) => c)
				.Union(db.Channels.Where(c => c.IdSystemgroup == null));

			var channelsFilter = db.Messages
			   .Where(m => m.System == false)
			   .Join(allChannels, m => m.IdChannel, c => c.Id, (m, c) => new MessageChannel
			    {
					Message = m, Channel = c,
			    })
			   .Where(expression)
			   .AsEnumerable()
			   .Where(termsExpression)
			   .ToList();

			return channelsFilter;
		});
	}

	/// <summary>
	/// Returns annotations with a non-empty Notiz and an Idfraktion of null or -1, each paired with
	/// a Top and that Top's Termin.
	/// </summary>
	public Task<List<AnnotationTopTermin>> GetAnnotationsPrivate(
		ExpressionStarter<AnnotationTopTermin> termsExpression,
		ExpressionStarter<AnnotationTopTermin> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			var privateAnnotations = db.Annotations.Where(a => a.Idfraktion == null || a.Idfraktion == -1);


			// A Typherkunft 200 annotation matches every Top whose Idsitzung equals its
			// Idherkunft, so one annotation can yield several rows. A 505 annotation matches Tops
			// by Idtop, with the int? cast matching the key types. The final inner join on
			// Top.Idtermin drops Tops without a Termin.
			var res =
				privateAnnotations.Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
				  .Join(
					db.Tops,
					a => a.Idherkunft,
					t => t.Idsitzung,
					(a, t) => new
					 {
						 Annotation = a,
						 Top        = t,
					 })
				  .Union(privateAnnotations.Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
					   .Join(
						   db.Tops,
						   a => (int?)a.Idherkunft,
						   t => t.Idtop,
						   (a, t) => new
						    {
								Annotation = a,
								Top        = t,
						    }))
				  .Join(
					  db.Termine,
					  at => at.Top.Idtermin,
					  t => t.Id,
					  (at, t) => new AnnotationTopTermin
					  {
						  Annotation = at.Annotation,
						  Top        = at.Top,
						  Termin     = t
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Same join chain as GetAnnotationsPrivate, over annotations with a positive Idfraktion that
	/// the current user created.
	/// </summary>
	public Task<List<AnnotationTopTermin>> GetAnnotationsShared(
	ExpressionStarter<AnnotationTopTermin> termsExpression,
	ExpressionStarter<AnnotationTopTermin> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			// The user id comes from the "userid" setting with -1 as the default, so with no
			// stored id only annotations whose Erstelltvonid is -1 match. An Idfraktion of 0 or
			// below -1 is returned by none of the three annotation queries.
			var sharedAnnotations = db.Annotations.Where(a => a.Idfraktion != null && a.Idfraktion > 0 && a.Erstelltvonid == userSettings.ReadInt("userid", -1));


			var res =
				sharedAnnotations.Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
				  .Join(
					db.Tops,
					a => a.Idherkunft,
					t => t.Idsitzung,
					(a, t) => new
					{
						Annotation = a,
						Top        = t,
					})
				  .Union(sharedAnnotations.Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
					   .Join(
						   db.Tops,
						   a => (int?)a.Idherkunft,
						   t => t.Idtop,
						   (a, t) => new
						   {
							   Annotation = a,
							   Top        = t,
						   }))
				  .Join(
					  db.Termine,
					  at => at.Top.Idtermin,
					  t => t.Id,
					  (at, t) => new AnnotationTopTermin
					  {
						  Annotation = at.Annotation,
						  Top        = at.Top,
						  Termin     = t
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}

	/// <summary>
	/// Same join chain again, over annotations with a positive Idfraktion created by anyone other
	/// than the current user; it is the complement of GetAnnotationsShared on the creator test.
	/// </summary>
	public Task<List<AnnotationTopTermin>> GetAnnotationsFaction(
	ExpressionStarter<AnnotationTopTermin> termsExpression,
	ExpressionStarter<AnnotationTopTermin> expression)
	{
		return Task.Run(() =>
		{
			using var db = dbFactory.CreateDbContext();

			// With the default user id of -1, every positive-Idfraktion annotation whose
			// Erstelltvonid is not -1 matches.
			var factionAnnotations = db.Annotations.Where(a => a.Idfraktion != null && a.Idfraktion > 0 && a.Erstelltvonid != userSettings.ReadInt("userid", -1));


			var res =
				factionAnnotations.Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
				  .Join(
					db.Tops,
					a => a.Idherkunft,
					t => t.Idsitzung,
					(a, t) => new
					{
						Annotation = a,
						Top        = t,
					})
				  .Union(factionAnnotations.Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
					   .Join(
						   db.Tops,
						   a => (int?)a.Idherkunft,
						   t => t.Idtop,
						   (a, t) => new
						   {
							   Annotation = a,
							   Top        = t,
						   }))
				  .Join(
					  db.Termine,
					  at => at.Top.Idtermin,
					  t => t.Id,
					  (at, t) => new AnnotationTopTermin
					  {
						  Annotation = at.Annotation,
						  Top        = at.Top,
						  Termin     = t
					  })
				  .Where(expression)
				  .AsEnumerable()
				  .Where(termsExpression)
				  .ToList();

			return res;
		});
	}
}
