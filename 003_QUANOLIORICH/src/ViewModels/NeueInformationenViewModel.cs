/*
 * Loads four lists of new-information items from the provider into bindable collections and lets
 * the user mark items and send the marked ids back to the provider. Loading runs on a background
 * task under a lock. It clears and refills the collections through the dispatcher and is started
 * both by the load command and by every NeueInformationenChangedMessage. Each collection change
 * raises its own header text. The Ablage flag on each item drives AllNewItemsChecked, CheckAll and
 * Remove, and Remove reloads once the ids are sent. Dispose unregisters from the messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.ViewModels
{
    public partial class NeueInformationenViewModel : ObservableObject, IDisposable
    {
        private readonly INewInformationProvider newInformationProvider;

        private readonly IStringsProvider strings;

        private readonly IDispatcherService dispatcherService;

        private readonly IMessenger messenger;

        private readonly IServiceProvider services;

        /// <summary>
        /// Serializes overlapping loads, such as a message arriving while a command-started load is
        /// running, so that the clear and refill steps of two loads do not interleave.
        /// </summary>
        private readonly object loadNewInformationsLock = new object();

        [ObservableProperty]
        private bool isEditMode;

        public string Title => strings.GetString("NeueInformationen");

        /// <summary>
        /// Also true when all four lists are empty, because All returns true on an empty sequence.
        /// Toggling an item does not raise this; it is raised explicitly after a load and by
        /// UpdateAllNewItemsChecked.
        /// </summary>
        public bool AllNewItemsChecked =>
            Einladungen.All(e => e.Ablage)
            && Vorlagen.All(v => v.Ablage)
            && Niederschriften.All(n => n.Ablage)
            && Anlagen.All(a => a.Ablage);

        /// <summary>
        /// Exactly one item gives the singular form without the sort note; any other count, zero
        /// included, gives the plural with the sort note, all upper-cased.
        /// </summary>
        public string EinladungenHeaderText
        {
            get
            {
                if (Einladungen.Count == 1)
                {
                    return $"{Einladungen.Count} {strings.GetString("Einladung")}".ToUpper();
                }
                return $"{Einladungen.Count} {strings.GetString("Einladungen")} {strings.GetString("SortiertNachTermin")}".ToUpper();
            }
        }

        public string VorlagenHeaderText
        {
            get
            {
                if (Vorlagen.Count == 1)
                {
                    return $"{Vorlagen.Count} {strings.GetString("Vorlage")}".ToUpper();
                }
                return $"{Vorlagen.Count} {strings.GetString("Vorlagen")} {strings.GetString("SortiertNachTermin")}".ToUpper();
            }
        }

        public string NiederschriftenHeaderText
        {
            get
            {
                if (Niederschriften.Count == 1)
                {
                    return $"{Niederschriften.Count} {strings.GetString("Niederschrift")}".ToUpper();
                }
                return $"{Niederschriften.Count} {strings.GetString("Niederschriften")} {strings.GetString("SortiertNachTermin")}".ToUpper();
            }
        }

        public string AnlagenHeaderText
        {
            get
            {
                if (Anlagen.Count == 1)
                {
                    return $"{Anlagen.Count} {strings.GetString("Anlage")}".ToUpper();
                }
                return $"{Anlagen.Count} {strings.GetString("Anlagen")} {strings.GetString("SortiertNachTermin")}".ToUpper();
            }
        }

        /// <summary>
        /// Resolves its dependencies from the application-wide App.ServiceProvider.
        /// </summary>
        public NeueInformationenViewModel() : this(App.ServiceProvider)
        {
        }

        public ObservableCollection<NeueInformationViewModel> Einladungen { get; } = new ObservableCollection<NeueInformationViewModel>();
        public ObservableCollection<NeueInformationViewModel> Vorlagen { get; } = new ObservableCollection<NeueInformationViewModel>();
        public ObservableCollection<NeueInformationViewModel> Niederschriften { get; } = new ObservableCollection<NeueInformationViewModel>();
        public ObservableCollection<NeueInformationViewModel> Anlagen { get; } = new ObservableCollection<NeueInformationViewModel>();

        /// <summary>
        /// GetRequiredService throws if any of the four services is not registered.
        /// </summary>
        public NeueInformationenViewModel(IServiceProvider services)
        {
            newInformationProvider = services.GetRequiredService<INewInformationProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            messenger = services.GetRequiredService<IMessenger>();
            this.services = services;
            Einladungen.CollectionChanged += Einladungen_CollectionChanged;
            Vorlagen.CollectionChanged += Vorlagen_CollectionChanged;
            Niederschriften.CollectionChanged += Niederschriften_CollectionChanged;
            Anlagen.CollectionChanged += Anlagen_CollectionChanged;
            // The message handler starts a load but does not await the returned task.
            messenger.Register<NeueInformationenChangedMessage>(this, (r, m) => LoadNewInformations());
        }

        /// <summary>
        /// Does nothing; notifications in this class go through OnPropertyChanged instead.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Keeps the count in the header text in step with every add, remove or clear on the list.
        /// </summary>
        private void Anlagen_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AnlagenHeaderText");
        }

        private void Niederschriften_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("NiederschriftenHeaderText");
        }

        private void Vorlagen_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("VorlagenHeaderText");
        }

        private void Einladungen_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("EinladungenHeaderText");
        }

        [RelayCommand]
        private Task LoadNewInformations()
        {
            // The work runs off the calling thread, and only the collection changes are marshalled
            // to the UI thread through the dispatcher.
            return Task.Factory.StartNew(() =>
            {
                lock (loadNewInformationsLock)
                {
                    IsEditMode = false;
                    dispatcherService.Invoke(() =>
                    {
                        Einladungen.Clear();
                        Vorlagen.Clear();
                        Niederschriften.Clear();
                        Anlagen.Clear();
                    });

                    // Select is deferred, so the provider lists are fetched here on the background
                    // thread. The item view models are only created when ForEach enumerates them
                    // inside the dispatcher call below.
                    var newInformationE = newInformationProvider.GetNewInformationMediaListE().Select(n => new NeueInformationViewModel(services, n));
                    var newInformationN = newInformationProvider.GetNewInformationMediaListN().Select(n => new NeueInformationViewModel(services, n));
                    var newInformationT = newInformationProvider.GetNewInformationMediaListT().Select(n => new NeueInformationViewModel(services, n));
                    var newInformationA = newInformationProvider.GetNewInformationMediaListA().Select(n => new NeueInformationViewModel(services, n));

                    dispatcherService.Invoke(() =>
                    {
                        // The T list fills Vorlagen and the N list fills Niederschriften, unlike
                        // the order in which they are fetched above.
                        newInformationE.ForEach(e => Einladungen.Add(e));
                        newInformationT.ForEach(t => Vorlagen.Add(t));
                        newInformationN.ForEach(n => Niederschriften.Add(n));
                        newInformationA.ForEach(n => Anlagen.Add(n));
                    });
                }
                // Raised after the lock is released, once all four lists have been refilled.
                OnPropertyChanged("AllNewItemsChecked");
            });
        }

        [RelayCommand]
        private void EnableEditMode()
        {
            IsEditMode = true;
        }

        [RelayCommand]
        private void DisableEditMode()
        {
            // Leaving edit mode also clears every item's mark.
            IsEditMode = false;
            ChangeAblage(false);
        }

        [RelayCommand]
        private void Remove()
        {
            IsEditMode = false;
            // Union drops duplicate item references, so an item appearing in two lists contributes
            // its id once.
            var newInformationIds = Einladungen.Where(e => e.Ablage).Union(Vorlagen.Where(v => v.Ablage)).Union(Niederschriften.Where(n => n.Ablage)).Union(Anlagen.Where(a => a.Ablage));
            newInformationProvider.SetNewInformationAblage(newInformationIds.Select(i => i.NewInformationItemId).ToList());
            // The reload task is not awaited, so Remove returns before the lists are refreshed.
            LoadNewInformations();
        }

        [RelayCommand]
        private void CheckAll()
        {
            // Acts as a toggle. If every item is marked, all are unmarked; otherwise all are
            // marked. For example, with 3 items of which 2 are marked, all 3 end up marked. With
            // empty lists it unmarks nothing.
            if (AllNewItemsChecked)
            {
                ChangeAblage(false);
            }
            else
            {
                ChangeAblage(true);
            }
            UpdateAllNewItemsChecked();
        }

        [RelayCommand]
        private void ChangeAblage(bool ablage)
        {
            // Sets the flag on each distinct item across all four lists.
            Einladungen.Union(Niederschriften).Union(Vorlagen).Union(Anlagen).ForEach(e => e.Ablage = ablage);
        }

        [RelayCommand]
        private void UpdateAllNewItemsChecked()
        {
            // Needed because AllNewItemsChecked is computed and has no notification tied to the
            // items' Ablage changes.
            OnPropertyChanged("AllNewItemsChecked");
        }

        public void Dispose()
        {
            // Stops the messenger from triggering further loads on this instance.
            messenger.UnregisterAll(this);
        }
    }
}
