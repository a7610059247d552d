/*
 * Wraps one news media item for display, exposing its name, favorite state, whether it can be
 * opened, and a combined notes icon. The constructor resolves its services, computes the notes
 * icon once, and then subscribes to messenger broadcasts. Channel and message broadcasts for this
 * media recompute the icon, while favorite and media-loaded broadcasts re-raise property changes
 * so bindings re-read live values. Commands hand the media to the media commands or send
 * tab-opening messages. Dispose unregisters the instance from the messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Controls;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using NoteIcon = QUANOLIO_RICH.Controls.NotizIcon;

namespace QUANOLIO_RICH.ViewModels
{
    public partial class NewsMediaproxy : ObservableObject, IDisposable
    {
        #region Instance fields

    // Dependencies
    private readonly IChatProvider chatProvider;
    private readonly IUserSettingsProvider userSettings;
    private readonly IMessenger messenger;
    private readonly IFavoritenProvider favoritenProvider;
    private readonly IDocumentsProvider documentsProvider;
    private readonly IAnnotationProvider annotationProvider;
    private readonly IMediaCommands mediaCommands;
    private readonly ILogger logger;

    // Data
    private readonly Media media;

    // Notes
    [ObservableProperty] private NoteIcon notizIcon;

    #endregion

        #region Constructor

        /// <summary>
        /// Every service must be registered, because GetRequiredService throws otherwise. The media
        /// is stored before LoadNotizen runs, since the icon lookup reads media.Id.
        /// </summary>
        public NewsMediaproxy(IServiceProvider services, Media media)
        {
            // Get dependencies
            chatProvider = services.GetRequiredService<IChatProvider>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            favoritenProvider = services.GetRequiredService<IFavoritenProvider>();
            documentsProvider = services.GetRequiredService<IDocumentsProvider>();
            annotationProvider = services.GetRequiredService<IAnnotationProvider>();
            mediaCommands = services.GetRequiredService<IMediaCommands>();
            logger = services.GetRequiredService<ILogger>();

            // Store data
            this.media = media;
            
            // Load notes icon
            LoadNotizen();

            // Register for messages
            messenger.Register<ChannelUpdateMessage>(this, OnChannelUpdateMessage);
            messenger.Register<MessageUpdateMessage>(this, OnMessageUpdateMessage);
            messenger.Register<FavoriteChangeMessage>(this, OnFavoriteChangeMessage);
            messenger.Register<MediaLoadedMessage>(this, OnMediaLoadedMessage);
        }

        #endregion

        #region Message listeners

        /// <summary>
        /// Only a channel whose origin type is News and whose origin id equals this media's id
        /// triggers a reload, so broadcasts for other items are ignored.
        /// </summary>
        void OnChannelUpdateMessage(object reciever, ChannelUpdateMessage message) 
        {
            // Update notes if a chanel was created
            if (message.Value.TypHerkunft == (int)ChatHerkunftsType.News &&
                message.Value.IdHerkunft == media.Id)
            {
                LoadNotizen();
            }
        }

        /// <summary>
        /// Uses the same origin filter as the channel listener. The catch swallows exceptions
        /// raised while reading the message as well as any from the reload.
        /// </summary>
        void OnMessageUpdateMessage(object reciever, MessageUpdateMessage message) 
        {
            // Message updated?
            try
            {
                if (message.Value.TypHerkunft == (int)ChatHerkunftsType.News &&
                    message.Value.IdHerkunft == media.Id)
                {
                    LoadNotizen();
                }
            }
            catch
            {
                // Continue on error
            }
        }

        /// <summary>
        /// Raised for any loaded media, not only this one, so that bindings re-evaluate
        /// CanOpenDocument after documents may have changed.
        /// </summary>
        void OnMediaLoadedMessage(object reciever, MediaLoadedMessage message)
        {
            OnPropertyChanged(nameof(CanOpenDocument));
        }
        
        /// <summary>
        /// IsFavorite is not cached, so raising the change makes bindings query the favorites
        /// provider again.
        /// </summary>
        void OnFavoriteChangeMessage(object reciever, FavoriteChangeMessage message)
        {
            // Update if this news is affected
            if (message.TypHerkunft == (int)FavoritenType.NewsMedien &&
                message.IdHerkunft == media.Id)
            {
                OnPropertyChanged(nameof(IsFavorite));
            }
        }

        #endregion

        #region Notes and favorites methods

        /// <summary>
        /// Builds the icon by adding NoteIcon values. For example, a non-private channel with
        /// messages plus existing annotations gives Channel + Annotation. When chat is disabled it
        /// returns before assigning anything, so NotizIcon keeps its previous value.
        /// </summary>
        void LoadNotizen()
        {
            try
            {
                // Load counters
                int icon = 0;

                // Chat is active?
                if (!HasChat)
                {
                    return;
                }

                // Get private group
                Systemgroup privateGroup = chatProvider.GetSystemGroupByTypHerkunft((int)ChatHerkunftsType.PrivateMessages);

                // Load channels
                List<Channel> channels = chatProvider.GetChannels((int)ChatHerkunftsType.News, media.Id);

                // Note-channel available? (private group)
                if (channels.Where(c => c.IdSystemgroup != privateGroup?.Id).Any(c => chatProvider.ChannelHasMessages(c.Id)))
                {
                    icon += (int)NoteIcon.Channel; // Notes available
                }

                // Get personal channel
                int? personalChannel = channels.SingleOrDefault(c => c.IdSystemgroup == privateGroup?.Id)?.Id;
                // SingleOrDefault on the line above throws when more than one channel belongs to
                // the private group. The catch then logs the error and sets the icon to None.
                if (personalChannel.HasValue)
                {
                    // Private note?
                    int channelId = personalChannel.GetValueOrDefault();
                    // Takes the newest message that is not deleted, breaking ties on equal
                    // creation time by the highest Id. Only a non-empty text on that message sets
                    // the Note flag, so an emptied latest note clears it.
                    Message message = chatProvider.GetMessages(channelId).OrderByDescending(m => m.Erstellt).ThenByDescending(m => m.Id).FirstOrDefault(m => !m.Geloescht.HasValue);
                    if (!string.IsNullOrEmpty(message?.Text))
                    {
                        icon += (int)NoteIcon.Note; // Private note available
                    }
                }

                // Has annotations?
                if (annotationProvider.MediasHaveAnnotations([media]))
                {
                    icon += (int)NoteIcon.Annotation; // Anmerkungen available
                }

                // Set notes icon
                NotizIcon = (NoteIcon)icon;
            }
            catch (Exception ex)
            {
                // Log and continue
                logger.Error(ex, "Fehler beim Laden der Notizen zur News");
                // On failure the icon is reset instead of keeping a value from an earlier load.
                NotizIcon = NoteIcon.None;
            }
        }
        
        #endregion

        #region Public properties

        /// <summary>
        /// Read from user settings on every access, defaulting to false when the "Chat" entry is
        /// absent.
        /// </summary>
        public bool HasChat => userSettings.ReadBool("Chat", false);

        public string Name => media.Name;

        /// <summary>
        /// Queried from the provider on every access rather than stored.
        /// </summary>
        public bool IsFavorite => favoritenProvider.IsFavorite((int)FavoritenType.NewsMedien, media.Id);

        #endregion

        #region Commands

        [RelayCommand]
        private void OpenDocument()
        {
            // The generated command is not tied to a CanExecute method, so the check is repeated
            // here before executing.
            if (!CanOpenDocument)
            {
                return;
            }
            mediaCommands.OpenSingleMediaCommand.Execute(media);
        }

        /// <summary>
        /// The media can be opened when its link type is not the empty string, or when the
        /// documents provider reports an existing document.
        /// </summary>
        public bool CanOpenDocument => media.Linktype != string.Empty || documentsProvider.DocumentExists(media);

        [RelayCommand]
        private void OpenNotizen()
        {
            // Open notes
            if (HasChat)
            {
                // Opens ChatView with the News origin type and this media's id, passed both as
                // parameters and inside the tab's descriptive string.
                messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView),
                    new Dictionary<string, object>()
                    {
                        { "typherkunft", (int)ChatHerkunftsType.News },
                        { "idherkunft", media.Id }
                    },
                    $"Chat, typherkunft={(int)ChatHerkunftsType.News}, idherkunft={media.Id}")));
            }
        }

        /// <summary>
        /// Sends a message that opens the favorites view with a model for this media. The favorite
        /// state itself is not changed here.
        /// </summary>
        [RelayCommand]
        private void MarkAsFavorite()
        {
            // Open favorites
            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(FavoritenView),
                new RimHttpClient.Models.FavoritesItemModel { TypHerkunft = (int)FavoritenType.NewsMedien, IdHerkunft = media.Id },
                $"Favoriten typ={(int)FavoritenType.NewsMedien}, id ={media.Id}")));
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Removes every registration made in the constructor. Without it, the listeners keep
        /// running for this instance for as long as the messenger holds them.
        /// </summary>
        public void Dispose()
        {
            // Unregister all
            messenger.UnregisterAll(this);
        }

        #endregion
    }
}
