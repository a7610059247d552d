/*
 * View model for the dialog that lists who a media record is shared with, and lets the user remove
 * sharings or add new ones. LoadKoerperschaften fills one list of SharingContainer items:
 * already-shared entries are marked Shared, and candidate groups and Koerperschaften are marked
 * not shared. ViewType picks which half SharingContainers shows. In ADD mode, toggled items
 * collect in AddedShares until SaveSharings sends them or Cancel reverts them. Each server change
 * goes through SetSharings. A successful change then sends an AkteUpdateMessage and rebuilds the
 * list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Models;
using Serilog;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUANOLIO_RICH.Services;

namespace QUANOLIO_RICH.ViewModels
{
    public partial class AkteFreigabenViewModel : ObservableObject
    {
        private readonly IGruppenProvider gruppenProvider;
        private readonly IKoerperschaftenProvider koerperschaftenProvider;
        private readonly IMediaProvider mediaProvider;
        private readonly IAkteProvider akteProvider;
        private readonly IRimHttpClient rimHttpClient;
        private readonly ILogger logger;
        private readonly IMessageBoxService messageBoxService;
        private readonly IStringsProvider strings;
        private readonly IOnlineStatusService onlineStatusService;
        private readonly IMessenger messenger;
        /// <summary>
        /// Containers the user has marked in ADD mode. They stay pending until SaveSharings
        /// succeeds or Cancel runs.
        /// </summary>
        private readonly List<SharingContainer> AddedShares = [];
        /// <summary>
        /// Holds both shared and unshared containers. Views read it only through the
        /// SharingContainers filter.
        /// </summary>
        private readonly List<SharingContainer> sharingContainers = [];
        private readonly IDispatcherService dispatcherService;
        private Media akte;

        [ObservableProperty] private ViewType viewType;
        /// <summary>
        /// DELETE mode yields containers with Shared true, and ADD mode yields those with Shared
        /// false. The sequence is re-evaluated only when a change for SharingContainers is raised,
        /// so toggling an item does not remove it from the view by itself.
        /// </summary>
        public IEnumerable<SharingContainer> SharingContainers => sharingContainers.Where(sc => (sc.Shared == (ViewType == ViewType.DELETE)));
        public AkteFreigabenViewModel(Media akte) : this(App.ServiceProvider, akte)
        {
        }

        /// <summary>
        /// GetRequiredService throws if any dependency is unregistered. ViewType starts as DELETE,
        /// so the dialog first lists existing sharings.
        /// </summary>
        public AkteFreigabenViewModel(IServiceProvider services, Media akte)
        {
            gruppenProvider = services.GetRequiredService<IGruppenProvider>();
            koerperschaftenProvider = services.GetRequiredService<IKoerperschaftenProvider>();
            mediaProvider = services.GetRequiredService<IMediaProvider>();
            akteProvider = services.GetRequiredService<IAkteProvider>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            logger = services.GetRequiredService<ILogger>();
            messageBoxService = services.GetRequiredService<IMessageBoxService>();
            strings = services.GetRequiredService<IStringsProvider>();
            onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
            messenger = services.GetRequiredService<IMessenger>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();

            this.akte = akte;
            ViewType = ViewType.DELETE;
        }

        /// <summary>
        /// Rebuilds the list in three passes: groups, then unshared Koerperschaften, then shared
        /// ones. A group with IdFraktion -1 and members 1 and 2 is offered while the record shares
        /// only member 1. It drops out once both are shared. Unshared Koerperschaften are offered
        /// only if their "AK00" right is above 0. They are sorted by type, then by Nachname.
        /// </summary>
        [RelayCommand] private void LoadKoerperschaften()
        {
            // Clearing first keeps repeated calls after save or delete from duplicating entries.
            sharingContainers.Clear();
            // Replaces the akte field with a fresh copy, so the shared-id checks below see current
            // Koerperschaften.
            akte = mediaProvider.GetMediaWithKoerperschaften(akte.MediaId);

            gruppenProvider.GetGruppen(true).Where(g => g.IdFraktion == -1 && (g.Koerperschaften.Count > 0)).ForEach(c =>
            {
                if (c.Koerperschaften.Any(k => (!akte.Koerperschaften.Select(a => a.Id).Contains(k.Id))))
                {
                    sharingContainers.Add(new SharingContainer(strings, c, false));
                }
            });

            koerperschaftenProvider.GetKoerperschaften(false).Where(k => !akte.Koerperschaften.Select(mk => mk.Id).Contains(k.Id) && k.Rights.TryGetValue("AK00", out var r) && r > 0)
                .OrderBy(k => k.IdTypKoerperschaft).ThenBy(k => k.Nachname).ForEach(k => sharingContainers.Add(new SharingContainer(strings, k, false)));

            akte.Koerperschaften.OrderBy(k => k.IdTypKoerperschaft).ThenBy(k => k.Nachname).ForEach(k => sharingContainers.Add(new SharingContainer(strings, k, true)));

            // The list was changed in place, so the filtered view must be told explicitly.
            OnPropertyChanged(nameof(SharingContainers));
        }

        public string Title => strings.GetString("AkteSharingsTitle") + " " + akte.Name;

        /// <summary>
        /// Only containers that wrap a single Koerperschaft can be removed. Group containers return
        /// without any request.
        /// </summary>
        [RelayCommand] private async Task DeleteSharing(SharingContainer sharingContainer)
        {
            if (sharingContainer.Koerperschaft is null)
            {
                return;
            }

            try
            {
                // Set for the duration of the request. The finally block clears it on success,
                // failure and exception alike.
                sharingContainer.ShowBtnAkDeleteSharing = true;
                var response = await SetSharings(akte.Id, 905, [sharingContainer.Koerperschaft.Id], true);
                if (!response.Success)
                {
                    messageBoxService.ShowMessage(strings.GetString("ErrorOccured"), strings.GetString("Error"));
                    return;
                }
            }
            catch (Exception ex)
            {
                messageBoxService.ShowMessage(strings.GetString("ErrorOccured") + " " + ex.Message, strings.GetString("Error"));
                return;
            }
            finally
            {
                sharingContainer.ShowBtnAkDeleteSharing = false;
            }

            // Reached only when the request succeeded. Other views are notified before this list
            // is rebuilt.
            messenger.Send(new AkteUpdateMessage(akte.Idherkunft, akte.TypHerkunft));

            sharingContainer.Shared = false;
            LoadKoerperschaften();
        }

        [RelayCommand] private void AddSharings()
        {
            ViewType = ViewType.ADD;
            OnPropertyChanged(nameof(SharingContainers));
        }

        [RelayCommand] private async Task SaveSharings()
        {
            // Forced offline mode stops the save before any ids are collected or any request is
            // made.
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() =>
                {
                    messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error"));
                });
                return;
            }

            List<int> koerperschaften = [];
            // Groups expand to their member ids. Selecting Koerperschaft 3 plus a group {3, 4}
            // yields [3, 3, 4], which Distinct reduces to [3, 4].
            AddedShares.ForEach(sharingContainer =>
            {
                if (sharingContainer.Koerperschaft is not null)
                {
                    koerperschaften.Add(sharingContainer.Koerperschaft.Id);
                }

                if (sharingContainer.Gruppe is not null)
                {
                    koerperschaften.AddRange(sharingContainer.Gruppe.Koerperschaften.Select(gk => gk.Id));
                }
            });
            koerperschaften = [.. koerperschaften.Distinct()];

            // With nothing selected, the view returns to DELETE without calling the server.
            if (koerperschaften.Count == 0)
            {
                ViewType = ViewType.DELETE;
                OnPropertyChanged(nameof(SharingContainers));
                return;
            }

            try
            {
                var response = await SetSharings(akte.Id, 905, koerperschaften, false);
                if (!response.Success)
                {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("ErrorOccured"), strings.GetString("Error")));
                    return;
                }
            }
            catch (Exception ex)
            {
                // While offline, the offline alert is shown instead of the exception text.
                if (!onlineStatusService.IsOnline)
                {
                    dispatcherService.Invoke(() =>
                        messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Error")));
                    return;
                }

                dispatcherService.Invoke(() =>
                    messageBoxService.ShowMessage(strings.GetString("ErrorOccured") + " " +
                                                    ex.Message,
                        strings.GetString("Error")));
                return;
            }
            // Reached only on success. After a failure the pending selection and ADD mode are
            // kept, so the user can retry.
            AddedShares.Clear();
            ViewType = ViewType.DELETE;
            LoadKoerperschaften();

            messenger.Send(new AkteUpdateMessage(akte.Idherkunft, akte.TypHerkunft));
        }

        /// <summary>
        /// The local provider is updated only after the server reports success, so the local
        /// sharings never get ahead of the server. The server call is keyed by the passed id, while
        /// the local update uses akte.MediaId.
        /// </summary>
        private async Task<ResponseModel> SetSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete)
        {
            logger.Debug($"Akte: setSharings(idherkunft = {idherkunft}, typherkunft = {typherkunft}, idkoerperschaften = [{string.Join(", ", idkoerperschaften)}], delete = {delete})");

            var response = await rimHttpClient.SetAkteSharings(idherkunft, typherkunft, idkoerperschaften, delete);

            if (response.Success)
            {
                akteProvider.SetSharing(akte.MediaId, idkoerperschaften, delete);
            }
            return response;
        }

        /// <summary>
        /// Reverts the Shared flag of every pending container, so these items count as unshared
        /// again once the view switches back.
        /// </summary>
        [RelayCommand] private void Cancel()
        {
            AddedShares.ForEach(sc => sc.Shared = false);
            AddedShares.Clear();
            ViewType = ViewType.DELETE;
            OnPropertyChanged(nameof(SharingContainers));
        }

        /// <summary>
        /// Hook called by the generated ViewType setter. It keeps the filtered list in step with
        /// every mode change, including plain assignments.
        /// </summary>
        partial void OnViewTypeChanged(ViewType value)
        {
            OnPropertyChanged(nameof(SharingContainers));
        }

        /// <summary>
        /// Ignored outside ADD mode. It flips Shared itself and keeps AddedShares in step with the
        /// new value.
        /// </summary>
        [RelayCommand] private void ToggleSharing(SharingContainer sharingContainer)
        {
            if (ViewType == ViewType.ADD)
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
        /// Unlike ToggleSharing, this does not flip Shared. It reads the value as already changed
        /// and only updates AddedShares. A repeated add of the same container is absorbed by the
        /// Distinct in SaveSharings.
        /// </summary>
        [RelayCommand] private void CheckBoxToggleSharing(SharingContainer sharingContainer)
        {
            if (ViewType == ViewType.ADD)
            {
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
    }
}
