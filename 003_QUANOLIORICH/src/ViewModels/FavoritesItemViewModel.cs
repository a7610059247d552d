/*
 * Wraps one favorites entry for display, deriving its icon, name and info text from the entry's
 * TypHerkunft and IdHerkunft through the favorites provider. Each read queries the provider again,
 * and the class raises no change notifications of its own.
 */
using QUANOLIO_RICH.Providers;
using CommunityToolkit.Mvvm.ComponentModel;
using FontAwesome6;
using Microsoft.Extensions.DependencyInjection;
using System;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.ViewModels {
    public class FavoritesItemViewModel : ObservableObject {
        private readonly IFavoritenProvider favoritenProvider;

        public FavoritesItem Item { get; set; }

        public EFontAwesomeIcon Icon {
            get {
                // Fixed type codes map to fixed icons; only code 2150 asks the provider, passing
                // IdHerkunft, and any unlisted code falls back to the table icon.
                return Item.TypHerkunft switch {
                    200 or 505 => EFontAwesomeIcon.Solid_Folder,
                    2150 => favoritenProvider.GetAkteIcon(Item.IdHerkunft), // Akten
                    2900 => EFontAwesomeIcon.Solid_Handshake,
                    _ => EFontAwesomeIcon.Solid_Table, // all other types
                };
            }
        }
        public string Name {
            get {
                return favoritenProvider.GetFavoriteName(Item.TypHerkunft, Item.IdHerkunft);
            }
        }
        public string ItemInfo {
            get {
                return favoritenProvider.GetFavoriteItemInfo(Item.TypHerkunft, Item.IdHerkunft);
            }
        }

        public FavoritesItemViewModel(IServiceProvider services, FavoritesItem item) {
            Item = item;
            favoritenProvider = services.GetRequiredService<IFavoritenProvider>();
        }
    }
}
