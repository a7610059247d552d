/*
 * Manages which Koerperschaften (and groups of them) an Akte is shared with, in two modes chosen
 * by Type: DELETE lists the current shares, each of which can be removed, and ADD lists the
 * unshared entries for picking. Picks made in ADD mode are gathered in AddedShares until Save
 * sends them all at once or Cancel drops them. Each add or remove goes through SetSharings, which
 * calls the server and then mirrors a successful result into the local database. After a
 * successful change the entries are rebuilt through LoadKoerperschaften and the Akte tabs are
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.AppCmds;
using QUANOLIO_RICH.ViewModels;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using LibData.zendeNo.DAO;
using LibData.classes.Adapters;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using static QUANOLIO_RICH.AppCmds.Commands;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.ViewModels
{
    public class FreigabenViewModel : BaseViewModel
    {
        /// <summary>
        /// Builds a new list on each read: in DELETE mode it holds the entries with Shared true,
        /// and in ADD mode those with Shared false. Any change to Type or to the entries needs an
        /// OnPropertyChanged for this name before the view shows it.
        /// </summary>
        public List<SharingContainer> SharingContainers => _SharingContainers.Where(sc => sc.Shared == (Type == ViewType.DELETE)).ToList();

        /// <summary>
        /// Holds every entry, shared or not; it is filled only by LoadKoerperschaften.
        /// </summary>
        private readonly List<SharingContainer> _SharingContainers = new List<SharingContainer>();
        /// <summary>
        /// Entries picked in ADD mode and not yet saved; it is cleared by Cancel and after a
        /// successful save.
        /// </summary>
        private readonly List<SharingContainer> AddedShares = new List<SharingContainer>();

        private ViewType _Type;

        #region Commands

        private RelayCommand<SharingContainer> _DeleteSharingCommand;
        private RelayCommand _AddSharingsCommand;
        private RelayCommand _SaveSharingsCommand;
        private RelayCommand _CancelCommand;
        private RelayCommand<SharingContainer> _ToggleSharingCommand;
        private RelayCommand<SharingContainer> _CheckBoxToggleSharingCommand;

        #endregion

        #region Others

        public ViewType Type
        {
            get => _Type;
            set => SetProperty(ref _Type, value);
        }

        public RelayCommand<SharingContainer> DeleteSharingCommand
        {
            get => _DeleteSharingCommand;
            set => SetProperty(ref _DeleteSharingCommand, value);
        }

        public RelayCommand AddSharingsCommand
        {
            get => _AddSharingsCommand;
            set => SetProperty(ref _AddSharingsCommand, value);
        }

        public RelayCommand SaveSharingsCommand
        {
            get => _SaveSharingsCommand;
            set => SetProperty(ref _SaveSharingsCommand, value);
        }

        public RelayCommand CancelCommand
        {
            get => _CancelCommand;
            set => SetProperty(ref _CancelCommand, value);
        }

        public RelayCommand<SharingContainer> ToggleSharingCommand
        {
            get => _ToggleSharingCommand;
            set => SetProperty(ref _ToggleSharingCommand, value);
        }

        public RelayCommand<SharingContainer> CheckBoxToggleSharingCommand
        {
            get => _CheckBoxToggleSharingCommand;
            set => SetProperty(ref _CheckBoxToggleSharingCommand, value);
        }

        private ZendeNoDbContextProvider RichDbContextProvider => Dependencies.RichDbContextProvider;

        public IFreigabenProvider FreigabenProvider = new FreigabenProvider();

        private IRimHttpClient RimHttpClient => Dependencies.RimHttpClient;
        private ILoggingAdapter LoggingAdapter => Dependencies.LoggingAdapter;

        private readonly AkteItemViewModel AkteItem;

        private DevExpress.Mvvm.IMessageBoxService MessageBoxService => Dependencies.MessageBoxService;

        #endregion

        public FreigabenViewModel(AkteItemViewModel akteItem) : this(DependencyContainerRich.Providers, akteItem)
        {
        }

        /// <summary>
        /// Starts in DELETE mode, and the list stays empty until LoadKoerperschaften is called.
        /// </summary>
        public FreigabenViewModel(IDependencyContainerRich dependencies, AkteItemViewModel akteItem) : base(dependencies)
        {
            AkteItem = akteItem;
            Type = ViewType.DELETE;

            DeleteSharingCommand = new RelayCommand<SharingContainer>(DeleteSharing);
            AddSharingsCommand = new RelayCommand(AddSharings);
            SaveSharingsCommand = new RelayCommand(SaveSharings);
            CancelCommand = new RelayCommand(Cancel);
            ToggleSharingCommand = new RelayCommand<SharingContainer>(ToggleSharing);
            CheckBoxToggleSharingCommand = new RelayCommand<SharingContainer>(CheckBoxToggleSharing);
        }

        /// <summary>
        /// Removes a single share, sending only that entry's Koerperschaft id to SetSharings with
        /// delete set to true.
        /// </summary>
        private async void DeleteSharing(SharingContainer sharingContainer)
        {
            try
            {
                // Set to true for the duration of the request; the finally block resets it on
                // success, on failure and on an exception.
                sharingContainer.ShowBtnAkDeleteSharing = true;
                ResponseModel response = await SetSharings(AkteItem.Akte.Id, 905, new List<int> { sharingContainer.Koerperschaft.Id }, true);
                // A null or unsuccessful response shows an error and returns before the reload, so
                // the entry stays shared.
                if (response is null || !response.Success)
                {
                    MessageBoxService.ShowMessage(Application.GetString("ErrorOccured"), Application.GetString("Error"));
                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBoxService.ShowMessage(Application.GetString("ErrorOccured " + exception.Message), Application.GetString("Error"));
                return;
            }
            finally
            {
                sharingContainer.ShowBtnAkDeleteSharing = false;
            }
            ReloadAktenTabsCmd.Execute(new ReloadAktenTabsCmdParmeters(AkteItem.Akte.Idherkunft, AkteItem.Akte.TypHerkunft), null);
            // The entry is marked unshared before LoadKoerperschaften replaces all entries with
            // fresh ones from the provider.
            sharingContainer.Shared = false;
            LoadKoerperschaften();
        }

        /// <summary>
        /// Only switches the mode; the change notification makes the view show the unshared
        /// entries.
        /// </summary>
        private void AddSharings()
        {
            Type = ViewType.ADD;
            OnPropertyChanged(nameof(SharingContainers));
        }

        private async void SaveSharings()
        {
            // Nothing is sent and AddedShares is kept while the service worker reports offline.
            if (LibData.Service.ServiceWorker.GetInstance(false).IsOnline is false)
            {
                MessageBoxService.ShowMessage(Application.GetString("AlertOfflineMode"), Application.GetString("Error"));
                return;
            }

            // Collects the id of a directly picked Koerperschaft plus the ids of every member of a
            // picked group. For example, a pick of Koerperschaft 3 and a group with members 3 and
            // 5 gives [3, 3, 5], which Distinct reduces to [3, 5].
            List<int> idkoerperschaften = new List<int>();
            foreach (SharingContainer addedShare in AddedShares)
            {
                if (addedShare.Koerperschaft != null)
                {
                    idkoerperschaften.Add(addedShare.Koerperschaft.Id);
                }

                if (addedShare.Gruppe != null)
                {
                    idkoerperschaften.AddRange(addedShare.Gruppe.GruppeKoerperschaften
                            .Select(gk => gk.Koerperschaft.Id));
                }
            }
            idkoerperschaften = idkoerperschaften.Distinct().ToList();


            // If nothing was picked, the view returns to DELETE mode without calling the server.
            if (idkoerperschaften.Count == 0)
            {
                Type = ViewType.DELETE;
                OnPropertyChanged(nameof(SharingContainers));
                return;
            }
            try
            {
                ResponseModel response = await SetSharings(AkteItem.Akte.Id, 905, idkoerperschaften, false);
                if (response is null || !response.Success)
                {
                    MessageBoxService.ShowMessage(Application.GetString("ErrorOccured"), Application.GetString("Error"));
                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBoxService.ShowMessage(Application.GetString("ErrorOccured " + exception.Message), Application.GetString("Error"));
                return;
            }

            // AddedShares is cleared only on success; after a failure the picks remain, so Save
            // can be run again.
            AddedShares.Clear();
            // No notification is raised here because LoadKoerperschaften raises SharingContainers
            // afterwards, by which time Type already reads DELETE.
            Type = ViewType.DELETE;
            LoadKoerperschaften();
            ReloadAktenTabsCmd.Execute(new ReloadAktenTabsCmdParmeters(AkteItem.Akte.Idherkunft, AkteItem.Akte.TypHerkunft), null);
        }

        private async Task<ResponseModel> SetSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete)
        {
            
            LoggingAdapter.Debug($"Akte: setSharings(idherkunft = {idherkunft}, typherkunft = {typherkunft}, idkoerperschaften = [{String.Join(", ", idkoerperschaften)}], delete = {delete})");
            // The server is called first; the local database is only changed when the response is
            // non-null and successful. A failed response is returned without an exception, for
            // the caller to check.
            ResponseModel responseRim = await RimHttpClient.SetAkteSharings(idherkunft, typherkunft, idkoerperschaften, delete);
            if (responseRim is not null && responseRim.Success)
            {
                // The Akte is looked up as the Media row with Typ "RIM" whose Id equals
                // idherkunft.
                using (LibData.classes.zendeno.RichDbContextBase context = RichDbContextProvider.CreateContext())
                {
                    Media akteMedia = context.Medias.Include(m => m.MediaKoerperschaften).
                        SingleOrDefault(m => m.Typ == "RIM" && m.Id == idherkunft);

                    // On delete, the link is removed from both ends, from each affected
                    // Koerperschaft's collection and from the Media's collection.
                    if (delete)
                    {
                        var shares = context.Koerperschaften.Include(k => k.MediaKoerperschaften).Where(k => idkoerperschaften.Contains(k.Id));
                        foreach (Koerperschaft koerperschaft in shares)
                        {
                            koerperschaft.MediaKoerperschaften.RemoveAll(mk => mk.MediaId == akteMedia.MediaId);
                        }
                        akteMedia.MediaKoerperschaften.RemoveAll(mk => idkoerperschaften.Contains(mk.KoerperschaftId));
                    }
                    else
                    {

                        // On add, a MediaKoerperschaft is built for every requested Koerperschaft
                        // that exists in the database; ids that have no row are skipped without
                        // notice.
                        var mks = context.Koerperschaften.Where(k => idkoerperschaften.Contains(k.Id)).Select(k => new MediaKoerperschaft(k, akteMedia));
                        foreach (MediaKoerperschaft mk in mks)
                        {
                            // A link is added only if the Media has none yet for that
                            // Koerperschaft, so ids that are already shared are not duplicated.
                            if (!akteMedia.MediaKoerperschaften.Select(e => e.KoerperschaftId).Contains(mk.Koerperschaft.Id))
                            {
                                akteMedia.MediaKoerperschaften.Add(mk);
                            }
                        }
                    }
                    context.SaveChanges();
                }
            }
            return responseRim;
        }

        /// <summary>
        /// Clears the Shared flag on every pick so those entries go back to being unshared, then
        /// discards the picks and returns to DELETE mode.
        /// </summary>
        private void Cancel()
        {
            AddedShares.ForEach(sc => sc.Shared = false);
            AddedShares.Clear();
            Type = ViewType.DELETE;
            OnPropertyChanged(nameof(SharingContainers));
        }

        /// <summary>
        /// Has an effect only in ADD mode: it flips Shared and keeps AddedShares in step with the
        /// new value. SharingContainers is not notified here, so the visible list does not change
        /// until the mode changes.
        /// </summary>
        private void ToggleSharing(SharingContainer sharingContainer)
        {
            if (Type == ViewType.ADD)
            {
                sharingContainer.Shared = !sharingContainer.Shared;
                if (sharingContainer.Shared)
                {
                    AddedShares.Add(sharingContainer);
                }
                else
                {
                    AddedShares.Remove(sharingContainer);
                }
            }
        }

        /// <summary>
        /// Unlike ToggleSharing it does not flip Shared, because it expects the checkbox binding to
        /// have set it already; it only adds the entry to AddedShares or removes it.
        /// </summary>
        private void CheckBoxToggleSharing(SharingContainer sharingContainer)
        {
            if (Type == ViewType.ADD)
            {
                if (sharingContainer.Shared)
                {
                    // Repeated calls while Shared is true can add the same entry more than once;
                    // the Distinct in SaveSharings keeps the ids sent unique.
                    AddedShares.Add(sharingContainer);
                }
                else
                {
                    AddedShares.Remove(sharingContainer);
                }
            }
        }

        public void LoadKoerperschaften()
        {
            // The list is cleared before it is refilled, so entries are not duplicated across
            // reloads.
            _SharingContainers.Clear();
            _SharingContainers.AddRange(FreigabenProvider.GetSharingContainers(AkteItem));
            OnPropertyChanged(nameof(SharingContainers));
        }

        /// <summary>
        /// Keeps an entry when the filter is null, empty or whitespace. Otherwise it matches a
        /// case-insensitive substring of Bezeichnung: for example "amt" matches "Stadtamt". An
        /// entry whose Bezeichnung is null never matches a non-empty filter.
        /// </summary>
        public static bool FilterSharingContainerByNames(SharingContainer sharingContainer, string filterText)
        {
            if (string.IsNullOrWhiteSpace(filterText)) return true;
            filterText = filterText.ToLower();

            return (sharingContainer.Bezeichnung?.ToLower().Contains(filterText) ?? false);
        }
    }
}
