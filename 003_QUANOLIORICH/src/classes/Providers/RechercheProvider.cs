/*
 * Each public method searches the full-text index for one kind of record. It opens its own context
 * from the container's context provider and builds an Entity Framework query that joins Medias,
 * Termine, Tops, news items, annotations or messages. The result comes back as a list on a
 * thread-pool task. Every method takes two LinqKit predicates: expression is translated into the
 * database query, and termsExpression is applied in memory after the rows are loaded. Methods with
 * favoritesOnly first load favourite origin ids into arrays and narrow the media query to them.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.zendeNo;
using LibData.zendeNo.DAO;

using LinqKit;

using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace QUANOLIO_RICH.classes.Providers;

/// <summary>
/// The class keeps no state besides the dependency container, and every call creates and disposes
/// its own context.
/// </summary>
public class RechercheProvider : IRechercheProvider
{
    /// <summary>
    /// Resolved from Dependencies on each access rather than cached. Its ID is compared with
    /// Erstelltvonid in GetAnnotationsShared and GetAnnotationsFaction.
    /// </summary>
    private LibData.classes.Adapters.ISCAdapter SettingsClass => Dependencies.SCAdapter;
    /// <summary>
    /// Also resolved on each access; every search calls CreateContext on it once and disposes that
    /// context before its task completes.
    /// </summary>
    private LibData.classes.Providers.ZendeNoDbContextProvider RichDbContextProvider => Dependencies.RichDbContextProvider;

    private readonly IDependencyContainerRich Dependencies;

    public RechercheProvider(IDependencyContainerRich dependencies)
    {
        // The container is stored without checks; a null container only fails on the first
        // property access.
        Dependencies = dependencies;
    }

    /// <summary>
    /// Returns Medias with Typ "D" and Doktyp "E", each paired with the Termine row whose Id equals
    /// its Idherkunft and with its Volltextindizes row. A media lacking either partner is dropped
    /// by the inner joins.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetDocumentsE(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression)
    {
        // The query runs synchronously on a thread-pool thread. The using declaration disposes the
        // context when the lambda returns, which is after both ToList calls, so no deferred query
        // outlives it.
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var beschluesseQuery = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "E")
                .Join(db.Termine, m => m.Idherkunft, t => t.Id, (m, t) => new { Media = m, Termin = t });

            // The full-text row is matched on the pair (Typ, Id). The first ToList executes the
            // SQL, including expression. termsExpression then runs in memory, so it may use logic
            // EF cannot translate, but it only sees rows that already passed expression.
            return (from mt in beschluesseQuery
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Same pipeline as GetDocumentsE, restricted to Doktyp "N".
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetDocumentsN(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var niederschriften = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "N")
                .Join(db.Termine, m => m.Idherkunft, t => t.Id, (m, t) => new { Media = m, Termin = t });

            return (from mt in niederschriften
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Gathers Typ "D"/Doktyp "T" media by two routes and merges them. One route goes through Tops
    /// whose Idtop equals the media's Idherkunft. The other goes through TerminMedia rows sharing
    /// the media's MediaId.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetDocumentsT(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // ExpressionStarter.And updates the starter in place, so the discarded return values
            // still take effect. Both branches give the starter a predicate before it reaches
            // Where.
            var favoritesFilter = PredicateBuilder.New<Media>();
            if (favoritesOnly)
            {
                // Favourite origin ids with TypHerkunft 505 whose collection row exists, because
                // the inner join drops favourites without one. They are loaded into an array first
                // so that Contains on it becomes part of the media query.
                var favIdHerkunfts =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 505
                     select f.IdHerkunft).ToArray();
                favoritesFilter.And(m => favIdHerkunfts.Contains(m.Idherkunft));
            }
            else
                favoritesFilter.And(m => true);

            // The favourites filter is applied before the join, so only matching media reach Tops.
            var topsQuery = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "T")
                .Where(favoritesFilter)
                .Join(db.Tops.Include(t => t.Termin), m => m.Idherkunft, t => t.Idtop, (m, t) => new { Media = m, t.Termin });

            var motivenQuery = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "T")
                .Where(favoritesFilter)
                .Join(db.TerminMedia.Include(tm => tm.Termin), m => m.MediaId, tm => tm.MediaId, (m, tm) => new { Media = m, tm.Termin });

            // Union removes duplicate (Media, Termin) pairs. A document reachable through both
            // Tops and TerminMedia for the same Termin therefore appears once.
            return (from mt in topsQuery.Union(motivenQuery)
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Typ "D"/Doktyp "B" media are split by which Tops they join. Media joined to Tops with a null
    /// Idtop use favourites of TypHerkunft 200; media joined to Tops with a non-null Idtop use
    /// TypHerkunft 505. Both routes join on Idsitzung equal to the media's Idherkunft, so one media
    /// can pair with several Tops and so several Termine.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetDocumentsB(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // Two starters are needed because each route filters against a different favourites
            // list. Without favoritesOnly, both accept every media.
            var favoritesFilter1 = PredicateBuilder.New<Media>();
            var favoritesFilter2 = PredicateBuilder.New<Media>();
            if (favoritesOnly)
            {
                var favIdHerkunftsTop =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 200
                     select f.IdHerkunft).ToArray();
                favoritesFilter1.And(m => favIdHerkunftsTop.Contains(m.Idherkunft));

                var favIdHerkunftsVorgang =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 505
                     select f.IdHerkunft).ToArray();
                favoritesFilter2.And(m => favIdHerkunftsVorgang.Contains(m.Idherkunft));
            }
            else
            {
                favoritesFilter1.And(m => true);
                favoritesFilter2.And(m => true);
            }

            // Only Tops with a null Idtop, checked against the 200 favourites list.
            var topsQuery = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "B")
                .Where(favoritesFilter1)
                .Join(db.Tops.Where(t => t.Idtop == null).Include(t => t.Termin), m => m.Idherkunft, t => t.Idsitzung, (m, t) => new { Media = m, t.Termin });

            // Only Tops with a non-null Idtop, checked against the 505 favourites list. Union then
            // merges both routes and removes duplicate pairs.
            var motivenQuery = db.Medias
                .Where(m => m.Typ == "D" && m.Doktyp == "B")
                .Where(favoritesFilter2)
                .Join(db.Tops.Where(t => t.Idtop != null).Include(t => t.Termin), m => m.Idherkunft, t => t.Idsitzung, (m, t) => new { Media = m, t.Termin });

            return (from mt in topsQuery.Union(motivenQuery)
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Finds Typ "A"/Doktyp "T" media and attaches a Termin by two routes. The direct route joins
    /// Tops on Idtop. The indirect route goes through the "D"/"T" media sharing the same Idherkunft
    /// and that media's TerminMedia rows.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetAttachmentsT(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var favoritesFilter = PredicateBuilder.New<Media>();
            if (favoritesOnly)
            {
                var favIdHerkunftsTop =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 200
                     select f.IdHerkunft).ToArray();

                var favIdHerkunftsVorgang =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 505
                     select f.IdHerkunft).ToArray();

                // The sign of the media Id selects which favourites list applies, since && binds
                // tighter than ||. For example, Id -3 must have its Idherkunft in the 200 list, Id
                // 7 must have it in the 505 list, and Id 0 matches neither, so it is excluded.
                favoritesFilter.And(m => m.Id < 0 && favIdHerkunftsTop.Contains(m.Idherkunft) || m.Id > 0 && favIdHerkunftsVorgang.Contains(m.Idherkunft));
            }
            else
                favoritesFilter.And(m => true);

            var anlagenQuery = db.Medias
                .Where(m => m.Typ == "A" && m.Doktyp == "T")
                .Where(favoritesFilter);

            // The Termin comes from the Tops row whose Idtop equals the attachment's Idherkunft.
            var query1 = anlagenQuery
                .Join(db.Tops, m => m.Idherkunft, t => t.Idtop, (m, t) => new { Media = m, t.Termin });

            // Each attachment is paired with every "D"/"T" media of the same Idherkunft, then with
            // that media's TerminMedia rows. Several documents or TerminMedia rows yield several
            // rows until Union removes duplicate pairs.
            var query2 = anlagenQuery
                .Join(db.Medias.Where(m => m.Typ == "D" && m.Doktyp == "T"), a => a.Idherkunft, m => m.Idherkunft, (a, m) => new { Anlage = a, Vorlage = m })
                .Join(db.TerminMedia, am => am.Vorlage.MediaId, tm => tm.MediaId, (am, tm) => new { Media = am.Anlage, tm.Termin });

            // As in the other searches, matches need a Volltextindizes row with the attachment's
            // Typ and Id. Entities are loaded untracked.
            return (from mt in query1.Union(query2)
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .AsNoTracking()
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Attachment counterpart of GetDocumentsB for Typ "A"/Doktyp "B". It splits on Idtop being
    /// null and uses the 200 and 505 favourites lists respectively. Tops are joined on Idsitzung
    /// without including Termin.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetAttachmentsB(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var favoritesFilter1 = PredicateBuilder.New<Media>();
            var favoritesFilter2 = PredicateBuilder.New<Media>();
            if (favoritesOnly)
            {
                var favIdHerkunftsTop =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 200
                     select f.IdHerkunft).ToArray();
                favoritesFilter1.And(m => favIdHerkunftsTop.Contains(m.Idherkunft));

                var favIdHerkunftsVorgang =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 505
                     select f.IdHerkunft).ToArray();
                favoritesFilter2.And(m => favIdHerkunftsVorgang.Contains(m.Idherkunft));
            }
            else
            {
                favoritesFilter1.And(m => true);
                favoritesFilter2.And(m => true);
            }

            var query1 = db.Medias
                .Where(m => m.Typ == "A" && m.Doktyp == "B")
                .Where(favoritesFilter1)
                .Join(db.Tops.Where(t => t.Idtop == null), m => m.Idherkunft, t => t.Idsitzung, (m, t) => new { Media = m, t.Termin });
            var query2 = db.Medias
                .Where(m => m.Typ == "A" && m.Doktyp == "B")
                .Where(favoritesFilter2)
                .Join(db.Tops.Where(t => t.Idtop != null), m => m.Idherkunft, t => t.Idsitzung, (m, t) => new { Media = m, t.Termin });

            return (from mt in query1.Union(query2)
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v

                    })
                .AsNoTracking()
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Typ "A"/Doktyp "S" media joined directly to the Termine row whose Id equals their
    /// Idherkunft. No favourites option.
    /// </summary>
    public Task<List<MediaTerminVolltext>> GetAttachmentsS(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var protokollvideosQuery = db.Medias
                .Where(m => m.Typ == "A" && m.Doktyp == "S")
                .Join(db.Termine, m => m.Idherkunft, t => t.Id, (m, t) => new { Media = m, Termin = t });

            return (from mt in protokollvideosQuery
                    join v in db.Volltextindizes on new { mt.Media.Typ, mt.Media.Id }
                        equals new { v.Typ, v.Id }
                    select new MediaTerminVolltext
                    {
                        Media = mt.Media,
                        Termin = mt.Termin,
                        Volltextindex = v
                    })
                .AsNoTracking()
                .Where(expression)
                .ToList()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Returns news items rather than pairs. expression is applied in SQL to NewsItems with
    /// Kategorie, Bild and Anlagen loaded. Each remaining item is then expanded in memory into one
    /// NewsVolltext per indexed attachment, so termsExpression can search the attachments' text.
    /// </summary>
    public Task<List<NewsItem>> GetNewsDownloads(ExpressionStarter<NewsVolltext> termsExpression, ExpressionStarter<NewsItem> expression, bool favoritesOnly)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var favoritesFilter1 = PredicateBuilder.New<NewsVolltext>();
            if (favoritesOnly)
            {
                var favIdHerkunftsNews =
                    (from f in db.Favorites
                     join c in db.Collections on f.IdCollection equals c.Id
                     where f.TypHerkunft == 2900
                     select f.IdHerkunft).ToArray();
                // A news item passes when any of its Anlagen has an Id in the 2900 favourites
                // list. This test looks at attachments, not at the full-text row of the current
                // pair.
                favoritesFilter1.And(nv => nv.News.Anlagen.Any(m => favIdHerkunftsNews.Contains(m.Id)));
            }
            else
                favoritesFilter1.And(nv => true);


            // After AsEnumerable, SelectMany issues one Volltextindizes query per news item. It
            // matches Typ "A" rows whose Id belongs to one of its attachments. DefaultIfEmpty
            // keeps items with no indexed attachment as a single pair with a null Volltextindex,
            // so termsExpression must accept null.
            return db.NewsItems
                    .Include(n => n.Kategorie)
                    .Include(n => n.Bild)
                    .Include(n => n.Anlagen)
                    .Where(expression)
                    .AsEnumerable()
                    .SelectMany(n => db.Volltextindizes
                                         .Where(v => v.Typ == "A" && n.Anlagen.Select(m => m.Id).Contains(v.Id))
                                         .DefaultIfEmpty(),
                                (n, v) => new NewsVolltext
                                {
                                    News = n,
                                    Volltextindex = v,
                                })
                    .Where(favoritesFilter1)
                    .Where(termsExpression)
                    .GroupBy(nmv => nmv.News.Id)
                    .Select(g => g.First())
                    .Select(nv => nv.News)
                    .ToList();
        });
    }

    /// <summary>
    /// Annotations joined to the Medias row whose Id equals their Idherkunft. Only annotations with
    /// a stored ParameterSerialized are selected in SQL; the remaining checks run in memory.
    /// </summary>
    public Task<List<AnnotationMedia>> GetAnnotationsDokument(ExpressionStarter<AnnotationMedia> termsExpression, ExpressionStarter<AnnotationMedia> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            return db.Annotations
                .AsNoTracking()
                .Join(db.Medias, a => a.Idherkunft, m => m.Id, (a, m) => new AnnotationMedia
                {
                    Annotation = a,
                    Media = m,
                })
                .Where(am => am.Annotation.ParameterSerialized != null)
                .Where(expression)
                .AsEnumerable()
                .Where(am =>
                {
                    // Parameter is only readable on loaded objects, hence the AsEnumerable before
                    // this step. Annotations with no "type" entry or with type "ink" are dropped
                    // before termsExpression runs.
                    var type = am.Annotation.Parameter.Get("type");
                    return type != null && type != "ink";
                })
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Non-system messages whose channel belongs to a Systemgroups row with TypHerkunft 102.
    /// </summary>
    public Task<List<MessageChannel>> GetMessagesPrivate(ExpressionStarter<MessageChannel> termsExpression, ExpressionStarter<MessageChannel> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // The join keeps only channels whose IdSystemgroup matches such a group; the group
            // itself is not returned.
            var joinChannelsSystemgroups = db.Channels
                    .Join(db.Systemgroups.Where(s => s.TypHerkunft == 102),
                      channel => channel.IdSystemgroup,
                      systemgroup => systemgroup.Id,
                        (channel, systemgroup) => channel);

            return db.Messages
                .Where(m => m.System == false)
                .Join(joinChannelsSystemgroups, m => m.IdChannel, c => c.Id, (m, c) => new MessageChannel
                {
                    Message = m,
                    Channel = c,
                })
                .Where(expression)
                .AsEnumerable()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Non-system messages in channels whose group has any TypHerkunft other than 102, or that have
    /// no group at all. This complements GetMessagesPrivate. A channel whose IdSystemgroup matches
    /// no Systemgroups row falls in neither set.
    /// </summary>
    public Task<List<MessageChannel>> GetMessagesShared(ExpressionStarter<MessageChannel> termsExpression, ExpressionStarter<MessageChannel> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            var joinChannelsSystemgroups1 = db.Channels
                    .Join(db.Systemgroups.Where(s => s.TypHerkunft != 102),
                      channel => channel.IdSystemgroup,
                      systemgroup => systemgroup.Id,
                        (channel, systemgroup) => channel);

            // Channels without a group cannot pass the join above, so they are added separately.
            var joinChannelsSystemgroups2 = db.Channels
                .Where(c => c.IdSystemgroup == null);

            // Union removes duplicates, so a channel occurs once before the message join.
            var joinChannelsSystemgroups = joinChannelsSystemgroups1.Union(joinChannelsSystemgroups2);

            return db.Messages
                .Where(m => m.System == false)
                .Join(joinChannelsSystemgroups, m => m.IdChannel, c => c.Id, (m, c) => new MessageChannel
                {
                    Message = m,
                    Channel = c,
                })
                .Where(expression)
                .AsEnumerable()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Annotations with a non-empty Notiz and an Idfraktion of null or -1, each joined to a Top and
    /// then to the Termine row of that Top's Idtermin.
    /// </summary>
    public Task<List<AnnotationTopTermin>> GetAnnotationsPrivate(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // Other Idfraktion values such as 0 or -2 match none of the three annotation searches.
            var annotationsQuery = db.Annotations
                .Where(a => a.Idfraktion == null || a.Idfraktion == -1);

            // TypHerkunft 200 annotations join on Idsitzung. Each such annotation yields one row
            // for every Top whose Idsitzung equals its Idherkunft.
            var top1Query = annotationsQuery
                .Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idsitzung, (a, t) => new { Annotation = a, Top = t });

            // TypHerkunft 505 annotations join on Idtop, so they link to the Top whose Idtop
            // equals their Idherkunft.
            var top2Query = annotationsQuery
                .Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idtop, (a, t) => new { Annotation = a, Top = t });

            // Union removes duplicate (Annotation, Top) pairs before the Termin join. expression
            // runs in SQL and termsExpression in memory.
            return top1Query.Union(top2Query)
                .Join(db.Termine, at => at.Top.Idtermin, t => t.Id, (at, t) => new AnnotationTopTermin
                {
                    Annotation = at.Annotation,
                    Top = at.Top,
                    Termin = t
                })
                .Where(expression)
                .AsEnumerable()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Same pipeline as GetAnnotationsPrivate, for annotations with a positive Idfraktion created
    /// by the current SettingsClass.ID.
    /// </summary>
    public Task<List<AnnotationTopTermin>> GetAnnotationsShared(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // SettingsClass.ID is read when the query executes and enters the SQL as a value. It
            // splits positive-Idfraktion annotations between this method and
            // GetAnnotationsFaction.
            var annotationsQuery = db.Annotations
                .Where(a => a.Idfraktion != null && a.Idfraktion > 0 && a.Erstelltvonid == SettingsClass.ID);

            var top1Query = annotationsQuery
                .Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idsitzung, (a, t) => new { Annotation = a, Top = t });

            var top2Query = annotationsQuery
                .Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idtop, (a, t) => new { Annotation = a, Top = t });

            return top1Query.Union(top2Query)
                .Join(db.Termine, at => at.Top.Idtermin, t => t.Id, (at, t) => new AnnotationTopTermin
                {
                    Annotation = at.Annotation,
                    Top = at.Top,
                    Termin = t
                })
                .Where(expression)
                .AsEnumerable()
                .Where(termsExpression)
                .ToList();
        });
    }

    /// <summary>
    /// Same pipeline, for annotations with a positive Idfraktion created by anyone other than
    /// SettingsClass.ID.
    /// </summary>
    public Task<List<AnnotationTopTermin>> GetAnnotationsFaction(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression)
    {
        return Task.Run(() =>
        {
            using RichDbContextBase db = RichDbContextProvider.CreateContext();

            // Uses the opposite comparison to GetAnnotationsShared, so together the two cover
            // every annotation with a positive Idfraktion and a non-null Erstelltvonid.
            var annotationsQuery = db.Annotations
                .Where(a => a.Idfraktion != null && a.Idfraktion > 0 && a.Erstelltvonid != SettingsClass.ID);

            var top1Query = annotationsQuery
                .Where(a => a.Typherkunft == 200 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idsitzung, (a, t) => new { Annotation = a, Top = t });

            var top2Query = annotationsQuery
                .Where(a => a.Typherkunft == 505 && !string.IsNullOrEmpty(a.Notiz))
                .Join(db.Tops, a => a.Idherkunft, t => t.Idtop, (a, t) => new { Annotation = a, Top = t });

            return top1Query.Union(top2Query)
                .Join(db.Termine, at => at.Top.Idtermin, t => t.Id, (at, t) => new AnnotationTopTermin
                {
                    Annotation = at.Annotation,
                    Top = at.Top,
                    Termin = t
                })
                .Where(expression)
                .AsEnumerable()
                .Where(termsExpression)
                .ToList();
        });
    }
}
