/*
 * Backs a dialog for editing the user's private and shared notes on one item, keyed by typHerkunft
 * and idHerkunft, and lists the faction notes on that item. The constructor resolves its services
 * and loads all three sources from the annotation provider. When a text box loses focus,
 * SaveAnnotations compares the trimmed texts with the loaded annotations and creates, updates or
 * deletes one of them. Each change goes to the local store first, then to the server when online,
 * and is queued as a background task when offline or when the server call fails. Closing sends an
 * AnnotationChangedMessage and then raises CloseWindowEvent.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

#endregion

namespace QUANOLIO_RICH.ViewModels;

public partial class AnnotationDialogViewModel : ObservableObject
{
    /// <summary>
    /// The user's own loaded annotations. Null means none exists yet, which SaveAnnotations reads
    /// as "create on the first non-empty text". Each is replaced on create and set back to null
    /// after delete.
    /// </summary>
    private Annotation? privateAnnotation;
    private Annotation? sharedAnnotation;
    /// <summary>
    /// Key of the annotated item, passed to every provider call and to the close message.
    /// </summary>
    private readonly int idHerkunft;
    private readonly int typHerkunft;

    private readonly ILogger logger;
    private readonly IRimHttpClient rimHttpClient;
    private readonly IMessageBoxService messageBoxService;
    private readonly IStringsProvider strings;
    private readonly IAnnotationProvider annotationProvider;
    /// <summary>
    /// Receives the commit and delete tasks queued when a server call is skipped or fails.
    /// </summary>
    private readonly ZendeNoTaskProvider richTaskProvider;
    private readonly IOnlineStatusService onlineStatusService;
    private readonly IDispatcherService dispatcherService;
    private readonly IMessenger messenger;
    /// <summary>
    /// Bound note texts; the toolkit generates the PrivateNote and SharedNote properties from these
    /// fields.
    /// </summary>
    [ObservableProperty]
    private string privateNote = string.Empty;
    [ObservableProperty]
    private string sharedNote = string.Empty;
    /// <summary>
    /// Faction notes on the item, refilled after each save.
    /// </summary>
    public ObservableCollection<AnnotationKoerperschaft> FactionAnnotations { get; } = [];

    /// <summary>
    /// Raised by CloseWindow so the view can close itself.
    /// </summary>
    public event EventHandler? CloseWindowEvent;

    /// <summary>
    /// Every dependency is resolved with GetRequiredService, so a missing registration throws here
    /// before anything loads.
    /// </summary>
    public AnnotationDialogViewModel(IServiceProvider services, int typHerkunft, int idHerkunft)
    {
        logger = services.GetRequiredService<ILogger>();
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        strings = services.GetRequiredService<IStringsProvider>();
        annotationProvider = services.GetRequiredService<IAnnotationProvider>();
        richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
        onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        messenger = services.GetRequiredService<IMessenger>();

        this.typHerkunft = typHerkunft;
        this.idHerkunft = idHerkunft;

        // Both loads run synchronously, so the fields and texts are set before the constructor
        // returns.
        LoadOwnAnnotations();
        LoadFactionAnnotations();
    }

    private void LoadOwnAnnotations()
    {
        // Each load has its own try, so a failure reading the private note still lets the shared
        // note load. A failure is only logged, and that text stays empty.
        try
        {
            privateAnnotation = annotationProvider.GetSideAnnotation(typHerkunft, idHerkunft);
            if (privateAnnotation != null)
            {
                PrivateNote = privateAnnotation.Notiz;
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Fehler beim Laden der privaten Notiz");
        }

        try
        {
            sharedAnnotation = annotationProvider.GetFactionAnnotation(typHerkunft, idHerkunft);
            if (sharedAnnotation != null)
            {
                SharedNote = sharedAnnotation.Notiz;
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Fehler beim Laden der geteilten Notiz");
        }
    }

    private void LoadFactionAnnotations()
    {
        // Cleared before the query, so a failed load leaves an empty list instead of stale
        // entries.
        FactionAnnotations.Clear();
        try
        {
            annotationProvider
                .GetFactionAnnotations(typHerkunft, idHerkunft)
                .ForEach(x => FactionAnnotations.Add(x));
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Fehler beim Laden der Fraktionsnotiz");
        }
    }

    [RelayCommand]
    private async Task TextBoxUnfocused()
    {
        // The save finishes before the reload, so the list can include a shared note just created
        // or changed.
        await SaveAnnotations();
        // The refill goes through the dispatcher because it changes the bound collection.
        dispatcherService.Invoke(() => LoadFactionAnnotations());
    }

    [RelayCommand]
    private void CloseWindow()
    {
        // Notifies other listeners about the item before the window closes.
        messenger.Send(new AnnotationChangedMessage(idHerkunft, typHerkunft));
        CloseWindowEvent?.Invoke(this, EventArgs.Empty);
    }

    private async Task SaveAnnotations()
    {
        // Null texts count as empty and whitespace is trimmed, so a note of only spaces is treated
        // as cleared and leads to deletion.
        var sharedNote = (SharedNote ?? string.Empty).Trim();
        var privateNote = (PrivateNote ?? string.Empty).Trim();

        // Only the first matching branch runs per call, in this order: create shared, create
        // private, update shared, update private, delete shared, delete private. For example, if a
        // new shared text and a changed private text are both present, this call only creates the
        // shared note. The private change is compared again on the next unfocus.
        if (!string.IsNullOrEmpty(sharedNote) && sharedAnnotation == null)
        {
            sharedAnnotation = await Create(sharedNote, true);
        }
        else if (!string.IsNullOrEmpty(privateNote) && privateAnnotation == null)
        {
            privateAnnotation = await Create(privateNote, false);
        }
        else if (!string.IsNullOrEmpty(sharedNote) && sharedNote != sharedAnnotation!.Notiz)
        {
            // This branch is reached with a non-empty shared text only when the first branch did
            // not match, so sharedAnnotation is not null here. The text is saved only when it
            // differs from the stored Notiz.
            await Save(sharedNote, sharedAnnotation);
        }
        else if (!string.IsNullOrEmpty(privateNote) && privateNote != privateAnnotation!.Notiz)
        {
            // Likewise, the second branch guarantees privateAnnotation is set when the private
            // text is non-empty.
            await Save(privateNote, privateAnnotation);
        }
        else if (string.IsNullOrEmpty(sharedNote) && sharedAnnotation != null)
        {
            // Runs only when the text is empty and an annotation exists. The field is then
            // cleared, so the next non-empty text creates a new annotation.
            await Delete(sharedAnnotation);
            sharedAnnotation = null;
        }
        else if (string.IsNullOrEmpty(privateNote) && privateAnnotation != null)
        {
            await Delete(privateAnnotation);
            privateAnnotation = null;
        }
    }

    /// <summary>
    /// Updates one existing annotation. The local store and the in-memory Notiz change first, so
    /// local state holds the new text whatever the server does.
    /// </summary>
    private async Task Save(string note, Annotation annot)
    {
        annotationProvider.SaveAnnotation(annot.Idrich, note);
        annot.Notiz = note;
        if (onlineStatusService.IsOnline)
        {
            // Copies the annotation's fields into the server model, with the new note and the
            // parameters serialised by Annotation.SerialiseParameters.
            var annotationsModel = new AnnotationsModel
            {
                Idrich = annot.Idrich,
                Idfraktion = annot.Idfraktion,
                Idherkunft = annot.Idherkunft,
                Anzeigen = annot.Anzeigen,
                Erstelltam = annot.Erstelltam,
                Erstelltvon = annot.Erstelltvonid,
                Geaendertam = annot.Geaendertam,
                Geaendertvon = annot.Geaendertvonid,
                Notiz = note,
                Parameter = Annotation.SerialiseParameters(annot.Parameters),
                Typherkunft = annot.Typherkunft,
            };
            try
            {
                await rimHttpClient.SetAnnotations([annotationsModel]);
            }
            catch (RimException rimException)
            {
                // Uses the server's failure reason if present, else the exception message; that
                // text is logged and shown to the user.
                var failureReason = rimException.ResponseModel?.FailureReason ?? rimException.Message;
                logger.Error(rimException, "Fehler beim Speichern der Notiz " + failureReason);
                messageBoxService.ShowMessage(failureReason, strings.GetString("Error"));
                // After a failed push, the change is queued for a later commit instead of being
                // dropped.
                CreateAnnotTask(annot.Idrich);
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged, with no message box, and the change is still
                // queued.
                logger.Error(ex, "Fehler beim Speichern der Notiz " + ex.Message);
                CreateAnnotTask(annot.Idrich);
            }
        }
        else
        {
            // When offline, the change goes straight to the queue.
            CreateAnnotTask(annot.Idrich);
        }
    }

    /// <summary>
    /// Removes the annotation locally first, then on the server. As in Save, a failure or offline
    /// state queues a delete task.
    /// </summary>
    private async Task Delete(Annotation annot)
    {
        annotationProvider.DeleteAnnotation(annot.Idrich);
        if (onlineStatusService.IsOnline)
        {
            try
            {
                await rimHttpClient.DeleteAnnotations([annot.Idrich]);
            }
            catch (RimException ex)
            {
                var failureReason = ex.ResponseModel?.FailureReason ?? ex.Message;
                logger.Error(ex, "Fehler beim Löschen der Notiz " + failureReason);
                messageBoxService.ShowMessage(failureReason, strings.GetString("Error"));
                DeleteAnnotTask(annot.Idrich);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Löschen der Notiz " + ex.Message);
                DeleteAnnotTask(annot.Idrich);
            }
        }
        else
        {
            DeleteAnnotTask(annot.Idrich);
        }
    }

    /// <summary>
    /// Creates the annotation locally through the provider, which supplies its Idrich, then pushes
    /// it as Save does. The local annotation is returned whether or not the push succeeded, so the
    /// caller keeps it as the current private or shared note.
    /// </summary>
    private async Task<Annotation> Create(string note, bool isShared)
    {
        var annot = annotationProvider.CreateAnnotation(typHerkunft, idHerkunft, note, isShared);
        if (onlineStatusService.IsOnline)
        {
            try
            {
                var annotationsModel = new AnnotationsModel
                {
                    Idrich = annot.Idrich,
                    Idfraktion = annot.Idfraktion,
                    Idherkunft = annot.Idherkunft,
                    Anzeigen = annot.Anzeigen,
                    Erstelltam = annot.Erstelltam,
                    Erstelltvon = annot.Erstelltvonid,
                    Geaendertam = annot.Geaendertam,
                    Geaendertvon = annot.Geaendertvonid,
                    Notiz = note,
                    Parameter = Annotation.SerialiseParameters(annot.Parameters),
                    Typherkunft = annot.Typherkunft,
                };
                await rimHttpClient.SetAnnotations([annotationsModel]);
            }
            catch (RimException ex)
            {
                var failureReason = ex.ResponseModel?.FailureReason ?? ex.Message;
                logger.Error(ex, "Fehler beim Erstellen der Notiz " + failureReason);
                messageBoxService.ShowMessage(failureReason, strings.GetString("Error"));
                CreateAnnotTask(annot.Idrich);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Erstellen der Notiz " + ex.Message);
                CreateAnnotTask(annot.Idrich);
            }
        }
        else
        {
            CreateAnnotTask(annot.Idrich);
        }

        return annot;
    }

    /// <summary>
    /// Queues a CommitAnnotationTask for the given Idrich; used after both create and update.
    /// </summary>
    private void CreateAnnotTask(string idRICH)
    {
        richTaskProvider.AddTask(CommitAnnotationTask.CreateRichTask(idRICH));
    }

    /// <summary>
    /// Queues a DeleteAnnotationTask for the given Idrich.
    /// </summary>
    private void DeleteAnnotTask(string idRICH)
    {
        richTaskProvider.AddTask(DeleteAnnotationTask.CreateRichTask(idRICH));
    }
}
