/*
 * Loads one news item by id from the news provider, turns its picture into a WPF image and wraps
 * each attachment in a NewsMediaproxy. Picture and attachments are built once in the constructor;
 * later NewsChangedMessage broadcasts only replace the News record, whose change refreshes the
 * subject, date and text bindings. The read toggle writes through the provider and then broadcasts
 * that message, which also reaches this instance. Dispose leaves the messenger and disposes the
 * attachment proxies.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using Serilog;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// One news item with its picture and attachments (the older UserControl_News_Detail).
    /// </summary>
    public partial class NewsDetailViewModel : ObservableObject, IDisposable
    {
        private readonly INewsProvider newsProvider;
        private readonly IMessenger messenger;
        private readonly int id;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Betreff), nameof(Datum), nameof(Inhalt))]
        private NewsItem news;

        public string Betreff => News.Betreff;

        /// <summary>
        /// The last change date when one is set, otherwise the creation date.
        /// </summary>
        public DateTime Datum => News.Geaendertam ?? News.Erstelltam;

        /// <summary>
        /// Inhalt without its HTML tags.
        /// </summary>
        public string Inhalt => Regex.Replace(News.Inhalt, "<\\/? ?\\w+ ?\\/?>", string.Empty);

        /// <summary>
        /// Null when the item has no picture or reading or decoding it failed.
        /// </summary>
        public ImageSource? Bild { get; }

        public List<NewsMediaproxy> Anlagen { get; }

        public bool HasAnlagen => Anlagen.Count > 0;

        public NewsDetailViewModel(int id) : this(App.ServiceProvider, id)
        {
        }

        public NewsDetailViewModel(IServiceProvider services, int id)
        {
            newsProvider = services.GetRequiredService<INewsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            this.id = id;
            news = newsProvider.GetNewsItem(id);
            Anlagen = News.Anlagen.Select(a => new NewsMediaproxy(services, a)).ToList();
            if (News.Bild != null)
            {
                try
                {
                    using var stream = services.GetRequiredService<IDocumentsProvider>().ReadDocument(News.Bild);
                    var bild = new BitmapImage();
                    bild.BeginInit();
                    // OnLoad decodes the whole stream during EndInit, so the image stays usable
                    // after the using declaration disposes the stream at the end of the block.
                    bild.CacheOption = BitmapCacheOption.OnLoad;
                    bild.StreamSource = stream;
                    bild.EndInit();
                    Bild = bild;
                }
                catch (Exception ex)
                {
                    services.GetRequiredService<ILogger>().Debug(ex, "Bild der News konnte nicht geladen werden");
                }
            }
            messenger.Register<NewsChangedMessage>(this, (r, m) =>
            {
                // If the item is no longer in the provider, the last loaded record stays shown.
                if (newsProvider.HasNewsItem(this.id))
                {
                    News = newsProvider.GetNewsItem(this.id);
                }
            });
        }

        [RelayCommand]
        private async Task ToggleGelesen()
        {
            // The new state is the inverse of the currently held record's flag.
            await newsProvider.SetGelesen(id, !News.Gelesen);
            messenger.Send(new NewsChangedMessage());
        }

        public void Dispose()
        {
            messenger.UnregisterAll(this);
            Anlagen.ForEach(a => a.Dispose());
        }
    }
}
