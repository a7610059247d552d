/*
 * Shows news grouped by key in an items control and lets the user switch between current and
 * archived news and flip an item's read flag. The type-based constructor loads both dictionaries
 * once. After that, the archive toggle only swaps IcNews.ItemsSource, the empty label's text and
 * visibility, and the tab header, with no further query. Toggling read status writes the flag to
 * the database first, then copies it into the shown container, queues and processes a sync task,
 * and finally raises a menu count change.
 */
using DevExpress.Xpf.Core;
using LibData;
using LibData.classes;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Service;
using QUANOLIO_RICH.classes.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QUANOLIO_RICH
{
    public partial class UserControl_News : UserControl
    {
        private readonly Dictionary<string, List<classes.utils.News.NewsContainer>> NewsCurrent;
        private readonly Dictionary<string, List<classes.utils.News.NewsContainer>> NewsArchive;
        private readonly DXTabItem TabItem;

        // ctor
        public UserControl_News(classes.utils.News.NewsType nt, DXTabItem ti)
        {
            TabItem = ti;

            InitializeComponent();

            NewsCurrent = classes.utils.News.GetNews(nt);
            NewsArchive = classes.utils.News.GetNews(nt, true);

            IcNews.ItemsSource = NewsCurrent;
            // The empty label shows only when every group's list is empty, so a dictionary with
            // keys but no items still counts as empty.
            if (!NewsCurrent.Where(d => d.Value.Count > 0).Any())
                LblKeineDaten.Visibility = Visibility.Visible;
        }

        public UserControl_News(Dictionary<string, List<classes.utils.News.NewsContainer>> dict)
        {
            InitializeComponent();
            // This constructor leaves NewsArchive and TabItem unset, and the archive toggle is
            // collapsed, so the handlers that read those fields are not offered.
            TbArchiveToggle.Visibility = Visibility.Collapsed;
            IcNews.ItemsSource = dict;
        }

        // event handler functions
        private void Archive_Checked(object sender, RoutedEventArgs e)
        {
            IcNews.ItemsSource = NewsArchive;
            LblKeineDaten.Visibility = !NewsArchive.Where(d => d.Value.Count > 0).Any() ? Visibility.Visible : Visibility.Collapsed;
            TabItem.Header = $"{UserSettings.ReadString("menu.news")} - {Application.GetString("Archiv")}";
            LblKeineDaten.Content = Application.GetString("NewsNoItemsArchive");
        }

        private async void ToggleReadStatus(object sender, RoutedEventArgs e)
        {
            var newsContainer = (classes.utils.News.NewsContainer)(sender as MenuItem).Tag;

            using (var db = RichDbContextProvider.CreateContext())
            {
                // Single needs exactly one row with the container's Id; otherwise it throws before
                // anything is changed or saved.
                var news = db.NewsItems.Single(ni => ni.Id == newsContainer.Id);

                news.Gelesen = !news.Gelesen;
                db.SaveChanges();

                // Copied only after SaveChanges, so the display shows the flag as it was stored.
                newsContainer.Gelesen = news.Gelesen;

                TasksManager.AddTask(TasksManager.TaskType.MessageRead, string.Empty, new[] { $"id={news.Id}", $"gelesen={news.Gelesen}" });
                await TasksManager.ProcessTasks(TasksManager.TaskType.MessageRead);

                // News with IdKategorie above 89 updates the NewsCheck count; all others update
                // NewsInfo.
                Broadcaster.Raise_BurgerMenuItemCountChanged(news.IdKategorie > 89 ? BurgeMenuItemCountChangedItem.NewsCheck : BurgeMenuItemCountChangedItem.NewsInfo);
            }
        }

        private void Archive_Unchecked(object sender, RoutedEventArgs e)
        {
            IcNews.ItemsSource = NewsCurrent;
            LblKeineDaten.Visibility = !NewsCurrent.Where(d => d.Value.Count > 0).Any() ? Visibility.Visible : Visibility.Collapsed;
            TabItem.Header = UserSettings.ReadString("menu.news");
            LblKeineDaten.Content = Application.GetString("NewsNoItems");
        }
    }
}
