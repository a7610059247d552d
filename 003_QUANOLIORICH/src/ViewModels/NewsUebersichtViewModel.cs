using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views;
using System.Collections.ObjectModel;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// News or downloads listed by category, current or archived (the older UserControl_News,
    /// NewLoadsKategorie and classes/utils/News). Nested categories follow their parent.
    /// </summary>
    public partial class NewsUebersichtViewModel : ObservableObject, IDisposable
    {
        private readonly INewsProvider newsProvider;
        private readonly IStringsProvider strings;
        private readonly IMessenger messenger;
        private readonly IDispatcherService dispatcherService;
        private readonly bool downloads;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NoItemsText))]
        private bool showArchive;

        public ObservableCollection<NewsKategorieEntry> Kategorien { get; } = [];

        public string Header => strings.GetString(downloads ? "MenuDownloads" : "MenuNews");

        public string NoItemsText => strings.GetString(ShowArchive ? "NewsNoItemsArchive" : "NewsNoItems");

        public bool HasNoItems => Kategorien.Count == 0;

        public NewsUebersichtViewModel(bool downloads) : this(App.ServiceProvider, downloads)
        {
        }

        public NewsUebersichtViewModel(IServiceProvider services, bool downloads)
        {
            newsProvider = services.GetRequiredService<INewsProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            this.downloads = downloads;
            Load();
            // News downloaded in the background arrive on a worker thread.
            messenger.Register<NewsChangedMessage>(this, (r, m) => dispatcherService.Invoke(Load));
        }

        partial void OnShowArchiveChanged(bool value) => Load();

        private void Load()
        {
            Kategorien.Clear();
            AddKategorien(null, 0);
            OnPropertyChanged(nameof(HasNoItems));
        }

        /// <summary>
        /// Adds the categories below idParent (depth first) that hold shown news themselves or
        /// further down. A news item in several categories is listed under each.
        /// </summary>
        private void AddKategorien(int? idParent, int level)
        {
            foreach (var kategorie in newsProvider.GetNewsKategorienForIdParent(downloads ? "DL" : "NW", idParent))
            {
                if (!newsProvider.KategorieOrNestedHasNewsItems(kategorie.Id, ShowArchive))
                {
                    continue;
                }
                var news = kategorie.News
                    .Where(n => newsProvider.IsGueltig(n) && newsProvider.IsArchived(n) == ShowArchive)
                    .OrderBy(n => n.Sortierung).ThenByDescending(n => n.GueltigVon).ThenByDescending(n => n.Geaendertam ?? n.Erstelltam)
                    .ToList();
                Kategorien.Add(new NewsKategorieEntry(kategorie.Bezeichnung, level, news));
                AddKategorien(kategorie.Id, level + 1);
            }
        }

        [RelayCommand]
        private void OpenNews(NewsItem news)
        {
            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(NewsDetailView), news.Id, $"News id={news.Id}")));
        }

        [RelayCommand]
        private async Task ToggleGelesen(NewsItem news)
        {
            await newsProvider.SetGelesen(news.Id, !news.Gelesen);
            messenger.Send(new NewsChangedMessage());
        }

        public void Dispose()
        {
            messenger.UnregisterAll(this);
        }
    }

    /// <summary>
    /// One category row: its name, depth and the news shown in it.
    /// </summary>
    public class NewsKategorieEntry
    {
        public string Name { get; }
        public int Level { get; }
        public List<NewsItem> News { get; }

        /// <summary>
        /// Archived entries (status 9) count as read; an empty category reads as read.
        /// </summary>
        public bool Gelesen => News.All(n => n.Gelesen || n.IdStatus == 9);

        public NewsKategorieEntry(string name, int level, List<NewsItem> news)
        {
            Name = name;
            Level = level;
            News = news;
        }
    }
}
