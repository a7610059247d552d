/*
 * Backs a settings view whose seven settings are read from richSettingsProvider at construction
 * and written back through their generated change hooks as soon as they change. The week count is
 * also broadcast, and a new history start date triggers a full data update. The commands reload or
 * delete cached appointments, news, chat, Akten, groups, favorites and notes, each checking forced
 * offline mode, then connectivity, then asking for confirmation. The longer commands run on a pool
 * thread through RunLoggingFailure and show their dialogs through dispatcherService. Other parts
 * of the app learn of resets only through messenger messages such as
 * RestartDataServiceWorkerMessage, sent after the local data has been cleared.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Models;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Windows;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// Resolved through the DevExpress POCO GetService extension on every access; only SendLogs
    /// uses it.
    /// </summary>
    private INavigationService NavigationService => this.GetService<INavigationService>();

    /// <summary>
    /// Each settings field gets a generated public property; assigning it runs the matching hook,
    /// which writes the value to richSettingsProvider at once, so there is no separate save step.
    /// </summary>
    [ObservableProperty]
    private bool confirmClosing;

    /// <summary>
    /// Persisted and acted on in OnDateTimeFromChanging, a Changing hook, rather than in a Changed
    /// hook like the other settings.
    /// </summary>
    [ObservableProperty] 
    private DateTime dateTimeFrom;

    /// <summary>
    /// Number of weeks ahead; the view offers the values listed in FutureWeeksSettings.
    /// </summary>
    [ObservableProperty] 
    private int futureWeeks;

    [ObservableProperty]
    private bool attachmentsInVorlage;

    /// <summary>
    /// Starts empty so the non-nullable string holds a value until LoadSettings reads the stored
    /// zoom.
    /// </summary>
    [ObservableProperty]
    private string documentsInitialZoom = string.Empty;

    [ObservableProperty]
    private bool aktenInPapers;

    /// <summary>
    /// Stored as an int under DocumentsPapersBeschluesseUmfang; this class only reads, writes and
    /// resets it.
    /// </summary>
    [ObservableProperty]
    private int beschlussInPapers;

    /// <summary>
    /// Every dependency below is resolved once in the constructor and kept for the life of the view
    /// model.
    /// </summary>
    private readonly IUserSettingsProvider userSettings;
    private readonly IStringsProvider strings;
    private readonly IMessageBoxService messageBoxService;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly IAkteProvider akteProvider;
    private readonly IGruppenProvider gruppenProvider;
    private readonly IFavoritenProvider favoritenProvider;
    /// <summary>
    /// Requested as the concrete ZendeNoSettingsProvider, whose Defaults table LoadDefaults reads
    /// in addition to the get and set methods.
    /// </summary>
    private readonly ZendeNoSettingsProvider richSettingsProvider;
    private readonly ITenantProvider tenantProvider;
    private readonly IOnlineStatusService onlineStatusService;
    private readonly ITenantRimDataService tenantRimDataService;
    /// <summary>
    /// Background task queue: ReloadEvents asks it whether downloads are pending, while ReloadChat
    /// and ReloadAkten add tasks to it.
    /// </summary>
    private readonly ZendeNoTaskProvider richTaskProvider;
    private readonly IRimHttpClient rimHttpClient;
    private readonly IUpdateInteractor updateInteractor;
    private readonly ILogger logger;
    private readonly IDocumentsProvider documentsProvider;
    private readonly IDispatcherService dispatcherService;
    /// <summary>
    /// Fully qualified because DevExpress.Mvvm, also imported, declares its own IMessenger; every
    /// message in this class goes through the CommunityToolkit one.
    /// </summary>
    private readonly CommunityToolkit.Mvvm.Messaging.IMessenger messenger;

    /// <summary>
    /// Takes its dependencies from App.ServiceProvider so the class can be created without
    /// arguments.
    /// </summary>
    public SettingsViewModel() : this(App.ServiceProvider) { }

    /// <summary>
    /// GetRequiredService throws for any unregistered service, so construction fails instead of
    /// leaving a null field. LoadSettings runs last because assigning the properties fires hooks
    /// that already use richSettingsProvider and messenger.
    /// </summary>
    public SettingsViewModel(IServiceProvider services)
    {
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        strings = services.GetRequiredService<IStringsProvider>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        akteProvider = services.GetRequiredService<IAkteProvider>();
        gruppenProvider = services.GetRequiredService<IGruppenProvider>();
        favoritenProvider = services.GetRequiredService<IFavoritenProvider>();
        richSettingsProvider = services.GetRequiredService<ZendeNoSettingsProvider>();
        tenantProvider = services.GetRequiredService<ITenantProvider>();
        onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
        tenantRimDataService = services.GetRequiredService<ITenantRimDataService>();
        richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        updateInteractor = services.GetRequiredService<IUpdateInteractor>();
        logger = services.GetRequiredService<ILogger>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        documentsProvider = services.GetRequiredService<IDocumentsProvider>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        messenger = services.GetRequiredService<CommunityToolkit.Mvvm.Messaging.IMessenger>();

        LoadSettings();
    }

    public virtual void RaisePropertyChanged(string propertyName)
    {
    }

    /// <summary>
    /// Each assignment goes through the generated setter, so the hooks fire: values are written
    /// back unchanged and FutureWeeks also sends RichSettingChangedMessage. DateTimeFrom is
    /// assigned while its field is still default, so OnDateTimeFromChanging returns early instead
    /// of reloading.
    /// </summary>
    private void LoadSettings()
    {
        ConfirmClosing = richSettingsProvider.GetBoolean(RichSettingKey.ProgramBehaviorConfirmClosing);
        // DateTime.Parse uses the current culture, matching the ToString() used when the date is
        // written; an empty or unparsable stored value throws here and so fails the constructor.
        DateTimeFrom = DateTime.Parse(richSettingsProvider.GetValue(RichSettingKey.DataUpdateHistoryFromDate));
        FutureWeeks = richSettingsProvider.GetInt(RichSettingKey.TermineWochenVoraus);
        AttachmentsInVorlage = richSettingsProvider.GetBoolean(RichSettingKey.AttachmentsInVorlage);
        DocumentsInitialZoom = richSettingsProvider.GetValue(RichSettingKey.DocumentInitialZoom);
        AktenInPapers = richSettingsProvider.GetBoolean(RichSettingKey.AkteInPapers);
        BeschlussInPapers = richSettingsProvider.GetInt(RichSettingKey.DocumentsPapersBeschluesseUmfang);

    }

    /// <summary>
    /// The hooks write the property rather than the value parameter; both hold the new value
    /// because Changed hooks run after the field is assigned.
    /// </summary>
    partial void OnConfirmClosingChanged(bool value)
    {
        richSettingsProvider.SetBoolean(RichSettingKey.ProgramBehaviorConfirmClosing, ConfirmClosing);
    }

    /// <summary>
    /// Runs before the field changes and receives both values. Being async void, it lets the setter
    /// return at the first await, and a failure of the update is caught and logged below instead of
    /// reaching the caller.
    /// </summary>
    async partial void OnDateTimeFromChanging(DateTime oldValue, DateTime newValue)
    {
        // The new date is stored before either check, so even the first assignment from
        // LoadSettings writes it back.
        richSettingsProvider.SetValue(RichSettingKey.DataUpdateHistoryFromDate, newValue.ToString());
        // Ab welchem Zeitpunkt Daten vom Backend neu geladen werden sollen
        if (oldValue == newValue) 
        {
            return;
        }

        // A default old value means the field was never set, as on the first assignment in
        // LoadSettings; only a later change from the view or LoadDefaults goes on to reload.
        if (oldValue == default)
        {
            // First time set, do nothing
            return;
        }

        // Termineliste auf letzten Stand bringen
        userSettings.Delete("InternetLastChanged");
        // These stored timestamps, with InternetLastChanged above, are removed before UpdateData
        // is called.
        userSettings.Delete("LastUpdateToList");
        userSettings.Delete("LastUpdateAkten");
        try
        {
            // Server information is fetched first and handed to UpdateData; the worker restart and
            // the page reload message are sent only after the update has finished.
            await updateInteractor.UpdateData(await rimHttpClient.GetServerInformation());
            messenger.Send(new RestartDataServiceWorkerMessage());

            // reload pages
            messenger.Send(new TerminUpdatedMessage(-1));
        }
        catch (Exception e)
        {
            // A failure in fetching, updating or messaging ends up here; the stored date and the
            // removed timestamps stay as they are.
            logger.Warning(e, "Daten konnten nicht neu geladen werden\n");
        }
    }

    /// <summary>
    /// Generated as DocumentsInitialZoomChangedCommand; the view passes the chosen zoom text, and
    /// the property's own hook persists it.
    /// </summary>
    [RelayCommand]
    private void DocumentsInitialZoomChanged(string parm)
    {
        DocumentsInitialZoom = parm;
    }

    /// <summary>
    /// The only setting whose change is also broadcast, so listeners of RichSettingChangedMessage
    /// can react to the new week count.
    /// </summary>
    partial void OnFutureWeeksChanged(int value)
    {
        richSettingsProvider.SetInt(RichSettingKey.TermineWochenVoraus, FutureWeeks);
        messenger.Send(new RichSettingChangedMessage(RichSettingKey.TermineWochenVoraus));
    }

    partial void OnAttachmentsInVorlageChanged(bool value)
    {
        richSettingsProvider.SetBoolean(RichSettingKey.AttachmentsInVorlage, AttachmentsInVorlage);
    }

    partial void OnDocumentsInitialZoomChanged(string value)
    {
        richSettingsProvider.SetValue(RichSettingKey.DocumentInitialZoom, DocumentsInitialZoom);
    }

    partial void OnAktenInPapersChanged(bool value)
    {
        richSettingsProvider.SetBoolean(RichSettingKey.AkteInPapers, AktenInPapers);
    }

    partial void OnBeschlussInPapersChanged(int value)
    {
        richSettingsProvider.SetInt(RichSettingKey.DocumentsPapersBeschluesseUmfang, BeschlussInPapers);
    }

    /// <summary>
    /// Choices offered for FutureWeeks, in display order.
    /// </summary>
    public static List<int> FutureWeeksSettings => [2, 4, 6, 8, 10, 12, -1];

    /// <summary>
    /// These flags are read from the stores on every get and raise no change notification of their
    /// own.
    /// </summary>
    public bool HasAkte => userSettings.ReadBool("akte");

    /// <summary>
    /// True when the akte flag is set or the provider reports own Akten; by short-circuit the
    /// provider is asked only when the flag is false.
    /// </summary>
    public bool CanDeleteAkten => HasAkte || akteProvider.HasOwnAkten();

    public bool HasChat => userSettings.ReadBool("Chat");

    public bool HasFavorites => userSettings.ReadBool("favorites");

    public bool CanDeleteGruppen => gruppenProvider.HasOwnGruppen();

    /// <summary>
    /// Same pattern as CanDeleteAkten: the favorites flag first, then the provider.
    /// </summary>
    public bool CanDeleteFavorites => HasFavorites || favoritenProvider.HasFavorites();

    public bool HasBeschluesseInPapers => strings.GetRimBool("documents.papers.beschluesse");

    public bool HasAbweichendeBeschluesseInPapers => userSettings.ReadBool("DocumentsPapersBeschluesseAbweichend");

    /// <summary>
    /// Built from the DeletePlaceholder text with the localized data name passed for "%s"; the
    /// other three Delete...Text properties follow the same pattern.
    /// </summary>
    public string DeleteAnnotationsText => strings.GetString("DeletePlaceholder", "%s", strings.GetString("Notizen"));

    /// <summary>
    /// Shows when notes were last deleted: the stored time, or the Never text when ReadDateTime
    /// gives default. The backslash keeps the h literal, so the time is followed by the word Uhr
    /// instead of another hour value. DeleteNotizen raises PropertyChanged for this property after
    /// storing a new time.
    /// </summary>
    public string DeleteAnnotationsCaption
    {
        get
        {
            DateTime deletedAtVal = userSettings.ReadDateTime("persDatenGeloeschtAmAnnotations");
            string deletedAt = deletedAtVal == default ? strings.GetString("Never") : deletedAtVal.ToString("dd.MM.yyyy HH:mm U\\hr");
            return "(" + strings.GetString("LastDeletion", "%s", deletedAt) + ")";
        }
    }

    public string DeleteAktenText => strings.GetString("DeletePlaceholder", "%s", strings.GetString("Akten"));

    /// <summary>
    /// Same as DeleteAnnotationsCaption but reads persDatenGeloeschtAmAkten; DeleteAkten refreshes
    /// it.
    /// </summary>
    public string DeleteAktenCaption
    {
        get
        {
            DateTime deletedAtVal = userSettings.ReadDateTime("persDatenGeloeschtAmAkten");
            string deletedAt = deletedAtVal == default ? strings.GetString("Never") : deletedAtVal.ToString("dd.MM.yyyy HH:mm U\\hr");
            return "(" + strings.GetString("LastDeletion", "%s", deletedAt) + ")";
        }
    }

    public string DeleteGruppenText => strings.GetString("DeletePlaceholder", "%s", strings.GetString("Groups"));

    /// <summary>
    /// Same as DeleteAnnotationsCaption but reads persDatenGeloeschtAmGroups; DeleteGruppen
    /// refreshes it.
    /// </summary>
    public string DeleteGruppenCaption
    {
        get
        {
            DateTime deletedAtVal = userSettings.ReadDateTime("persDatenGeloeschtAmGroups");
            string deletedAt = deletedAtVal == default ? strings.GetString("Never") : deletedAtVal.ToString("dd.MM.yyyy HH:mm U\\hr");
            return "(" + strings.GetString("LastDeletion", "%s", deletedAt) + ")";
        }
    }

    public string DeleteFavoritesText => strings.GetString("DeletePlaceholder", "%s", strings.GetString("CommonFavorites"));

    /// <summary>
    /// Same as DeleteAnnotationsCaption but reads persDatenGeloeschtAmFavorites; DeleteFavoriten
    /// refreshes it.
    /// </summary>
    public string DeleteFavoritesCaption
    {
        get
        {
            DateTime deletedAtVal = userSettings.ReadDateTime("persDatenGeloeschtAmFavorites");
            string deletedAt = deletedAtVal == default ? strings.GetString("Never") : deletedAtVal.ToString("dd.MM.yyyy HH:mm U\\hr");
            return "(" + strings.GetString("LastDeletion", "%s", deletedAt) + ")";
        }
    }


    /// <summary>
    /// Runs a command's work on a pool thread. The returned Task ends with the work, and a
    /// failure is logged instead of reaching the command.
    /// </summary>
    private Task RunLoggingFailure(Func<Task> work)
    {
        // Task.Run with an async lambda returns a task that completes with the inner work, not at
        // its first await, so the async command's task spans the whole operation.
        return Task.Run(async () =>
        {
            try
            {
                await work();
            }
            catch (Exception e)
            {
                // Any exception from the checks, dialogs, server call or database work ends the
                // command at that point; steps already done are not undone.
                logger.Warning(e, "Aktion der Einstellungen abgebrochen\n");
            }
        });
    }

    /// <summary>
    /// Reloads appointments but keeps documents: DeleteTerminData(false) removes the appointment
    /// records without touching Media rows or files.
    /// </summary>
    [RelayCommand]
    private Task ReloadEvents()
    {
        // RunLoggingFailure runs the lambda on a pool thread, so every message box here goes
        // through dispatcherService.Invoke. The Task returned to the command ends when the reload
        // has finished.
        return RunLoggingFailure(async () =>
        {
            // The checks run in a fixed order: forced offline first, then connectivity, then
            // pending downloads. Each shows its own message and ends the command.
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }
            // While any GetToTask, DownloadVorgangTask or DownloadMediaTask is queued, the reload
            // is refused with a wait message.
            if (
                richTaskProvider.HasRichTasks(TaskType.GetToTask) ||
                richTaskProvider.HasRichTasks(TaskType.DownloadVorgangTask) ||
                richTaskProvider.HasRichTasks(TaskType.DownloadMediaTask)
                )
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertSettingsChangeWaitForUpdateRunning"), strings.GetString("Aktualisierung")); });
                return;
            }

            // Starts as No and is assigned inside the dispatched call, then read after Invoke
            // returns.
            MessageResult res = MessageResult.No;
            dispatcherService.Invoke(() => { res = messageBoxService.ShowMessage(strings.GetString("AlertTermineErneutLadenSicherheitsabfrage"), strings.GetString("TermineErneutLaden"), MessageButton.YesNo); });
                                   
            // Only No stops here; any other result goes on with the reload.
            if (res == MessageResult.No)
            {
                return;
            }

            // LastUpdateAkten
            userSettings.Delete("LastUpdateAkten");

            // Termineliste auf letzten Stand bringen
            userSettings.Delete("InternetLastChanged");
            // Local appointment data is deleted before UpdateData runs. DeleteTerminData logs its
            // own failures, so the update still runs if the deletion failed.
            DeleteTerminData(false);
            await updateInteractor.UpdateData(await rimHttpClient.GetServerInformation());
            // Sent only after UpdateData has completed.
            messenger.Send(new RestartDataServiceWorkerMessage());
        });
    }

    /// <summary>
    /// Same flow as ReloadEvents, but DeleteTerminData(true) also deletes the linked Media rows,
    /// their files and their full-text index entries.
    /// </summary>
    [RelayCommand]
    private Task ReloadEventsWithDocs()
    {
        return RunLoggingFailure(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }
            if (
                richTaskProvider.HasRichTasks(TaskType.GetToTask) ||
                richTaskProvider.HasRichTasks(TaskType.DownloadVorgangTask) ||
                richTaskProvider.HasRichTasks(TaskType.DownloadMediaTask)
                )
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertSettingsChangeWaitForUpdateRunning"), strings.GetString("Aktualisierung")); });
                return;
            }

            MessageResult res = MessageResult.No;
            dispatcherService.Invoke(() => { res = messageBoxService.ShowMessage(strings.GetString("AlertTermineErneutLadenSicherheitsabfrage"), strings.GetString("TermineErneutLaden"), MessageButton.YesNo); });
            if (res == MessageResult.No)
            {
                return;
            }

            // LastUpdateAkten
            userSettings.Delete("LastUpdateAkten");

            // Termineliste auf letzten Stand bringen
            userSettings.Delete("InternetLastChanged");
            DeleteTerminData(true);
            await updateInteractor.UpdateData(await rimHttpClient.GetServerInformation());
            messenger.Send(new RestartDataServiceWorkerMessage());
        });
    }

    /// <summary>
    /// Removes every Termin, Top, Vorgang, Beratung and Genehmigungsvermerk through one context.
    /// With removeDocs the Media reachable from them are collected and unlinked, then deleted as
    /// files, rows and index entries after the first save. Exceptions are logged and not rethrown,
    /// so callers cannot tell whether it succeeded.
    /// </summary>
    private void DeleteTerminData(bool removeDocs)
    {
        try
        {
            using RichDbContextBase dc = dbFactory.CreateDbContext();
    
            // Media are added from every entity type, so the same Media can appear several times
            // until the list is deduplicated after the first save.
            List<Media> allDocs = [];

            // Termine löschen
            var termine = dc.Termine
                .Include(t => t.Einladungen)
                .Include(t => t.Niederschriften)
                .Include(t => t.Anlagen)
                .Include(t => t.Akten)
                .Include(t => t.Vorlagen)
                .Include(t => t.Genehmigungsvermerke);
            // Enumerating the query runs it; the Includes make the document collections available
            // to read and clear.
            foreach (Termin termin in termine)
            {
                if (removeDocs)
                {
                    allDocs.AddRange(termin.Einladungen);
                    allDocs.AddRange(termin.Niederschriften);
                    allDocs.AddRange(termin.Akten);
                    allDocs.AddRange(termin.Anlagen);
                    allDocs.AddRange(termin.Vorlagen);
                    // Clearing unlinks the collected media from the Termin before it is removed.
                    termin.Einladungen.Clear();
                    termin.Niederschriften.Clear();
                    termin.Akten.Clear();
                    termin.Anlagen.Clear();
                    termin.Vorlagen.Clear();
                }

                dc.Termine.Remove(termin);
            }

            // TOPs löschen
            var tops = dc.Tops
                .Include(t => t.Vorlage)
                .Include(t => t.Akten)
                .Include(t => t.Anlage);
            foreach (Top top in tops)
            {
                if (removeDocs)
                {
                    if (top.Vorlage != null)
                    {
                        allDocs.Add(top.Vorlage);
                    }
                    if (top.Anlage != null)
                    {
                        allDocs.Add(top.Anlage);
                    }
                    allDocs.AddRange(top.Akten);
                    top.Vorlage = null;
                    top.Anlage = null;
                    top.Akten.Clear();
                }
                // The references to Termin and Vorgang are set to null on every Top, with or
                // without removeDocs, before it is removed.
                top.Idtermin = null;
                top.GuidVorgang = null;
                dc.Tops.Remove(top);
            }

            // Vorgänge löschen
            var vorgaenge = dc.Vorgaenge
                .Include(v => v.Vorlage.Anlagen)
                .Include(v => v.Beschluss.Anlagen)
                .Include(v => v.KorrespondierendeVorlagen)
                .Include(v => v.ErgaenzendeVorlagen);
            // Vorgang documents are reached through Vorlage and Beschluss: their Anlagen are
            // cleared, and the Vorlage and Beschluss themselves are collected, but the Anlagen are
            // not added to allDocs.
            foreach (var vg in vorgaenge)
            {
                if (removeDocs && vg.Vorlage != null)
                {
                    vg.Vorlage.Anlagen.Clear();
                    allDocs.Add(vg.Vorlage);
                }
                if (removeDocs && vg.Beschluss != null)
                {
                    vg.Beschluss.Anlagen.Clear();
                    allDocs.Add(vg.Beschluss);
                }
                if (removeDocs)
                {
                    vg.Vorlage = null;
                    vg.KorrespondierendeVorlagen.Clear();
                    vg.ErgaenzendeVorlagen.Clear();
                }
                dc.Vorgaenge.Remove(vg);
            }

            // Beratungen löschen
            foreach (Beratung b in dc.Beratungen.Include(b => b.Beschluss.Anlagen))
            {
                // Beratungen here and Genehmigungsvermerke below follow the same pattern: the
                // Beschluss is collected, its Anlagen cleared and the link set to null before the
                // row is removed.
                if (removeDocs && b.Beschluss != null)
                {
                    b.Beschluss.Anlagen.Clear();
                    allDocs.Add(b.Beschluss);
                    b.Beschluss = null;
                }
                dc.Beratungen.Remove(b);
            }

            // Genehmigungsvermerke löschen
            foreach (Genehmigungsvermerk g in dc.Genehmigungsvermerke.Include(g => g.Beschluss.Anlagen))
            {
                if (removeDocs && g.Beschluss != null)
                {
                    g.Beschluss.Anlagen.Clear();
                    allDocs.Add(g.Beschluss);
                    g.Beschluss = null;
                }
                dc.Genehmigungsvermerke.Remove(g);
            }

            // The first save commits all record removals. Media deletion is a separate second
            // step, so if it fails the records stay deleted.
            dc.SaveChanges();

            if (removeDocs)
            {
                // Keeps one entry per MediaId. Example: a Vorlage with MediaId 7 collected from a
                // Termin and again from a Top appears twice; the grouping keeps the first, so its
                // file and row are deleted once.
                allDocs = [.. allDocs.GroupBy(m => m.MediaId).Select(g => g.First())];

                // Dateien löschen
                foreach (var doc in allDocs)
                {
                    // Files are deleted before the rows; a failure here stops the loop and leaves
                    // every Media row in place, because the second save is never reached.
                    documentsProvider.DeleteDocument(doc);
                }
            
                // Dokumente löschen
                dc.Medias.RemoveRange(allDocs);

                // Indizierung löschen
                var dIds = allDocs.Where(m => m.Typ == "D").Select(m => m.MediaId).ToArray();
                var aIds = allDocs.Where(m => m.Typ == "A").Select(m => m.MediaId).ToArray();
                dc.Volltextindizes.RemoveRange(dc.Volltextindizes.Where(v => dIds.Contains(v.MediaId)));
                dc.Volltextindizes.RemoveRange(dc.Volltextindizes.Where(v => aIds.Contains(v.MediaId)));
                
                // Commits the Media removals and the index removals together.
                dc.SaveChanges();
            }
        }
        catch (Exception e)
        {
            logger.Warning(e, "Termine konnten nicht erfolgreich gelöscht werden\n");
        }
    }

    /// <summary>
    /// Runs synchronously on the calling thread. After confirmation it deletes no rows; it only
    /// removes LastUpdateNews and restarts the data worker.
    /// </summary>
    [RelayCommand]
    private void ReloadNews()
    {
        if (onlineStatusService.ForceOfflineMode)
        {
            dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
            return;
        }
        if (!onlineStatusService.IsOnline)
        {
            messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung"));
            return;
        }
        if (messageBoxService.ShowMessage(strings.GetString("NewsAlertReloadAllQuestion"), strings.GetString("NewsAlertReloadAllTitle"), MessageButton.YesNo) == MessageResult.Yes)
        {
            userSettings.Delete("LastUpdateNews");
            messenger.Send(new RestartDataServiceWorkerMessage());
        }
    }

    [RelayCommand]
    private void SendLogs()
    {
        // Passes this view model as the navigation parameter to SendLogFilesView.
        NavigationService.Navigate("SendLogFilesView", true, this);
    }

    [RelayCommand]
    private void ShowDataPrivacy()
    {
        // Reads the privacy texts of the current tenant; nothing is shown unless the dictionary is
        // non-null and holds both the title key and the text key.
        Dictionary<string, string> dataPrivacy = tenantRimDataService.GetDataprivacy(tenantProvider.CurrentTenantId);
        if (dataPrivacy is { } && dataPrivacy.TryGetValue("datenschutz.title", out var title) && dataPrivacy.TryGetValue("datenschutz.text", out var text))
        {
            // The text is inserted into the HTML body as it is and shown on a white background;
            // ShowDialog blocks until the window closes.
            HtmlContentWindow window = new(title, "<html style=\"background:white;\"><body>" + text + "</body></html>");
            window.ShowDialog();
        }
    }

    /// <summary>
    /// The chat updater is stopped before the chat tables are emptied. It is restarted only at the
    /// end, after the timestamps are reset and the system group download is queued.
    /// </summary>
    [RelayCommand]
    private void ReloadChat()
    {
        if (onlineStatusService.ForceOfflineMode)
        {
            dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
            return;
        }
        if (!onlineStatusService.IsOnline)
        {
            messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung"));
            return;
        }
        if (messageBoxService.ShowMessage(strings.GetString("ChatAlertReloadAllQuestion"), strings.GetString("ChatReloadAll"), MessageButton.YesNo) == MessageResult.Yes)
        {
            messenger.Send(new StopWebserviceUpdaterMessage(typeof(ChatWebserviceUpdater)));

            using (RichDbContextBase dc = dbFactory.CreateDbContext())
            {
                foreach (Channel channel in dc.Channels.Include(c => c.Koerperschaften))
                {
                    // The Koerperschaften links are cleared before each Channel, and below each
                    // Systemgroup, is removed; all messages go in the same save.
                    channel.Koerperschaften.Clear();
                    dc.Channels.Remove(channel);
                }
                foreach (Systemgroup sgroup in dc.Systemgroups.Include(s => s.Koerperschaften))
                {
                    sgroup.Koerperschaften.Clear();
                    dc.Systemgroups.Remove(sgroup);
                }

                dc.Messages.RemoveRange(dc.Messages);
                dc.SaveChanges();

                // These keys are overwritten with TaskBase.DEFAULT_START_DATE, whereas the other
                // commands delete their LastUpdate keys.
                userSettings.Write("LastUpdateChannels", TaskBase.DEFAULT_START_DATE);
                userSettings.Write("LastUpdateMessages", TaskBase.DEFAULT_START_DATE);
                userSettings.Write("LastUpdateSystemgroups", TaskBase.DEFAULT_START_DATE);
            }
            // Queued after the context is disposed and before the restart messages are sent.
            richTaskProvider.AddTask(DownloadSystemgroupsTask.CreateRichTask());

            messenger.Send(new RestartDataServiceWorkerMessage());
            messenger.Send(new RestartWebserviceUpdaterMessage(typeof(ChatWebserviceUpdater)));
        }
    }

    /// <summary>
    /// Keeps the local Akten: after confirmation it removes LastUpdateAkten, sends the worker
    /// restart, then queues a DownloadAktenTask.
    /// </summary>
    [RelayCommand]
    private void ReloadAkten()
    {
        if (onlineStatusService.ForceOfflineMode)
        {
            dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
            return;
        }
        if (!onlineStatusService.IsOnline)
        {
            messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung"));
            return;
        }
        if (messageBoxService.ShowMessage(strings.GetString("AkteAlertReloadAllQuestion"), strings.GetString("AkteReloadAll"), MessageButton.YesNo) == MessageResult.Yes)
        {
            userSettings.Delete("LastUpdateAkten");
            messenger.Send(new RestartDataServiceWorkerMessage());
            richTaskProvider.AddTask(DownloadAktenTask.CreateRichTask());
        }
    }

    /// <summary>
    /// Deletes the user's private Akten on the server first. Local rows are removed only when the
    /// response reports Success, and the server's message is shown whatever the outcome.
    /// </summary>
    [RelayCommand]
    private Task DeleteAkten()
    {
        return RunLoggingFailure(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }

            string message = strings.GetString("AskPrivateDataDeleteConfirmation", "%s", strings.GetString("Akten"));
            string caption = strings.GetString("DeletePlaceholder", "%s", strings.GetString("Akten"));
            MessageResult messageResult = MessageResult.No;

            dispatcherService.Invoke(() => { messageResult = messageBoxService.ShowMessage(message, caption, MessageButton.YesNo); });

            if (messageResult == MessageResult.Yes)
            {
                // If this call throws, RunLoggingFailure logs the exception and no message is
                // shown.
                DeletePrivateDataModel response = await rimHttpClient.DeletePrivateData("akten");
                if (response.Success)
                {
                    using RichDbContextBase dc = dbFactory.CreateDbContext();
                    // Stores the server's deletion time, or DEFAULT_START_DATE when none is sent,
                    // then refreshes the caption that displays it.
                    userSettings.Write("persDatenGeloeschtAmAkten", response.DateAkten ?? TaskBase.DEFAULT_START_DATE);
                    OnPropertyChanged(nameof(DeleteAktenCaption));

                    // Private Akten löschen
                    foreach (Media akte in dc.Medias
                        .Include(m => m.Koerperschaften)
                        .Where(m => m.Typ == "RIM" && m.IdBesitzer == userSettings.ReadInt("userid", -1)))
                    {
                        // Only Media of Typ RIM whose owner is the stored userid are removed, each
                        // after its Koerperschaften links are cleared; with no userid stored,
                        // ReadInt gives -1 and that is compared instead.
                        akte.Koerperschaften.Clear();
                        dc.Medias.Remove(akte);
                    }

                    dc.SaveChanges();
                }
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(response.Msg); });
            }
        });
        
    }

    /// <summary>
    /// Same flow as DeleteAkten for groups; locally only groups whose IdFraktion is -1 are removed,
    /// each after its Koerperschaften links are cleared.
    /// </summary>
    [RelayCommand]
    private Task DeleteGruppen()
    {
        return RunLoggingFailure(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }

            string message = strings.GetString("AskPrivateDataDeleteConfirmation", "%s", strings.GetString("Groups"));
            string caption = strings.GetString("DeletePlaceholder", "%s", strings.GetString("Groups"));
            MessageResult messageResult = MessageResult.No;

            dispatcherService.Invoke(() => { messageResult = messageBoxService.ShowMessage(message, caption, MessageButton.YesNo); });

            if (messageResult == MessageResult.Yes)
            {
                DeletePrivateDataModel response = await rimHttpClient.DeletePrivateData("gruppen");
                if (response.Success)
                {
                    userSettings.Write("persDatenGeloeschtAmGroups", response.DateGroups ?? TaskBase.DEFAULT_START_DATE);
                    OnPropertyChanged(nameof(DeleteGruppenCaption));

                    using (RichDbContextBase dc = dbFactory.CreateDbContext())
                    {
                        // Eigene Gruppen löschen
                        foreach (var gruppe in dc.Gruppen.Include(g => g.Koerperschaften).Where(g => g.IdFraktion == -1))
                        {
                            gruppe.Koerperschaften.Clear();
                            dc.Gruppen.Remove(gruppe);
                        }
                        dc.SaveChanges();
                    }
                }
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(response.Msg); });
            }
        });
    }

    /// <summary>
    /// Makes no server call: after confirmation it stops the favorites updater, deletes every local
    /// favorites item and collection, removes LastUpdateFavorites, then restarts the data worker
    /// and the updater.
    /// </summary>
    [RelayCommand]
    private void ReloadFavoriten()
    {
        if (onlineStatusService.ForceOfflineMode)
        {
            dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
            return;
        }
        if (!onlineStatusService.IsOnline)
        {
            messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung"));
            return;
        }
        if (messageBoxService.ShowMessage(strings.GetString("SettingsFavoritesAlertReloadAllQuestion"), strings.GetString("SettingsFavoritesAlertReloadAllTitle"), MessageButton.YesNo) == MessageResult.Yes)
        {
            messenger.Send(new StopWebserviceUpdaterMessage(typeof(FavoritenWebserviceUpdater)));

            using (RichDbContextBase dc = dbFactory.CreateDbContext())
            {
                // Items and collections are removed in a single SaveChanges.
                dc.FavoritesItems.RemoveRange(dc.FavoritesItems);
                dc.FavoritesCollections.RemoveRange(dc.FavoritesCollections);
                dc.SaveChanges();
            }
            userSettings.Delete("LastUpdateFavorites");
            messenger.Send(new RestartDataServiceWorkerMessage());

            messenger.Send(new RestartWebserviceUpdaterMessage(typeof(FavoritenWebserviceUpdater)));
        }
    }


    /// <summary>
    /// Same flow as DeleteAkten; after a successful server deletion every local favorites item and
    /// collection is removed, not only the user's own.
    /// </summary>
    [RelayCommand]
    private Task DeleteFavoriten()
    {
        return RunLoggingFailure(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }

            string message = strings.GetString("AskPrivateDataDeleteConfirmation", "%s", strings.GetString("CommonFavorites"));
            string caption = strings.GetString("DeletePlaceholder", "%s", strings.GetString("CommonFavorites"));
            MessageResult messageResult = MessageResult.No;

            dispatcherService.Invoke(() => { messageResult = messageBoxService.ShowMessage(message, caption, MessageButton.YesNo); });

            if (messageResult == MessageResult.Yes)
            {
                DeletePrivateDataModel response = await rimHttpClient.DeletePrivateData("favoriten");
                if (response.Success)
                {
                    userSettings.Write("persDatenGeloeschtAmFavorites", response.DateFavorites ?? TaskBase.DEFAULT_START_DATE);
                    OnPropertyChanged(nameof(DeleteFavoritesCaption));

                    using RichDbContextBase dc = dbFactory.CreateDbContext();
                    dc.FavoritesItems.RemoveRange(dc.FavoritesItems);
                    dc.FavoritesCollections.RemoveRange(dc.FavoritesCollections);
                    dc.SaveChanges();
                }
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(response.Msg); });
            }
        });
    }

    /// <summary>
    /// Same flow as DeleteAkten for notes.
    /// </summary>
    [RelayCommand]
    private Task DeleteNotizen()
    {
        return RunLoggingFailure(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Error")); });
                return;
            }
            if (!onlineStatusService.IsOnline)
            {
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Aktualisierung")); });
                return;
            }

            string message = strings.GetString("AskPrivateDataDeleteConfirmation", "%s", strings.GetString("Notizen"));
            string caption = strings.GetString("DeletePlaceholder", "%s", strings.GetString("Notizen"));
            MessageResult messageResult = MessageResult.No;

            dispatcherService.Invoke(() => { messageResult = messageBoxService.ShowMessage(message, caption, MessageButton.YesNo); });

            if (messageResult == MessageResult.Yes)
            {
                DeletePrivateDataModel response = await rimHttpClient.DeletePrivateData("notizen");
                if (response.Success)
                {
                    userSettings.Write("persDatenGeloeschtAmAnnotations", response.DateAnnotations ?? TaskBase.DEFAULT_START_DATE);
                    OnPropertyChanged(nameof(DeleteAnnotationsCaption));
                    using RichDbContextBase dc = dbFactory.CreateDbContext();
                    // Removes only annotations created by the stored userid whose Idfraktion is
                    // null or -1; all others stay.
                    dc.Annotations.RemoveRange(dc.Annotations.Where(a => a.Erstelltvonid == userSettings.ReadInt("userid", -1) && (a.Idfraktion == null || a.Idfraktion == -1)));
                    dc.SaveChanges();
                }
                dispatcherService.Invoke(() => { messageBoxService.ShowMessage(response.Msg); });
            }
        });
    }

    /// <summary>
    /// Each assignment goes through the setter, so the change hooks persist the defaults; a value
    /// equal to the current one fires no hook. The casts need Defaults to hold the matching boxed
    /// types and throw otherwise.
    /// </summary>
    [RelayCommand]
    private void LoadDefaults()
    {
        ConfirmClosing = (bool)richSettingsProvider.Defaults[RichSettingKey.ProgramBehaviorConfirmClosing];
        // The default date comes from the current tenant rather than from Defaults. Single throws
        // unless exactly one tenant has the current id, and a date different from the current one
        // makes OnDateTimeFromChanging start a full data update.
        DateTimeFrom = tenantProvider.GetTenants().Single(t => t.Id == tenantProvider.CurrentTenantId).TermineAb;
        FutureWeeks = (int)richSettingsProvider.Defaults[RichSettingKey.TermineWochenVoraus];
        AttachmentsInVorlage = (bool)richSettingsProvider.Defaults[RichSettingKey.AttachmentsInVorlage];
        DocumentsInitialZoom = (string)richSettingsProvider.Defaults[RichSettingKey.DocumentInitialZoom];
        AktenInPapers = (bool)richSettingsProvider.Defaults[RichSettingKey.AkteInPapers];
        BeschlussInPapers = (int)richSettingsProvider.Defaults[RichSettingKey.DocumentsPapersBeschluesseUmfang];
    }
}
