/*
 * Shows one news item in detail: subject, date, an optional image and a list of attached media.
 * Each attachment is wrapped in a NewsAnlageItem row whose icon and favourite state are worked out
 * from the database each time they are read. The control listens to broadcaster message and
 * channel updates and rebuilds the rows on the UI thread, while each row listens for favourite
 * changes on its own. Subscriptions are made in the constructor, dropped on Unloaded and made
 * again on Loaded, and every subscribe is preceded by an unsubscribe so no handler is registered
 * twice. Read-status toggling follows the same order as the news list: database, then container,
 * then task, then count event.
 */
using LibData;
using LibData.classes;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LibData.Service;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.AppCmds;
using QUANOLIO_RICH.classes.DataHandlers;
using QUANOLIO_RICH.classes.Handler;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.Dialogs.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUANOLIO_RICH
{
    public partial class UserControl_News_Detail : UserControl
    {
        public classes.utils.News.NewsContainer News { get; private set; }
        public string Inhalt => News.Inhalt;
        public bool ChatIsActive => LibData.zendeNo.SC.ChatIsActive;

        // ctor
        public UserControl_News_Detail(classes.utils.News.NewsContainer container)
        {
            News = container;

            InitializeComponent();
            // The control is its own DataContext, so XAML bindings can reach News, Inhalt and
            // ChatIsActive.
            DataContext = this;

            NewsHeader.Text = News.Betreff;
            // With no GeaendertAm the text becomes null and the date stays blank.
            NewsDate.Text = News.GeaendertAm?.ToString("dd.MM.yyyy");
            ImgBild.Source = News.Bild;

            // A zero-width image column removes the empty space when there is no picture.
            if (News.Bild is null)
                CdImage.Width = new GridLength(0);

            //Anlagen und/oder Chats
            if (News.Anlagen != null && News.Anlagen.Count > 0)
                LoadNotizen();
            else
            {
                AnlagenHeader.Visibility = Visibility.Collapsed;
                AnlagenBody.Visibility = Visibility.Collapsed;
            }

            // event handler hinzufügen                
            Broadcaster.UpdatedMessage += Broadcaster_UpdatedMessage;
            Broadcaster.UpdatedChannel += Broadcaster_UpdatedChannel;
            // Loaded can fire again after Unloaded when the control is reattached. Removing before
            // adding leaves exactly one registration of each handler, including the one made in
            // the constructor.
            Loaded += (s, e) =>
            {
                Broadcaster.UpdatedMessage -= Broadcaster_UpdatedMessage;
                Broadcaster.UpdatedChannel -= Broadcaster_UpdatedChannel;
                Broadcaster.UpdatedMessage += Broadcaster_UpdatedMessage;
                Broadcaster.UpdatedChannel += Broadcaster_UpdatedChannel;
                (IcAnlagen.ItemsSource as List<NewsAnlageItem>)?.ForEach(a => a.SubscribeBroadcaster());
            };
            Unloaded += (s, e) =>
            {
                Broadcaster.UpdatedMessage -= Broadcaster_UpdatedMessage;
                Broadcaster.UpdatedChannel -= Broadcaster_UpdatedChannel;
                (IcAnlagen.ItemsSource as List<NewsAnlageItem>)?.ForEach(a => a.UnsubscribeBroadcaster());
            };
        }

        #region broadcaster
        /// <summary>
        /// Any channel or message update reloads all rows, whatever it concerns. Dispatcher.Invoke
        /// runs the reload on the UI thread and blocks the raising thread until it ends.
        /// </summary>
        private void Broadcaster_UpdatedChannel(RimHttpClient.Models.Chat.ChannelModel newChannel) => Application.Current.Dispatcher.Invoke(() =>
        {
            LoadNotizen();
        });

        private void Broadcaster_UpdatedMessage(Message newMessages) => Application.Current.Dispatcher.Invoke(() =>
        {
            LoadNotizen();
        });
        #endregion

        private void LoadNotizen()
        {
            // Each load builds new NewsAnlageItem objects, so every NotizIcon getter queries the
            // database again. The items of the previous load let go of their broadcaster event.
            if (News.Anlagen is null)
                return;
            (IcAnlagen.ItemsSource as List<NewsAnlageItem>)?.ForEach(a => a.UnsubscribeBroadcaster());
            // ToList keeps the source a List<NewsAnlageItem>, which the Loaded and Unloaded
            // handlers need when they cast it.
            IcAnlagen.ItemsSource = News.Anlagen.Select(a => new NewsAnlageItem(a)).ToList();
            // Refresh makes the items control re-read the new list.
            IcAnlagen.Items.Refresh();
        }

        private void ShowAnnotations_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the Media; a Tag of any other type does nothing.
            var media = (sender as Button).Tag as Media;
            if (media is not null)
            {
                var channelGroupName = classes.utils.Channels.GetChannelsObjectName(media.Id, (int)Channel.TypHerkunftValue.Media);
                var parameter = new OpenMessagesCmdParameters(media.Id, -1, Channel.TypHerkunftValue.Media, channelGroupName, false);
                AppCmds.Commands.OpenMessagesCmd.Execute(parameter, Application.MainWindowInstance);
            }
        }

        private async void ToggleReadStatus(object sender, RoutedEventArgs e)
        {
            using (var db = RichDbContextProvider.CreateContext())
            {
                // Single needs exactly one row with this news Id; otherwise it throws before the
                // flag is flipped.
                var news = db.NewsItems.Single(ni => ni.Id == News.Id);

                news.Gelesen = !news.Gelesen;
                db.SaveChanges();

                News.Gelesen = news.Gelesen;

                TasksManager.AddTask(TasksManager.TaskType.MessageRead, string.Empty, new[] { $"id={news.Id}", $"gelesen={news.Gelesen}" });
                await TasksManager.ProcessTasks(TasksManager.TaskType.MessageRead);

                // News with IdKategorie above 89 updates the NewsCheck count; all others update
                // NewsInfo.
                Broadcaster.Raise_BurgerMenuItemCountChanged(news.IdKategorie > 89 ? BurgeMenuItemCountChangedItem.NewsCheck : BurgeMenuItemCountChangedItem.NewsInfo);
            }
        }
    }

    #region DataClasses
    /// <summary>
    /// One row per attached media, giving the XAML a note icon, a favourite flag and the favourite
    /// command parameter for that media.
    /// </summary>
    public class NewsAnlageItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        #endregion

        #region fields
        private readonly IAnnotationProvider AnnotationProvider = new AnnotationProvider(DependencyContainerRich.Providers);
        #endregion

        #region properties
        public Media Anlage { get; set; }
        /// <summary>
        /// The icon index is a sum of flags. It adds 1 if a private-group channel of this media has
        /// a message with no Geloescht value, 2 if any other such channel does, and 4 if the media
        /// has annotations. Example: unseen private and project messages with no annotations give 1
        /// + 2 = 3.
        /// </summary>
        public ImageSource NotizIcon
        {
            get
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    var count = 0;

                    // Falls back to -1 when no such system group exists, so no channel matches the
                    // private case and every unseen channel counts toward the 2 flag.
                    var idPrivateGroup = db.Systemgroups.AsNoTracking().SingleOrDefault(s => s.TypHerkunft == 102)?.Id ?? -1;

                    var channels = db.Channels.AsNoTracking().Where(c => c.IdHerkunft == Anlage.Id && c.TypHerkunft == 900).ToList();

                    var notSeenChannels = new List<Channel>();
                    foreach (var channel in channels)
                    {
                        var messages = channel.Messages;
                        if (messages.Count <= 0) continue;

                        // A channel counts as unseen as soon as any one of its messages has no
                        // Geloescht value.
                        if (messages.FirstOrDefault(m => !m.Geloescht.HasValue) != null)
                            notSeenChannels.Add(channel);
                    }

                    if (notSeenChannels.FirstOrDefault(c => c.IdSystemgroup == idPrivateGroup) != null)
                        count++; //Privat

                    notSeenChannels = notSeenChannels.Where(c => c.IdSystemgroup != idPrivateGroup).ToList(); //Projekt

                    if (notSeenChannels.Count >= 1)
                        count += 2;

                    if (AnnotationProvider.GetAnnotations(Anlage).Count > 0)
                        count += 4; //Notiz

                    var ip = new IconProvider();
                    return ip.GetNotizIcon(count);
                }
            }
        }
        /// <summary>
        /// A new provider queries on every read, so bindings see the current state once IsFavorite
        /// change is raised.
        /// </summary>
        public bool IsFavorite => new FavoritenProvider(RichDbContextProvider.Provider).IsFavorite(2900, Anlage.Id);
        public FavoriteCmdParameter FavortieCmdParams => new(2900, Anlage.Id);
        #endregion

        // ctor
        public NewsAnlageItem(Media anlage)
        {
            Anlage = anlage;

            // Subscribed at construction, so a new item reacts to favourite changes until
            // UnsubscribeBroadcaster is called.
            Broadcaster.ChangeFavorite += Broadcaster_ChangeFavorite;
        }

        /// <summary>
        /// Releases the favourite event; the control calls this when it drops or unloads the item,
        /// and SubscribeBroadcaster when it is loaded again.
        /// </summary>
        public void UnsubscribeBroadcaster()
        {
            Broadcaster.ChangeFavorite -= Broadcaster_ChangeFavorite;
        }

        public void SubscribeBroadcaster()
        {
            // Removing first keeps repeated Loaded events from adding the handler twice.
            UnsubscribeBroadcaster();
            Broadcaster.ChangeFavorite += Broadcaster_ChangeFavorite;
        }

        private void Broadcaster_ChangeFavorite(int typHerkunft, int idHerkunft)
        {
            // Only changes for this media's Id with type 2900 refresh IsFavorite; all others are
            // ignored.
            if (typHerkunft == 2900 && idHerkunft == Anlage.Id)
                RaisePropertyChanged(nameof(IsFavorite));
        }
    }
    #endregion
}
