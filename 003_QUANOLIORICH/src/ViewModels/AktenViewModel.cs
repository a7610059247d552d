/*
 * Builds and rebuilds a two-level tree of document folders: one folder per Termin, with items that
 * have no Top directly inside it and one child folder per Top. LoadAkten fetches three sets of
 * records from IAkteProvider, merges them, groups them, and replaces Items while keeping folders
 * expanded that were expanded before. Each AkteUpdateMessage triggers a full reload. A semaphore
 * lets only one load run at a time, and collection changes go through the dispatcher service
 * because the work runs inside Task.Run.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using ServiceProviderExtensions = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions;

namespace QUANOLIO_RICH.ViewModels
{

    public partial class AktenViewModel : ObservableObject, IDisposable
    {
        private readonly IServiceProvider services;
        private readonly IAkteProvider akteProvider;

        private readonly IDispatcherService dispatcherService;
        private readonly IMessenger messenger;
        /// <summary>
        /// Only one LoadAkten may run at a time, so overlapping reloads cannot interleave their
        /// clear and add steps on Items.
        /// </summary>
        private readonly SemaphoreSlim loadLock = new(1, 1);

        public AktenViewModel() : this(App.ServiceProvider) { }

        public ObservableCollection<AkteFolderViewModel> Items { get; } = [];

        [ObservableProperty]
        private bool showTrashedAkten = false;

        public AktenViewModel(IServiceProvider services)
        {
            this.services = services;
            this.akteProvider = ServiceProviderExtensions.GetRequiredService<IAkteProvider>(services);
            this.dispatcherService = ServiceProviderExtensions.GetRequiredService<IDispatcherService>(services);
            this.messenger = ServiceProviderExtensions.GetRequiredService<IMessenger>(services);

            // The messenger holds this registration until Dispose calls UnregisterAll.
            messenger.Register<AkteUpdateMessage>(this, async (r, m) => await LoadAkten());
        }

        public virtual void RaisePropertyChanged(string propertyName)
        {
        }

        [RelayCommand]
        public async Task LoadAkten()
        {
            await loadLock.WaitAsync();
            try
            {
            await Task.Run(async () =>
            {
                // Expanded state is captured before the old folders are disposed and cleared, so
                // it can be restored on the new instances.
                var terminIdsToExpand = Items
                    .Where(f => f.IsExpanded)
                    .Select(f => f.IdHerkunft)
                    .ToList();
                var ids = new List<Tuple<int, int>>();

                // Top folders are recorded as (type, id) pairs because type 505 ids come from
                // Idtop and type 200 ids come from Idsitzung, and the same number could appear in
                // both.
                foreach (var folders in Items
                             .Select(i => i.Folders.Where(f => f.IsExpanded)))
                {
                    ids.AddRange(folders
                        .Select(f => new Tuple<int, int>(f.TypHerkunft, f.IdHerkunft)));
                }

                // This step is dispatched because the surrounding code runs on a Task.Run thread.
                dispatcherService.Invoke(() => { Items.ForEach(i => { i.Dispose(); }); Items.Clear(); });

                var terminAkten = akteProvider.GetTerminAkten();
                var topAkten = akteProvider.GetTopAkten();
                var vorgangAkten = akteProvider.GetVorgangAkten();
                
                // Union drops repeated records. The list is then sorted newest Beginn first, and
                // GroupBy keeps that first-seen order, so Termin folders appear newest first.
                foreach (var grp in terminAkten.Union(topAkten).Union(vorgangAkten)
                    .OrderByDescending(m => m.Termin.Beginn)
                    .ToList().GroupBy(a => a.Termin.Id))
                {
                    var folderItems = new List<AkteFolderViewModel>();

                    // Within one Termin, records with a Top are ordered by Idblocknummer and
                    // grouped by TopId, giving one child folder per Top.
                    foreach (var topGrp in grp
                                               .Where(g => g.Top != null)
                                               .OrderBy(g => g.Top!.Idblocknummer)
                                               .GroupBy(g => g.Top!.TopId))
                    {
                        var top = topGrp.First().Top!;
                        // A Top with an Idtop becomes type 505 keyed by that Idtop; otherwise it
                        // becomes type 200 keyed by Idsitzung.
                        var folderItem = new AkteFolderViewModel(this.services,
                            top.Idtop != null ? 505 : 200,
                            top.Idtop != null ? top.Idtop!.Value : top.Idsitzung,
                            GetTopTitle(top),
                            1,
                            topGrp.Select(g => g.Media));
                        // For example, if a type 505 folder with id 7 was expanded before the
                        // reload, ids contains (505, 7), so the new folder for Idtop 7 opens
                        // again.
                        if ((top.Idtop.HasValue && ids.Where(f => f.Item1 == 505).Select(f => f.Item2)
                                .Contains(top.Idtop.Value)) ||
                            (!top.Idtop.HasValue && ids.Where(f => f.Item1 == 200).Select(f => f.Item2)
                                .Contains(top.Idsitzung)))
                            folderItem.IsExpanded = true;
                        folderItems.Add(folderItem);
                    }

                    // The Termin folder is type 100 at level 0. It holds the records without a Top
                    // directly and takes the Top folders as its children.
                    var terminFolder = new AkteFolderViewModel(this.services, 100, grp.Key, GetTerminTitle(grp.First().Termin),
                        0,
                        grp.Where(g => g.Top == null).Select(g => g.Media), folderItems);
                    if (terminIdsToExpand.Contains(grp.Key))
                        terminFolder.IsExpanded = true;
                    dispatcherService.Invoke(() => { Items.Add(terminFolder); });
                }
            });
            }
            finally
            {
                // Released in finally, so a failed load does not block later reloads.
                loadLock.Release();
            }
        }

        private static string GetTerminTitle(Models.dao.Termin termin)
        {
            // Renders the start as day.month.year hours:minutes followed by the literal "Uhr". The
            // escaped h keeps it from being read as an hour specifier.
            return $"{termin.Beginn:dd.MM.yyyy HH:mm U\\hr} - {termin.Uebersicht}";
        }

        private static string GetTopTitle(Models.dao.Top top)
        {
            // A Top with an Idtop is titled by its Nummer, and otherwise by its Bezeichnung.
            return top.Idtop != null
                ? $"{top.Nummer}"
                : top.Bezeichnung;
        }

        public void Dispose()
        {
            Items.ForEach(i => { i.Dispose(); });

            // After this, update messages no longer trigger reloads.
            messenger.UnregisterAll(this);
        }

    }

}
