/*
 * Stores favorite collections and their items in the database and answers queries about them,
 * opening a fresh context from the factory in each method and disposing it before returning. Each
 * item points at a source through a pair of a type code and an id. GetItemsForCollectionInternal
 * keeps only items whose source row exists in the table that matches the code. GetTypHerkunft and
 * GetIdHerkunft turn a Media into such a pair, and IsFavorite uses them to check it.
 * GetFavoriteName, GetFavoriteItemInfo and GetAkteIcon look up display text and icons from a pair.
 */
using FontAwesome6;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.ViewModels;
using RModels = RimHttpClient.Models;

namespace QUANOLIO_RICH.Providers;

public class FavoritenProvider : IFavoritenProvider
{
    /// <summary>
    /// Used only in GetFavoriteItemInfo, for the subtitle prefix of 2150 items.
    /// </summary>
    private readonly IStringsProvider strings;
    /// <summary>
    /// Each method creates and disposes its own context, so the entities it returns are detached
    /// and later edits to them are not saved.
    /// </summary>
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;

    /// <summary>
    /// Both services are resolved once here, and GetRequiredService throws if either is not
    /// registered.
    /// </summary>
    public FavoritenProvider(IServiceProvider services)
    {
        strings = services.GetRequiredService<IStringsProvider>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
    }

