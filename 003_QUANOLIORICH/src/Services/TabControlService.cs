using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm.UI;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Views;
using System.Collections.Specialized;
using System.Windows.Controls;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Services
{
    /// <summary>
    /// Liefert Funktionalität für die tabControl-Area
    /// </summary>
    public partial class TabControlService : ServiceBase, ITabControlService
    {
        private readonly IStringsProvider strings;

        private static readonly int MAX_TAB_HEADER_LENGTH = 100;

        public event SelectedTabChangedEventHandler SelectedTabChanged;

        private DXTabControl TabControl
        {
            get
            {
                return (DXTabControl)base.AssociatedObject;
            }
        }

        public TabControlService()
        {
            strings = App.ServiceProvider.GetRequiredService<IStringsProvider>();
        }

        /// <summary>
        /// schließt einen geöffneten Tab
        /// </summary>
        /// <param name="tabItem">zu schließender Tab</param>
        [RelayCommand(CanExecute = nameof(CanTabClose))]
        void TabClose(DXTabItem tabItem)
        {
            //Check if there is any exiting view.
            if (((UserControl)tabItem.Content) is IDisposable disposeView)
            { disposeView.Dispose(); }

            // The view is disposed before its tab leaves Items, while it is still attached.
            TabControl.Items.Remove(tabItem);
            // This forces a full, blocking, compacting collection on the UI thread, so every close
            // pauses the interface until it ends.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Aggressive, blocking: true, compacting: true);
        }

        /// <summary>
        /// prüft, ob ein Tab geschlossen werden kann (zumindestens ein Tab muss geöffnet sein)
        /// </summary>
        /// <returns>true, wenn ein Tab geschlossen werden kann</returns>
        private bool CanTabClose()
        {
            // Both close commands share this rule: with one tab left nothing can be closed, so the
            // workspace never becomes empty.
            return !HasSingleTab;
        }

        /// <summary>
        /// schließt alle Tabs bis auf den übergebenen Tab
        /// </summary>
        /// <param name="currentTabItem">der Tab, der nicht geschlossen werden soll</param>
        [RelayCommand(CanExecute = nameof(CanTabClose))]
        void CloseOtherTabs(DXTabItem currentTabItem)
        {
            // Tabs are collected first and removed in a second loop, because removing from Items
            // while enumerating it would break the enumeration.
            List<DXTabItem> tabsToRemove = new();

            foreach (var tabItem in TabControl.Items)
            {
                if ((DXTabItem)tabItem != currentTabItem)
                {
                    tabsToRemove.Add((DXTabItem)tabItem);
                }
            }

            foreach (DXTabItem item in tabsToRemove)
            {
                if (((UserControl)item.Content) is IDisposable disposeView)
                { disposeView.Dispose(); }

                TabControl.Items.Remove(item);
            }
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            // Subscribe to the TabControl's ItemsChanged event.
            TabControl.ItemsChanged += TabControl_ItemsChanged;
            // Subscribe to the TabControl's SelectionChanged event.
            TabControl.SelectionChanged += TabControl_SelectionChanged;
        }

        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // When the first tab is selected or the selected tab is removed, one side is null, so
            // those transitions raise no SelectedTabChanged.
            if (e.OldSelectedItem == null || e.NewSelectedItem == null)
            {
                return;
            }

            DXTabItem oldTab = (DXTabItem)e.OldSelectedItem;
            DXTabItem newTab = (DXTabItem)e.NewSelectedItem;
            // Each side is passed as its view type and tab Tag, the same pair HasTab and
            // GetTabItem use to identify a tab.
            SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(new Tuple<Type, object>(oldTab.Content.GetType(), oldTab.Tag), new Tuple<Type, object>(newTab.Content.GetType(), newTab.Tag)));
        }

        private bool HasSingleTab => TabControl.Items.Count == 1;

        private void TabControl_ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recalculate the AllowHide property when items change.
            foreach (DXTabItem tabItem in TabControl.Items)
            {
                // This is recomputed on every collection change, so the hide button disappears
                // exactly when one tab remains and returns once a second tab opens.
                tabItem.AllowHide = (HasSingleTab) ? DefaultBoolean.False : DefaultBoolean.True;
            }

            // notify commands to check for update
            CloseOtherTabsCommand.NotifyCanExecuteChanged();
            // The generated commands cache CanExecute. Without these notifications the close
            // entries would keep their old enabled state after the tab count changes.
            TabCloseCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// schließt einen Tab anhand des Typs und des Tags
        /// </summary>
        /// <param name="type">Typ der View im Tab</param>
        /// <param name="tag">Tag des Tabs</param>
        /// <exception cref="KeyNotFoundException">wird geworfen, wenn der Tab nicht gefunden werden kann</exception>
        public void CloseTab(Type type, object tag)
        {
            // This throws KeyNotFoundException when no tab matches, and in that case nothing is
            // disposed or removed.
            DXTabItem tabItem = GetTabItem(type, tag);
            //Check if there is any exiting view.
            if (((UserControl)tabItem.Content) is IDisposable disposeView)
            { disposeView.Dispose();}

            TabControl.Items.Remove(tabItem);

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Aggressive, blocking: true, compacting: true);
        }

        /// <summary>
        /// schließt einen Tab anhand des DataContext des Tabs
        /// </summary>
        /// <param name="dataContext">DataContext des Tabs</param>
        public void CloseTab(object dataContext)
        {
            foreach (DXTabItem tabItem in TabControl.Items)
            {
                // Tabs are matched by DataContext equality. Only the first match is removed, and
                // the break also stops enumeration right after Items changes.
                if (((UserControl)tabItem.Content).DataContext.Equals(dataContext))
                {
                    if (((UserControl)tabItem.Content) is IDisposable disposeView)
                    { disposeView.Dispose(); }

                    TabControl.Items.Remove(tabItem);
                    break;
                }
            }
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Aggressive, blocking: true, compacting: true);
        }

        /// <summary>
        /// liefert den Tab, der den Typ und das Tag hat
        /// </summary>
        /// <param name="type">Typ der AnzeigeView</param>
        /// <param name="tag">Tag des Tabs</param>
        /// <returns>der gefundene Tab</returns>
        /// <exception cref="KeyNotFoundException">wird geworfen, wenn der Tab nicht gefunden werden kann</exception>
        private DXTabItem GetTabItem(Type type, object tag)
        {
            foreach (DXTabItem tabItem in TabControl.Items)
            {
                // A tab is keyed by the exact runtime type of its content, so subclasses do not
                // match, together with Tag equality. Every tab needs a non-null Tag, because
                // Equals is called on it.
                if (tabItem.Content.GetType() == type && tabItem.Tag.Equals(tag))
                {
                    return tabItem;
                }
            }
            throw new KeyNotFoundException($"DxTabItem des Typs: {type} mit dem Tag: {tag} konnte nicht gefunden werden");
        }

        /// <summary>
        /// prüft, ob der Tab mit dem entsprechenden Typ und das entsprechende Tag vorhanden ist
        /// </summary>
        /// <param name="type">Typ der View im Tab</param>
        /// <param name="tag">Tag des Tabs</param>
        /// <returns>true, wenn der Tab gefunden wird</returns>
        public bool HasTab(Type type, object tag)
        {
            foreach (DXTabItem tabItem in TabControl.Items)
            {
                if (tabItem.Content.GetType() == type && tabItem.Tag.Equals(tag))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// öffnet einen neuen Tab
        /// </summary>
        /// <param name="type">Typ der View</param>
        /// <param name="parameter">Parameter, der der View übergeben werden soll</param>
        /// <param name="tag">Tag des Tabs</param>
        /// <exception cref="NotImplementedException">wird geworfen, wenn die View nicht implementiert ist</exception>
        public void OpenNewTab(Type type, object parameter, object tag)
        {
            // An open tab with the same type and tag is reused and selected instead of being
            // duplicated.
            if (HasTab(type, tag))
            {
                // For the favourites tab an int parameter is passed to the existing view model, so
                // the requested collection opens inside the reused tab. On reuse, every other
                // parameter is ignored.
                if (tag.Equals("Favoriten") && parameter is int)
                {
                    int identifier = (int)parameter;
                    FavoritenViewModel viewModel = (FavoritenViewModel)((UserControl)GetTabItem(type, tag).Content).DataContext;
                    viewModel.OpenCollection(identifier);
                }

                SelectTab(type, tag);
                return;
            }

            DXTabItem tabItem = new DXTabItem() { Tag = tag, Height = 40 };
            tabItem.CloseCommand = TabCloseCommand;
            // The item passes itself, so TabClose receives exactly this tab.
            tabItem.CloseCommandParameter = tabItem;

            // Dispatch uses only the simple type name, so each case must match the view's class
            // name.
            switch (type.Name)
            {
                case nameof(TagesordnungView):
                    // Direct casts throw InvalidCastException for a wrong parameter type and
                    // NullReferenceException when an int is expected but null is given.
                    tabItem.Content = new TagesordnungView((int)parameter);
                    break;
                case nameof(VorgangView):
                    tabItem.Content = new VorgangView((Dictionary<string, int>)parameter);
                    break;
                case nameof(DokumentView):
                    // Überladung finden in der DokumentView
                    if (parameter is Media media)
                    {
                        // aus DB geladene Media von Akte oder Vorgang
                        // das ist null, wenn die View aus Cache geladen wird und die Eigenschaft Media am Fenster gesetzt wird
                        tabItem.Content = new DokumentView(media);
                    }
                    else if (parameter is Uri uri)
                    {
                        // Remotefile
                        tabItem.Content = new DokumentView(uri);
                    }
                    else if (parameter is Tuple<Media, List<string>>)
                    {
                        // Media mit der Liste der Datei-Extensions, die separat gesetzt/getoggelt werden kann
                        // verwendet an der NewsDetailView
                        Tuple<Media, List<string>> param = (Tuple<Media, List<string>>)parameter;
                        tabItem.Content = new DokumentView(param.Item1, param.Item2);
                    }
                    else
                    {
                        throw new NotImplementedException("DokumentView mit ungültigen Parametern aufgerufen");
                    }
                    break;
                case nameof(AktenView):
                    tabItem.Content = new AktenView();
                    break;
                case nameof(RechercheView):
                    tabItem.Content = new RechercheView();
                    break;
                case nameof(SettingsView):
                    tabItem.Content = new SettingsView();
                    break;
                case nameof(NeueInformationenView):
                    tabItem.Content = new NeueInformationenView();
                    break;
                case nameof(NotizenUebersichtView):
                    tabItem.Content = new NotizenUebersichtView();
                    break;
                case nameof(NewsUebersichtView):
                    if (parameter is bool showOnlyFavorites)
                        tabItem.Content = new NewsUebersichtView(showOnlyFavorites);
                    else
                        throw new NotImplementedException("NewsUebersichtView mit ungültigen Parametern aufgerufen");
                    break;
                case nameof(NewsDetailView):
                    tabItem.Content = new NewsDetailView((int)parameter);
                    break;
                case nameof(AkteFreigabenView):
                    tabItem.Content = new AkteFreigabenView((Media)parameter);
                    break;
                case nameof(RimView):
                    if(parameter is string titel)
                    {
                        tabItem.Content = new RimView(titel);
                    }
                    else
                    {
                        tabItem.Content = new RimView();
                    }
                    break;
                case nameof(FavoritenView):
                    if (parameter is FavoritesItemModel selection)
                    {
                        tabItem.Content = new FavoritenView(selection);
                    }
                    else if (parameter is int idFavorite)
                    {
                        tabItem.Content = new FavoritenView(idFavorite);
                    }
                    else
                    {
                        tabItem.Content = new FavoritenView();
                    }
                    break;
                case nameof(ChatView):
                    {
                        Dictionary<string, object> param = (Dictionary<string, object>)parameter;
                        // An origin pair takes precedence over a channel id. All values must be
                        // boxed ints, or the unboxing casts throw.
                        if (param.TryGetValue("typherkunft", out var herkunftTyp) && param.TryGetValue("idherkunft", out var herkunftId))
                        {
                            tabItem.Content = new ChatView((int)herkunftTyp, (int)herkunftId);
                        }
                        // Neue Ansicht über Notification ausgelöst
                        else if (param.TryGetValue("idchannel", out var idChannel))
                        {
                            if (param.TryGetValue("idmessage", out var idMessage))
                            {
                                // The message id is unboxed as int first and then widened to int?,
                                // which selects the overload with an optional message.
                                tabItem.Content = new ChatView((int)idChannel, (int?)(int)idMessage);
                            }
                            else
                            {
                                tabItem.Content = new ChatView((int)idChannel);
                            }
                        }
                        else
                        {
                            throw new ArgumentException("ChatView mit ungültigen Parametern aufgerufen");
                        }
                    }
                    break;
                default:
                    // Any view type without a case here throws, so each new view needs its own
                    // branch.
                    throw new NotImplementedException();
            }

            // Every view must put its header text into its own Tag as a string. A null or
            // non-string Tag throws here.
            string headerText = (string)((UserControl)tabItem.Content).Tag;
            // Longer headers are cut: 250 characters become the first 100, trimmed, plus " ...",
            // so at most 104 characters.
            if (headerText.Length > MAX_TAB_HEADER_LENGTH)
            {
                headerText = headerText.Substring(0, MAX_TAB_HEADER_LENGTH).Trim() + " ...";
            }
            //Tooltip seems to be unsupported because of theme.
            TextBlock headerTextBlock = new TextBlock()
            {
                Text = headerText,
                ContextMenu = new ContextMenu()
            };

            tabItem.Header = headerTextBlock;

            // MenuItem für die Tabmethoden hinzufügen
            headerTextBlock.ContextMenu.Items.Add(new MenuItem() { Header = strings.GetString("CommonCloseTab"), Command = TabCloseCommand, CommandParameter = tabItem });
            headerTextBlock.ContextMenu.Items.Add(new MenuItem() { Header = strings.GetString("CommonCloseOtherTabs"), Command = CloseOtherTabsCommand, CommandParameter = tabItem });

            // Adding the tab raises ItemsChanged, which updates AllowHide and the commands before
            // the new tab is selected.
            TabControl.Items.Add(tabItem);
            TabControl.SelectedItem = tabItem; // Den neuen Tab aktivieren
        }

        /// <summary>
        /// prüft, ob der aktuell geöffnete Tab den richtigen Typ und das richtige Tag hat
        /// </summary>
        /// <param name="type">Typ der View im Tab</param>
        /// <param name="tag">Tag des Tabs</param>
        /// <returns>true, wenn der Typ und das Tag der View passen</returns>
        public bool OpenTabIs(Type type, object tag)
        {
            // This assumes a tab is selected, otherwise Content access throws. The static Equals
            // lets a null Tag be compared without throwing.
            DXTabItem selectedTab = (DXTabItem)TabControl.SelectedItem;
            return selectedTab.Content.GetType() == type && Equals(selectedTab.Tag, tag);
        }

        /// <summary>
        /// prüft, ob der aktuell geöffnete Tab den richtigen Typ hat
        /// </summary>
        /// <param name="type">Typ der View im Tab</param>
        /// <returns>true, wenn der Typ der View passt</returns>
        public bool OpenTabIs(Type type)
        {
            // This throws when nothing is selected. GetSelectedTabType is the variant that
            // tolerates that case.
            return ((DXTabItem)TabControl.SelectedItem).Content.GetType() == type;
        }

        /// <summary>
        /// selektiert/wählt einen bereits geöffneten Tab aus.
        /// </summary>
        /// <param name="type">der Typ der View, die der Tab anzeigt</param>
        /// <param name="tag">der Tag, des Tabs</param>
        /// <exception cref="KeyNotFoundException"></exception>
        public void SelectTab(Type type, object tag)
        {
            TabControl.SelectedItem = GetTabItem(type, tag);
        }

        /// <summary>
        /// liefert den Typ der View, den aktuell geöffneten Tabs
        /// </summary>
        /// <returns>den Typ oder null bei keinem ausgewählten Tab</returns>
        public Type? GetSelectedTabType()
        {
            // Unlike OpenTabIs, this returns null instead of throwing when there is no selection
            // or no content.
            DXTabItem? selectedTab = TabControl.SelectedItem as DXTabItem;
            if(selectedTab == null)
            {
                return null;
            }

            object? selectedTabContent = selectedTab.Content;
            if (selectedTabContent == null)
            {
                return null;
            }

            return selectedTabContent.GetType();
        }

        /// <summary>
        /// liefert den Tag den aktuell geöffneten Tabs
        /// </summary>
        /// <returns>den Tag oder null bei keinem ausgewählten Tab</returns>
        public object? GetSelectedTabTag()
        {
            DXTabItem? selectedTab = TabControl.SelectedItem as DXTabItem;
            return selectedTab?.Tag;
        }
    }

    /// <summary>
    /// Each info pair is the content type and the Tag of a tab, as used to look tabs up.
    /// </summary>
    public class SelectedTabChangedEventArgs : EventArgs
    {
        public Tuple<Type, object> OldTabInfo { get; }
        public Tuple<Type, object> NewTabInfo { get; }

        public SelectedTabChangedEventArgs(Tuple<Type, object> oldTabInfo, Tuple<Type, object> newTabInfo)
        {
            OldTabInfo = oldTabInfo;
            NewTabInfo = newTabInfo;
        }
    }
}
