/*
 * Wraps a named group of news containers for binding and re-raises its computed Gelesen flag each
 * time the broadcaster reports a burger menu item count change.
 */
using LibData.Service;
using QUANOLIO_RICH.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static QUANOLIO_RICH.classes.Providers.DependencyContainerRich;
using static QUANOLIO_RICH.classes.utils.News;

namespace QUANOLIO_RICH
{
    public class NewLoadsKategorie : BaseViewModel
    {
        public string Name { get; private set; }

        /// <summary>
        /// True only when every container is Gelesen or has IdStatus 9. An empty collection yields
        /// true, because All on an empty sequence returns true.
        /// </summary>
        public bool Gelesen => NewsContainers.All(c => c.Gelesen || c.IdStatus == 9);

        public ObservableCollection<NewsContainer> NewsContainers { get; private set; }

        public NewLoadsKategorie(string name, List<NewsContainer> containers) : base(Providers)
        {
            Name = name;
            NewsContainers = new ObservableCollection<NewsContainer>();
            AddRangeToObservableCollection(NewsContainers, containers);

            // Gelesen is computed rather than stored, so bindings only see a new value when this
            // handler raises PropertyChanged for it.
            Broadcaster.BurgerMenuItemCountChanged += Broadcaster_BurgerMenuItemCountChanged;
        }

        private void Broadcaster_BurgerMenuItemCountChanged(LibData.BurgeMenuItemCountChangedItem item)
        {
            OnPropertyChanged(nameof(Gelesen));
        }
    }
}