    /// <summary>
    /// No name check is made here; CollectionNameTaken answers that separately.
    /// </summary>
    public void AddCollection(RModels.FavoritesCollectionModel model)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        db.FavoritesCollections.Add(FavoritesCollection.CreateFromModel(model));
        db.SaveChanges();
    }

    public List<FavoritesCollection> GetCollections()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        return [.. db.FavoritesCollections.AsNoTracking().OrderBy(c => c.Name)];
    }

    public List<FavoritesCollection> GetCollectionsForHerkunft(int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Two queries: the distinct collection ids that hold an item for the pair, then those
        // collections. An id whose collection row is gone drops out, and no order is applied.
        int[] idCollections = [.. db.FavoritesItems.AsNoTracking().Where(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft).Select(i => i.IdCollection).Distinct()];
        return [.. db.FavoritesCollections.AsNoTracking().Where(c => idCollections.Contains(c.Id))];
    }

    public int[] GetIdCollectionsForHerkunft(int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Unlike GetCollectionsForHerkunft, this can return ids whose collection row no longer
        // exists.
        return [.. db.FavoritesItems.AsNoTracking().Where(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft).Select(i => i.IdCollection).Distinct()];
    }

    public FavoritesCollection GetCollection(int id)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Single throws when no row, or more than one row, has the id.
        return db.FavoritesCollections.AsNoTracking().Single(c => c.Id == id);
    }

    /// <summary>
    /// Keeps a collection's items only when their source row exists: code 200 joins Tops.Idsitzung,
    /// 505 joins Vorgaenge.Idtop, 2150 joins Medias with Typ "RIM" and Doktyp "AK" by Id, and 2900
    /// joins Medias with Typ "A" and Doktyp "X" by Id. Items with any other code are never
    /// returned. Union drops duplicates from the joins. The query stays bound to the caller's
    /// context, so it must be run before that context is disposed.
    /// </summary>
    private static IQueryable<FavoritesItem> GetItemsForCollectionInternal(RichDbContextBase db, int idCollection, int? typHerkunft = null)
    {
        IQueryable<FavoritesItem> itemsQuery = db.FavoritesItems.AsNoTracking().Where(f => f.IdCollection == idCollection);
        // With typHerkunft 505, only the 505 branch below can return rows.
        if (typHerkunft is int typeValue)
        {
            itemsQuery = itemsQuery.Where(f => f.TypHerkunft == typeValue);
        }

        return itemsQuery.Where(f => f.TypHerkunft == 200).Join(
                db.Tops.AsNoTracking(),
                f => f.IdHerkunft,
                t => t.Idsitzung,
                (f, t) => f).Union(itemsQuery.Where(f => f.TypHerkunft == 505).Join(
                db.Vorgaenge.AsNoTracking(),
                f => f.IdHerkunft,
                v => v.Idtop,
                (f, v) => f)).Union(itemsQuery.Where(f => f.TypHerkunft == 2150).Join(
                db.Medias.Where(m => m.Typ == "RIM" && m.Doktyp == "AK").AsNoTracking(),
                f => f.IdHerkunft,
                m => m.Id,
                (f, m) => f)).Union(itemsQuery.Where(f => f.TypHerkunft == 2900).Join(
                db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "X").AsNoTracking(),
                f => f.IdHerkunft,
                m => m.Id,
                (f, m) => f));
    }

    public List<FavoritesItem> GetItemsForCollection(int idCollection, int? typHerkunft = null)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Materialized here while the context is still open.
        return [.. GetItemsForCollectionInternal(db, idCollection, typHerkunft)];
    }

    public int GetItemsCountForCollection(int idCollection)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        return GetItemsForCollectionInternal(db, idCollection).Count();
    }

    public bool HasNotImportedObjects(int idCollection)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // True when some items of the collection cannot be resolved. For example, 5 stored items
        // of which 3 pass the joins gives 3 < 5, which is true. An item with an unsupported code
        // also counts.
        return GetItemsForCollectionInternal(db, idCollection).Count() < db.FavoritesItems.Where(f => f.IdCollection == idCollection).Count();
    }

    public bool CollectionHasItems(int idCollection)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Counts raw rows, so items that fail the joins still make this true.
        return db.FavoritesItems.Any(f => f.IdCollection == idCollection);
    }

    public FavoritesItem GetItem(int id)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        return db.FavoritesItems.AsNoTracking().Single(i => i.Id == id);
    }

    public FavoritesItem GetItem(int typHerkunft, int idHerkunft, int idCollection)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Throws unless exactly one item matches the pair in that collection.
        return db.FavoritesItems.AsNoTracking().Single(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft && i.IdCollection == idCollection);
    }

    public void RenameCollection(int id, string name, DateTime? geaendertAm)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Loaded with tracking so the changes are saved. A missing id does nothing.
        FavoritesCollection? collection = db.FavoritesCollections.SingleOrDefault(c => c.Id == id);
        if (collection != null)
        {
            collection.Name = name;
            collection.GeaendertAm = geaendertAm;
            db.SaveChanges();
        }
    }

    public void RemoveCollection(int id)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        FavoritesCollection? collection = db.FavoritesCollections.SingleOrDefault(c => c.Id == id);
        if (collection != null)
        {
            db.FavoritesCollections.Remove(collection);
            db.SaveChanges();
        }
    }

    /// <summary>
    /// Makes the stored items for one source pair match the given list. First it deletes the pair's
    /// rows in collections that are not in the list. Then, for each collection in the list, it
    /// inserts the models whose Id is not yet stored there. Example: rows in collections 1 and 2
    /// and a list for 2 and 3 removes the row in 1, keeps 2 and adds 3. An empty list removes every
    /// row of the pair. Everything is saved in one SaveChanges call.
    /// </summary>
    public void UpdateItems(List<RModels.FavoritesItemModel> items, int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();

        int[] idCollections = [.. items.GroupBy(f => f.IdCollection).Select(g => g.Key)];
        db.FavoritesItems.RemoveRange(db.FavoritesItems.Where(i => i.TypHerkunft == typHerkunft).Where(i => i.IdHerkunft == idHerkunft).Where(i => !idCollections.Contains(i.IdCollection)));
        foreach (IGrouping<int, RModels.FavoritesItemModel> group in items.GroupBy(f => f.IdCollection))
        {
            // Matches on item Id within the collection only, whatever the item's source pair.
            int[] idsExisting = [.. db.FavoritesItems.Where(i => i.IdCollection == group.Key && group.Select(g => g.Id).Contains(i.Id)).Select(i => i.Id)];
            db.FavoritesItems.AddRange(group.Where(i => !idsExisting.Contains(i.Id)).Select(i => FavoritesItem.CreateFromModel(i)));
        }

        db.SaveChanges();
    }

    public bool IsFavorite(int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // An item counts only if its collection row also exists.
        return db.FavoritesItems.Any(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft && db.FavoritesCollections.Any(c => c.Id == i.IdCollection));
    }

    public bool IsFavorite(Media media)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Throws NotImplementedException through GetTypHerkunft for media it does not support.
        return IsFavorite(GetTypHerkunft(media), GetIdHerkunft(media));
    }

    /// <summary>
    /// Returns the id that the internal query's joins expect for the media. "A"/"X" media, and
    /// "RIM"/"AK" media with TypHerkunft 100, return their own Id. Doktyp "B" media resolve through
    /// a Beratung to the Vorgang's Idtop. For Typ "A" the sibling "D"/"B" medium with the same
    /// Idherkunft is tried first, then the media's own MediaId. Anything else falls back to
    /// Idherkunft.
    /// </summary>
    public int GetIdHerkunft(Media media)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        if (media.Typ == "A" && media.Doktyp == "X" || media.Typ == "RIM" && media.Doktyp == "AK" && media.TypHerkunft == 100)
        {
            return media.Id;
        }
        else if (media.Doktyp == "B")
        {
            if (media.Typ == "A")
            {
                // SingleOrDefault throws if more than one such sibling exists.
                Media? beschluss = db.Medias.SingleOrDefault(m => m.Id > 0 && m.Typ == "D" && m.Doktyp == "B" && m.Idherkunft == media.Idherkunft);
                if (beschluss != null)
                {
                    Beratung? beratung = db.Beratungen.Include(b => b.Vorgang).SingleOrDefault(b => b.Idbeschluss == beschluss.MediaId);
                    if (beratung != null)
                    {
                        // Throws if the Vorgang has no Idtop.
                        return beratung.Vorgang.Idtop!.Value;
                    }
                }
            }

            Beratung? beratung2 = db.Beratungen.Include(b => b.Vorgang).SingleOrDefault(b => b.Idbeschluss == media.MediaId);
            if (beratung2 != null)
            {
                return beratung2.Vorgang.Idtop!.Value;
            }
        }

        return media.Idherkunft;
    }

    /// <summary>
    /// Doktyp "T" is checked before Typ, so any "T" medium gives 505 or 200 depending on whether a
    /// "D"/"T" sibling with a positive Id exists. Doktyp "B" gives 505 when a Beratung references
    /// the media, or, for Typ "A", its "D"/"B" sibling. Media that match no branch throw.
    /// </summary>
    public int GetTypHerkunft(Media media)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        if (media.Doktyp == "T")
        {
            if (db.Medias.Any(m => m.Idherkunft == media.Idherkunft && m.Id > 0 && m.Typ == "D" && m.Doktyp == "T"))
            {
                return 505;
            }

            return 200;
        }
        else if (media.Doktyp == "B" && media.Typ == "A")
        {
            Media? beschluss = db.Medias.SingleOrDefault(m => m.Id > 0 && m.Typ == "D" && m.Doktyp == "B" && m.Idherkunft == media.Idherkunft);
            if ((beschluss != null && db.Beratungen.Any(b => b.Idbeschluss == beschluss.MediaId)) || db.Beratungen.Any(b => b.Idbeschluss == media.MediaId))
            {
                return 505;
            }

            return 200;
        }
        else if (media.Doktyp == "B" && media.Typ == "D")
        {
            if (db.Beratungen.Any(b => b.Idbeschluss == media.MediaId))
            {
                return 505;
            }

            return 200;
        }
        else if (media.Typ == "A" && media.Doktyp == "X")
        {
            return 2900;
        }
        else if (media.Typ == "RIM" && media.Doktyp == "AK")
        {
            // Example: a "RIM"/"AK" medium with TypHerkunft 100 gives 2150, and GetIdHerkunft then
            // returns its own Id.
            return media.TypHerkunft switch
            {
                100 => 2150,
                200 => 200,
                _ => 505,
            };
        }

        throw new NotImplementedException("Nur Vorlagen, Beschlüsse, deren Anlagen, sowie News und Akten werden unterstützt");
    }

    public string GetFavoriteName(int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();

        // Uses the same lookups as the internal query's joins. An unknown code or a missing row
        // gives an empty string, and duplicate rows make SingleOrDefault throw.
        return typHerkunft switch
        {
            200 => db.Tops.AsNoTracking().SingleOrDefault(t => t.Idsitzung == idHerkunft)?.Bezeichnung ?? string.Empty,
            505 => db.Vorgaenge.AsNoTracking().SingleOrDefault(v => v.Idtop == idHerkunft)?.Betreff ?? string.Empty,
            2150 => db.Medias.AsNoTracking().SingleOrDefault(m => m.Typ == "RIM" && m.Id == idHerkunft && m.Doktyp == "AK")?.Name ?? string.Empty,
            2900 => db.Medias.AsNoTracking().SingleOrDefault(m => m.Typ == "A" && m.Id == idHerkunft && m.Doktyp == "X")?.Name ?? string.Empty,
            _ => string.Empty,
        };
    }

    public string GetFavoriteItemInfo(int typHerkunft, int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        switch (typHerkunft)
        {
            case 200:
                {
                    Top? top = db.Tops.AsNoTracking().SingleOrDefault(t => t.Idsitzung == idHerkunft);
                    if (top != null)
                    {
                        Termin? termin = db.Termine.AsNoTracking().SingleOrDefault(t => t.Id == top.Idtermin);
                        if (termin != null)
                        {
                            // In the format the backslash escapes h, so "Uhr" is printed literally
                            // after the time instead of h being read as an hour.
                            return $"{termin.GesamteUebersicht}, {termin.Beginn:dd.MM.yyyy HH:mm U\\hr}";
                        }
                    }

                    break;
                }

            case 505:
                {
                    Vorgang? vorgang508 = db.Vorgaenge.AsNoTracking().Include(v => v.Vorlage).SingleOrDefault(v => v.Idtop == idHerkunft);
                    if (vorgang508 != null)
                    {
                        // The Vorlage number is preferred, then the Vorgang's own Nummer, then
                        // empty.
                        return $"{vorgang508.Typ} {vorgang508.Vorlage?.Nummer ?? vorgang508.Nummer ?? string.Empty}";
                    }

                    break;
                }

            case 2150:
                {
                    Media? akte = db.Medias.AsNoTracking().SingleOrDefault(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.Id == idHerkunft);
                    if (akte != null)
                    {
                        // The Akte's Idherkunft is taken as the id of the Termin.
                        Termin? termin = db.Termine.AsNoTracking().SingleOrDefault(t => t.Id == akte.Idherkunft);
                        if (termin != null)
                        {
                            return $"{strings.GetString("FavoritesItemsAkteZumTerminSubtitle")}: {termin.GesamteUebersicht}, {termin.Beginn:dd.MM.yyyy HH:mm U\\hr}";
                        }
                    }

                    break;
                }

            case 2900:
                {
                    int? idHerkunftMedia = db.Medias.AsNoTracking().SingleOrDefault(m => m.Id == idHerkunft && m.Typ == "A" && m.Doktyp == "X")?.Idherkunft;
                    if (idHerkunftMedia.HasValue)
                    {
                        NewsItem? news = db.NewsItems.AsNoTracking().Include(n => n.Kategorien).SingleOrDefault(n => n.Id == idHerkunftMedia);
                        if (news != null)
                        {
                            // For example, categories "A" and "B" with subject S give "A, B: S".
                            return $"{string.Join(", ", news.Kategorien.Select(k => k.Bezeichnung))}: {news.Betreff}";
                        }
                    }

                    break;
                }
        }

        return string.Empty;
    }

    public bool CollectionNameTaken(string name)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        return db.FavoritesCollections.Any(c => c.Name == name);
    }

    public EFontAwesomeIcon GetAkteIcon(int idHerkunft)
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        string? akteDateiname = db.Medias.SingleOrDefault(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.Id == idHerkunft)?.Dateiname;
        if (akteDateiname != null)
        {
            // Takes the text after the last dot: "bericht.pdf" gives "pdf". A name without a dot
            // is used whole.
            string extension = akteDateiname.Split('.').Last();
            return CommonAkteComands.GetExtensionIcon(extension);
        }

        // Fallback when no matching media row exists or its Dateiname is null.
        return EFontAwesomeIcon.Solid_Scroll;
    }

    public bool HasFavorites()
    {
        using RichDbContextBase db = dbFactory.CreateDbContext();
        // Also true when only orphaned items remain.
        return db.FavoritesCollections.Any() || db.FavoritesItems.Any();
    }
}
