/*
 * Declares storage and lookup for favorite collections and their items, with each favorite target
 * identified by a typHerkunft and idHerkunft pair. Collections are read, added, renamed and
 * removed by id. Items are read per collection, by item id or by pair. Overloads that take a Media
 * sit beside the pair-based ones.
 */
using System;
using System.Collections.Generic;
using LibData.classes.dao;
using LibData.classes.Providers;
using RimHttpClient.Models;
using FontAwesome6;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers;

public interface IFavoritenProvider
{
    List<FavoritesCollection> GetCollections();
    List<FavoritesCollection> GetCollectionsForHerkunft(int typHerkunft, int idHerkunft);
    int[] GetIdCollectionsForHerkunft(int typHerkunft, int idHerkunft);

    FavoritesCollection GetCollection(int id);

    /// <summary>
    /// typHerkunft is optional and is null when omitted.
    /// </summary>
    List<FavoritesItem> GetItemsForCollection(int idCollection, int? typHerkunft = null);

    int GetItemsCountForCollection(int idCollection);
    bool HasNotImportedObjects(int idCollection);
    bool CollectionHasItems(int idCollection);

    FavoritesItem GetItem(int id);

    /// <summary>
    /// Finds an item by its target pair inside one collection, whereas GetItem(int) uses the item's
    /// own id.
    /// </summary>
    FavoritesItem GetItem(int typHerkunft, int idHerkunft, int idCollection);
    void AddCollection(FavoritesCollectionModel model);

    /// <summary>
    /// geaendertAm is nullable, so a rename can be requested without a value for it.
    /// </summary>
    void RenameCollection(int id, string name, DateTime? geaendertAm);
    void RemoveCollection(int id);

    /// <summary>
    /// Takes a whole list of item models for a single target pair in one call.
    /// </summary>
    void UpdateItems(List<FavoritesItemModel> items, int typHerkunft, int idHerkunft);

    bool IsFavorite(int typHerkunft, int idHerkunft);
    bool IsFavorite(Media media);

    /// <summary>
    /// GetIdHerkunft and GetTypHerkunft return the pair the pair-based members take, so a caller
    /// can go from a Media to those overloads.
    /// </summary>
    int GetIdHerkunft(Media media);
    int GetTypHerkunft(Media media);

    string GetFavoriteName(int typHerkunft, int idHerkunft);
    string GetFavoriteItemInfo(int typHerkunft, int idHerkunft);
    
    bool CollectionNameTaken(string name);

    EFontAwesomeIcon GetAkteIcon(int idHerkunft);
}
