/*
 * Stores favorite collections and the favorite items filed in them, and looks them up; each item
 * points at a source object through a (TypHerkunft, IdHerkunft) pair. Each method that touches the
 * database creates its own context from the injected provider and disposes it before returning, so
 * no entities or state carry over between calls. The private GetItemsForCollection query keeps
 * only items whose source row exists among tops, processes or certain media, and the listing,
 * counting and HasNotImportedObjects methods all build on it. GetTypHerkunft and GetIdHerkunft
 * turn a Media into the pair that IsFavorite and the item lookups expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.zendeNo.DAO;
using LibData.Tools;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.classes.Providers
{
    public class FavoritenProvider : IFavoritenProvider
    {
        /// <summary>
        /// Context factory; every call to CreateContext yields a fresh context, and each method
        /// here wraps that context in a using block.
        /// </summary>
        private readonly ZendeNoDbContextProvider DbContextProvider;
        /// <summary>
        /// Used only to fetch the localized prefix for the Vorlage subtitle in GetFavoriteItemInfo.
        /// </summary>
        private readonly IStringsAdapter Strings;

        public FavoritenProvider(ZendeNoDbContextProvider dbContextProvider, IStringsAdapter strings)
        {
            DbContextProvider = dbContextProvider;
            Strings = strings;
        }

        /// <summary>
        /// Builds the entity from the model and saves it at once; duplicate names are not checked
        /// here, and CollectionNameTaken is the separate check for that.
        /// </summary>
        public void AddCollection(FavoritesCollectionModel model)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                db.Collections.Add(new FavoritesCollection(model));

                db.SaveChanges();
            }
        }

        public List<FavoritesCollection> GetCollections()
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Results are detached and sorted by Name.
                return db.Collections.AsNoTracking().OrderBy(c => c.Name).ToList();
            }
        }

        /// <summary>
        /// Runs two queries: first the distinct collection ids that hold this source, then the
        /// collections with those ids (Contains becomes an IN filter). Ids with no matching
        /// collection row simply produce nothing, and the result order is not fixed.
        /// </summary>
        public List<FavoritesCollection> GetCollectionsForHerkunft(int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                int[] idCollections = db.Favorites.AsNoTracking()
                    .Where(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft)
                    .Select(i => i.IdCollection).Distinct()
                    .ToArray();

                return db.Collections.AsNoTracking().Where(c => idCollections.Contains(c.Id)).ToList();
            }
        }

        /// <summary>
        /// Same first step as GetCollectionsForHerkunft, but returns only the ids without loading
        /// the collections.
        /// </summary>
        public int[] GetIdCollectionsForHerkunft(int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                return db.Favorites.AsNoTracking()
                    .Where(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft)
                    .Select(i => i.IdCollection).Distinct()
                    .ToArray();
            }
        }

        public FavoritesCollection GetCollection(int id)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Returns null when no collection has the id, and throws if more than one does.
                return db.Collections.AsNoTracking().SingleOrDefault(c => c.Id == id);
            }
        }

        /// <summary>
        /// Composes a deferred query and does not execute it; the caller must run it before
        /// disposing db. After the collection filter and the optional type filter, four branches
        /// each join one source kind to its table, so a favorite survives only if its source row is
        /// present. Items with any other TypHerkunft drop out entirely.
        /// </summary>
        private IQueryable<FavoritesItem> GetItemsForCollection(RichDbContextBase db, int idCollection, int? typHerkunft = null)
        {
            IQueryable<FavoritesItem> favorites = db.Favorites.AsNoTracking().Where(f => f.IdCollection == idCollection);
            // A null typHerkunft means that all four source kinds are kept.
            if (typHerkunft != null)
            {
                favorites = favorites.Where(f => f.TypHerkunft == typHerkunft);
            }

            // Tops match on Idsitzung and Vorgaenge on Idtop; the two media branches match on
            // Media.Id but only among RIM/AK and A/X rows. Union merges the branches and removes
            // duplicate rows, for example a favorite that a join produced twice.
            return favorites.Where(f => f.TypHerkunft == FavoritesItem.TypHerkunftTop).Join(db.Tops.AsNoTracking(),
                    f => f.IdHerkunft,
                    t => t.Idsitzung,
                    (f, t) => f)
                .Union(favorites.Where(f => f.TypHerkunft == FavoritesItem.TypHerkunftVorgang).Join(
                    db.Vorgaenge.AsNoTracking(),
                    f => f.IdHerkunft,
                    v => v.Idtop,
                    (f, v) => f))
                .Union(favorites.Where(f => f.TypHerkunft == FavoritesItem.TypHerkunftVorlage).Join(
                    db.Medias.AsNoTracking().Where(m => m.Typ == Media.TYPE_RIM && m.Doktyp == "AK"),
                    f => f.IdHerkunft,
                    m => m.Id,
                    (f, m) => f))
                .Union(favorites.Where(f => f.TypHerkunft == FavoritesItem.TypHerkunftBeschlussanlage).Join(
                    db.Medias.AsNoTracking().Where(m => m.Typ == Media.TYPE_A && m.Doktyp == "X"),
                    f => f.IdHerkunft,
                    m => m.Id,
                    (f, m) => f));
        }

        /// <summary>
        /// ToList runs the query while the context is still open; returning the IQueryable instead
        /// would fail once the using block disposes the context.
        /// </summary>
        public List<FavoritesItem> GetItemsForCollection(int idCollection, int? typHerkunft = null)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                return GetItemsForCollection(db, idCollection, typHerkunft).ToList();
            }
        }

        public int GetItemsCountForCollection(int idCollection)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // The count is computed by the database and covers only items whose source exists.
                return GetItemsForCollection(db, idCollection).Count();
            }
        }

        public bool HasNotImportedObjects(int idCollection)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Compares resolvable items against all raw favorites in the collection. Example:
                // five favorites, of which three have a matching top, process or media row, gives
                // 3 < 5, so true.
                return GetItemsForCollection(db, idCollection).Count() < db.Favorites.Where(f => f.IdCollection == idCollection).Count();
            }
        }

        public bool CollectionHasItems(int idCollection)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Counts raw favorites, so unlike GetItemsCountForCollection it is true even when
                // none of the sources exist.
                return db.Favorites.Any(f => f.IdCollection == idCollection);
            }
        }

        public FavoritesItem GetItem(int id)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                return db.Favorites.AsNoTracking().SingleOrDefault(i => i.Id == id);
            }
        }

        public FavoritesItem GetItem(int typHerkunft, int idHerkunft, int idCollection)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Throws if more than one row matches the source and collection.
                return db.Favorites.AsNoTracking()
                    .SingleOrDefault(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft && i.IdCollection == idCollection);
            }
        }

        public void RenameCollection(int id, string name, DateTime? geaendertAm)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Loaded with tracking so that SaveChanges detects the changed properties; an
                // unknown id does nothing.
                FavoritesCollection collectionTarget = db.Collections.SingleOrDefault(c => c.Id == id);
                if (collectionTarget != null)
                {
                    collectionTarget.Name = name;
                    collectionTarget.GeaendertAm = geaendertAm;
                    db.SaveChanges();
                }
            }
        }

        public void RemoveCollection(int id)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // An unknown id does nothing; nothing is saved in that case.
                FavoritesCollection collectionTarget = db.Collections.SingleOrDefault(c => c.Id == id);
                if (collectionTarget != null)
                {
                    db.Collections.Remove(collectionTarget);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Makes the stored favorites of one source match the given list. First it deletes this
        /// source's favorites in collections absent from the list, then per collection it adds the
        /// models whose Id is not yet stored there. An empty list deletes every favorite of the
        /// source and adds nothing. Rows that already exist are left unchanged.
        /// </summary>
        public void UpdateItems(List<FavoritesItemModel> items, int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // Distinct collection ids named in the list; only these collections keep favorites
                // of this source.
                int[] idCollections = items.GroupBy(f => f.IdCollection)
                    .Select(g => g.Key)
                    .ToArray();

                db.Favorites.RemoveRange(db.Favorites
                    .Where(i => i.TypHerkunft == typHerkunft && i.IdHerkunft == idHerkunft && !idCollections.Contains(i.IdCollection)));

                foreach (IGrouping<int, FavoritesItemModel> group in items.GroupBy(f => f.IdCollection))
                {
                    // Example: a group holds models with ids 12 and 15 and row 12 already exists
                    // in that collection, so only model 15 is added.
                    int[] idsExisting = db.Favorites.Where(i => i.IdCollection == group.Key && group.Select(g => g.Id).Contains(i.Id))
                        .Select(i => i.Id).ToArray();

                    db.Favorites.AddRange(group.Where(i => !idsExisting.Contains(i.Id)).Select(i => new FavoritesItem(i)));
                }

                // A single SaveChanges commits the removals and the additions together.
                db.SaveChanges();
            }
        }

        public bool IsFavorite(int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // The collection must still exist, so favorites whose collection row is gone do
                // not count.
                return db.Favorites.Any(i => i.IdHerkunft == idHerkunft && i.TypHerkunft == typHerkunft && db.Collections.Any(c => c.Id == i.IdCollection));
            }
        }

        public bool IsFavorite(Media media)
        {
            // Throws NotImplementedException for media that GetTypHerkunft does not support.
            return IsFavorite(GetTypHerkunft(media), GetIdHerkunft(media));
        }

        public int GetIdHerkunft(Media media)
        {
            // For Vorlage-origin AK media and for X media the media row is itself the source,
            // which matches the joins on Media.Id in GetItemsForCollection; other media use their
            // Idherkunft.
            if ((media.Doktyp == "AK" && media.TypHerkunft == Media.TYP_HERKUNFT_VORLAGE) || media.Doktyp == "X")
            {
                return media.Id;
            }

            return media.Idherkunft;
        }

        /// <summary>
        /// The order of checks matters: B or T document types are tested first whatever their Typ,
        /// then A/X, then RIM/AK; any other media throws.
        /// </summary>
        public int GetTypHerkunft(Media media)
        {
            if (new[] { "B", "T" }.Contains(media.Doktyp))
            {
                using (RichDbContextBase db = DbContextProvider.CreateContext())
                {
                    // Opens a context only for the B/T case: a positive-id TYPE_D media with
                    // Doktyp T that shares the Idherkunft makes it a Vorgang, otherwise it is a
                    // Top.
                    if (db.Medias.Any(m => m.Idherkunft == media.Idherkunft && m.Id > 0 && m.Typ == Media.TYPE_D && m.Doktyp == "T"))
                    {
                        return FavoritesItem.TypHerkunftVorgang;
                    }

                    return FavoritesItem.TypHerkunftTop;
                }
            }

            if (media.Typ == Media.TYPE_A && media.Doktyp == "X")
            {
                return FavoritesItem.TypHerkunftBeschlussanlage;
            }

            if (media is
                {
                    Typ: Media.TYPE_RIM,
                    Doktyp: "AK"
                })
            {
                // Any RIM/AK origin other than Vorlage or Top maps to Vorgang.
                return media.TypHerkunft switch
                {
                    Media.TYP_HERKUNFT_VORLAGE => FavoritesItem.TypHerkunftVorlage,
                    Media.TYP_HERKUNFT_TOP => FavoritesItem.TypHerkunftTop,
                    _ => FavoritesItem.TypHerkunftVorgang
                };
            }

            throw new NotImplementedException("Nur Vorlagen, Beschlüsse, deren Anlagen, sowie News und Akten werden unterstützt");
        }

        /// <summary>
        /// Returns an empty string for a missing source row or an unknown type.
        /// </summary>
        public string GetFavoriteName(int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                switch (typHerkunft)
                {
                    case FavoritesItem.TypHerkunftTop:
                        return db.Tops.AsNoTracking().SingleOrDefault(t => t.Idsitzung == idHerkunft)?.Bezeichnung ??
                               string.Empty;
                    case FavoritesItem.TypHerkunftVorgang:
                        Vorgang vorgang = db.Vorgaenge.AsNoTracking().SingleOrDefault(v => v.Idtop == idHerkunft);
                        if (vorgang != null)
                        {
                            return vorgang.Betreff;
                        }
                        // A missing Vorgang falls out of the switch and reaches the empty-string
                        // return.
                        break;
                    case FavoritesItem.TypHerkunftVorlage:
                        return db.Medias.AsNoTracking().SingleOrDefault(m =>
                                m.Typ == Media.TYPE_RIM && m.Id == idHerkunft && m.Doktyp == "AK")
                               ?.Name ??
                               string.Empty;
                    case FavoritesItem.TypHerkunftBeschlussanlage:
                        return db.Medias.AsNoTracking().SingleOrDefault(m =>
                                m.Typ == Media.TYPE_A && m.Id == idHerkunft && m.Doktyp == "X")
                               ?.Name ??
                               string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the subtitle text for an item; every case needs a second lookup, and if either
        /// lookup finds nothing it returns an empty string.
        /// </summary>
        public string GetFavoriteItemInfo(int typHerkunft, int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                switch (typHerkunft)
                {
                    case FavoritesItem.TypHerkunftTop:
                        Top top = db.Tops.AsNoTracking().SingleOrDefault(t => t.Idsitzung == idHerkunft);
                        if (top != null)
                        {
                            Termin termin = db.Termine.AsNoTracking().SingleOrDefault(t => t.Id == top.Idtermin);
                            if (termin != null)
                            {
                                // Beginn is shown as day.month.year hours:minutes followed by the
                                // literal word Uhr.
                                return $"{termin.GesamteUebersicht}, {termin.Beginn:dd.MM.yyyy HH:mm 'Uhr'}";
                            }
                        }
                        break;

                    case FavoritesItem.TypHerkunftVorgang:
                        Vorgang vorgang = db.Vorgaenge.Include(v => v.Vorlage).AsNoTracking().SingleOrDefault(v => v.Idtop == idHerkunft);
                        if (vorgang != null)
                        {
                            // The number comes from the linked Vorlage if there is one, else from
                            // the Vorgang itself, else it is empty.
                            string nummer = vorgang.Vorlage?.Nummer ?? vorgang.Nummer ?? string.Empty;
                            return $"{vorgang.Typ} {nummer}";
                        }
                        break;

                    case FavoritesItem.TypHerkunftVorlage:
                        Media akte = db.Medias.AsNoTracking().SingleOrDefault(m =>
                            m.Typ == Media.TYPE_RIM && m.Doktyp == "AK" && m.Id == idHerkunft);
                        if (akte != null)
                        {
                            // The Akte's Idherkunft is used as the Termin id.
                            Termin akteTermin = db.Termine.AsNoTracking().SingleOrDefault(t => t.Id == akte.Idherkunft);
                            if (akteTermin != null)
                            {
                                return $"{Strings.GetString("FavoritesItemsAkteZumTerminSubtitle")}: {akteTermin.GesamteUebersicht}, {akteTermin.Beginn:dd.MM.yyyy HH:mm 'Uhr'}";
                            }
                        }
                        break;

                    case FavoritesItem.TypHerkunftBeschlussanlage:
                        // The attachment's Idherkunft is used as the NewsItem id; Kategorie is
                        // included below because its Bezeichnung is read.
                        int? idHerkunftMedia = db.Medias.AsNoTracking()
                            .SingleOrDefault(m => m.Id == idHerkunft && m.Typ == Media.TYPE_A && m.Doktyp == "X")
                            ?.Idherkunft;
                        if (idHerkunftMedia.HasValue)
                        {
                            NewsItem newsItem = db.NewsItems.AsNoTracking().Include(n => n.Kategorie)
                                .SingleOrDefault(n => n.Id == idHerkunftMedia.GetValueOrDefault());
                            if (newsItem != null)
                            {
                                return $"{newsItem.Kategorie.Bezeichnung}: {newsItem.Betreff}";
                            }
                        }
                        break;
                }

                return string.Empty;
            }
        }

        public bool CollectionNameTaken(string name)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                // True if any collection has exactly this name.
                return db.Collections.Any(c => c.Name == name);
            }
        }

        /// <summary>
        /// Picks an icon from the file extension of the RIM/AK media, and uses the generic file
        /// icon when there is no such row or it has no file name.
        /// </summary>
        public FontAwesome6.EFontAwesomeIcon GetAkteIcon(int idHerkunft)
        {
            using (RichDbContextBase db = DbContextProvider.CreateContext())
            {
                string filename = db.Medias.SingleOrDefault(m => m.Typ == Media.TYPE_RIM && m.Doktyp == "AK" && m.Id == idHerkunft)
                    ?.Dateiname;
                return filename != null
                    ? CommonAkteComands.GetExtensionIcon(filename.GetExtension())
                    : FontAwesome6.EFontAwesomeIcon.Regular_File;
            }
        }
    }
}
