/*
 * Backs one favorites collection in a list: it shows the collection's name and item count,
 * switches between a display layout and a rename layout, and renames the collection on the server
 * and in the local favorites store. The count and has-items values are not cached, so every read
 * queries the favorites provider again, and any FavoriteChangeMessage makes bindings re-read them.
 * Renaming runs in order: ToggleRenameMode(true) fills NewName, the user edits it, then
 * RenameCollection checks it, calls the server and applies the server's reply.
 */
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.ViewModels {
    public partial class FavoritesCollectionViewModel : ObservableObject {
        private readonly IFavoritenProvider favoritenProvider;
        private readonly IRimHttpClient rimHttpClient;
        private readonly IMessageBoxService messageBoxService;
        private readonly IStringsProvider strings;
        private readonly Serilog.ILogger logger;
        private readonly IDispatcherService dispatcherService;
        private readonly IMessenger messenger;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CollectionOptionsVisibility))]
        [NotifyPropertyChangedFor(nameof(CollectionRenameVisibility))]
        private FavoritesCollection collection;
        [ObservableProperty] private bool isChecked;

        public string CollectionName { get { return Collection.Name; } }
        /// <summary>
        /// Only a count of exactly 1 uses the singular text, so 0 and anything above 1 are plural;
        /// 3 items give "(3 " plus the CommonObjects text plus ")".
        /// </summary>
        public string CollectionSizeString {
            get {
                int size = favoritenProvider.GetItemsCountForCollection(Collection.Id);
                if (size == 1) {
                    return $"({size} {strings.GetString("CommonObject")})";
                }
                return $"({size} {strings.GetString("CommonObjects")})";
            }
        }
        public bool CollectionHasItems { get { return favoritenProvider.CollectionHasItems(Collection.Id); } }
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CollectionOptionsVisibility))]
        [NotifyPropertyChangedFor(nameof(CollectionRenameVisibility))]
        private bool renameMode = false;
        /// <summary>
        /// RenameMode drives both visibility properties in opposite directions, so exactly one of
        /// the options area and the rename area is visible at a time.
        /// </summary>
        public Visibility CollectionOptionsVisibility {
            get {
                if (RenameMode) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }
        public Visibility CollectionRenameVisibility {
            get {
                if (!RenameMode) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Handles every FavoriteChangeMessage, whichever collection it concerns, by making
        /// bindings re-read the size text and has-items flag from the provider.
        /// </summary>
        private void Broadcaster_ChangeFavorite(object reciever, FavoriteChangeMessage message) {
            OnPropertyChanged(nameof(CollectionSizeString));
            OnPropertyChanged(nameof(CollectionHasItems));
        }

        public FavoritesCollectionViewModel(IServiceProvider services, FavoritesCollection collection, bool isChecked) {
            favoritenProvider = services.GetRequiredService<IFavoritenProvider>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            messageBoxService = services.GetRequiredService<IMessageBoxService>();
            strings = services.GetRequiredService<IStringsProvider>();
            logger = services.GetRequiredService<Serilog.ILogger>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            messenger = services.GetRequiredService<IMessenger>();

            messenger.Register<FavoriteChangeMessage>(this, Broadcaster_ChangeFavorite);

            Collection = collection;
            IsChecked = isChecked;
        }

        #region Rename Collection

        [ObservableProperty] private string newName = string.Empty;

        [RelayCommand]
        private void ToggleRenameMode(bool? enableRename) {
            // Entering rename mode pre-fills the edit box with the current name, and leaving it
            // clears the box.
            if (enableRename.Value) {
                NewName = Collection.Name;
            } else {
                NewName = string.Empty;
            }
            RenameMode = enableRename.Value;
        }

        [RelayCommand]
        private Task RenameCollection() {
            // The returned task ends when the rename finishes, so the command stays disabled
            // until then.
            return Task.Run(async () => {
                // Both checks run before any server call and stop the rename with an error box;
                // message boxes go through the dispatcher because this body runs on a thread-pool
                // thread.
                if (string.IsNullOrEmpty(NewName)) {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("FavoritesNameEmpty"), strings.GetString("Error"))
                    );
                    return;
                }
                if (favoritenProvider.CollectionNameTaken(NewName)) {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("FavoritesNameTaken"), strings.GetString("Error"))
                    );
                    return;
                }
                try {
                    // The server's reply, not NewName, is what gets stored: its id, name and
                    // changed date go to the provider and onto the in-memory Collection.
                    var updatedCollection = await rimHttpClient.PatchFavoriteCollection(Collection.Id, NewName);
                    favoritenProvider.RenameCollection(
                        updatedCollection.Id,
                        updatedCollection.Name,
                        updatedCollection.GeaendertAm
                    );
                    Collection.Name = updatedCollection.Name;
                    Collection.GeaendertAm = updatedCollection.GeaendertAm;
                    NewName = string.Empty;
                    RenameMode = false;
                    // Collection is changed in place, so its generated setter never fires; this
                    // raises the change by hand.
                    OnPropertyChanged(nameof(Collection));
                } catch (RimHttpClient.Exceptions.RimException ex) {
                    logger.Debug(ex, "Fehler beim Umbenennen einer Collection.");
                    dispatcherService.Invoke(() => {
                        messageBoxService.ShowMessage(ex.ResponseModel?.FailureReason ?? strings.GetString("AlertNoConnectionToServer"), strings.GetString("Error"));
                    });
                } catch (HttpRequestException e) {
                    logger.Debug(e, "Fehler beim Umbenennen einer Collection");
                    dispatcherService.Invoke(() => {
                        messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServer2"), strings.GetString("Error"));
                    });
                }
            });
        }

        #endregion
    }
}
