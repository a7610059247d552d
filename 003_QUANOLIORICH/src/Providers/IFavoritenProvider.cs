/*
 * Declares access to favorite collections and their items. An item points at an object through a
 * typHerkunft and idHerkunft pair. Collections are addressed by int id, and items either by their
 * own id or by that pair plus a collection id. GetTypHerkunft and GetIdHerkunft map a Media record
 * to the same pair, which is why IsFavorite has one overload for each form.
 */
using System;
using FontAwesome6;
using RimHttpClient.Models;
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    public interface IFavoritenProvider
    {
        List<FavoritesCollection> GetCollections();
        List<FavoritesCollection> GetCollectionsForHerkunft(int typHerkunft, int idHerkunft);
        int[] GetIdCollectionsForHerkunft(int typHerkunft, int idHerkunft);
        FavoritesCollection GetCollection(int id);
        /// <summary>
        /// typHerkunft defaults to null, so it may be left out.
        /// </summary>
        List<FavoritesItem> GetItemsForCollection(int idCollection, int? typHerkunft = null);
        int GetItemsCountForCollection(int idCollection);
        bool HasNotImportedObjects(int idCollection);
        bool CollectionHasItems(int idCollection);
        FavoritesItem GetItem(int id);
        FavoritesItem GetItem(int typHerkunft, int idHerkunft, int idCollection);
        void AddCollection(FavoritesCollectionModel model);
        void RenameCollection(int id, string name, DateTime? geaendertAm);
        void RemoveCollection(int id);
        /// <summary>
        /// Takes a whole list of item models together with one typHerkunft and idHerkunft pair.
        /// </summary>
        void UpdateItems(List<FavoritesItemModel> items, int typHerkunft, int idHerkunft);
        bool IsFavorite(int typHerkunft, int idHerkunft);
        bool IsFavorite(Media media);
        int GetIdHerkunft(Media media);
        int GetTypHerkunft(Media media);
        string GetFavoriteName(int typHerkunft, int idHerkunft);
        string GetFavoriteItemInfo(int typHerkunft, int idHerkunft);
        bool CollectionNameTaken(string name);
        EFontAwesomeIcon GetAkteIcon(int idHerkunft);
        bool HasFavorites();
    }
}
