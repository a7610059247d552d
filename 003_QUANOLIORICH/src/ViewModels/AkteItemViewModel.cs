/*
 * View model for one file entry (a Media row) in a list. It derives display text, icons and
 * visibility flags from the entity and the user settings, and it offers commands to open, rename,
 * share, trash, restore and favorite the entry. The server commands run on Task.Run and first
 * check forced offline mode. They then call IRimHttpClient and copy the reply into the local
 * database through a fresh DbContext. Once their try block is entered, they send AkteUpdateMessage
 * from finally. The constructor registers for FavoriteChangeMessage, so Dispose must be called to
 * remove that registration.
 */
using System.Text;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using FontAwesome6;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using RimHttpClient.Models.Frakte;
using Serilog;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Views;

namespace QUANOLIO_RICH.ViewModels;

public partial class AkteItemViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider services;
    private readonly IStringsProvider strings;
    private readonly ILogger logger;
    private readonly IRimHttpClient rimHttpClient;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly IMessageBoxService messageBoxService;
    private readonly IUserSettingsProvider userSettings;
    private readonly IFavoritenProvider favoritesProvider;
    private readonly IOnlineStatusService onlineStatusService;
    private readonly IDispatcherService dispatcherService;
    private readonly IMessenger messenger;
    private readonly IMediaCommands mediaCommands;

    /// <summary>
    /// Replaced by RenameAkte with the entity loaded from that command's own context, and every
    /// derived property reads this value.
    /// </summary>
    public Media Akte { get; set; }

    public string FullTitle => Akte.Name;

    /// <summary>
    /// Takes the text after the last dot, so "a.tar.gz" gives "gz". A name without a dot gives the
    /// whole name back.
    /// </summary>
    public string Extension => FullTitle.Split('.').Last();

    public EFontAwesomeIcon Icon => CommonAkteComands.GetExtensionIcon(Extension);

    /// <summary>
    /// Set only from the constructor argument.
    /// </summary>
    public int Level { get; private set; }

    [ObservableProperty]
    private bool isRenameMode;

    [ObservableProperty]
    private bool editBoxFocused;

    [ObservableProperty]
    private string editTitle = string.Empty;

    public string UploadDate
    {
        get
        {
            if (Papierkorb)
                return strings.GetString("AkteInTrash"); // Gelöscht - File in trash

            // The backslash makes the h a literal character, so the format ends with the text
            // "Uhr" rather than another hour field.
            return Akte.Exportiert.ToString("dd.MM.yyyy HH:mm U\\hr");
        }
    }

    public string Size
    {
        get
        {
            if (Papierkorb)
                return string.Empty;

            return Utils.FormatUtils.FormatFilesize(Akte.Dateigroesse);
        }
    }

    public bool Papierkorb => Akte.Papierkorb;

    /// <summary>
    /// A missing "userid" setting reads as 0, so then every entry whose owner id is not 0 counts as
    /// shared to the user.
    /// </summary>
    public bool IsSharedToMe => Akte.IdBesitzer != userSettings.ReadInt("userid", 0);

    /// <summary>
    /// Reads the count of the Koerperschaften collection, which must already be loaded on the
    /// entity for the result to mean anything.
    /// </summary>
    public bool IsSharedToOthers => Akte.Koerperschaften.Count > 0;

    public string SharedTooltipString
    {
        get
        {
            if (IsSharedToMe)
            {
                var username = strings.GetString("Unknown");

                // Each read of this getter opens and disposes its own context. The query is
                // AsNoTracking because the row only supplies a display name.
                using var db = dbFactory.CreateDbContext();
                var sharer = db.Koerperschaften.AsNoTracking().SingleOrDefault(k => k.Id == Akte.IdBesitzer);
                if (sharer is not null)
                    username = sharer.GesamteBezeichnung;

                // The "%@" placeholder gets the owner's name, or the "Unknown" text when no
                // Koerperschaft row matches IdBesitzer.
                return strings.GetString("AkteSharedBy", new Dictionary<string, string> { { "%@", username } });
            }

            if (IsSharedToOthers)
                return strings.GetString("AkteSharingsTitle");

            return string.Empty;
        }
    }

    public bool IsFavorite
    {
        get
        {
            // Both must hold: the favorites feature enabled in the settings and the provider
            // reporting this entity as a favorite.
            return userSettings.ReadBool("favorites", false) && favoritesProvider.IsFavorite(Akte);
        }
    }

    public Visibility RestoreAkteVisibility
    {
        get
        {
            if (!Papierkorb)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
    }

    public Visibility ShareAndEditAkteVisibility
    {
        get
        {
            if (IsSharedToMe || Papierkorb)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
    }

    public Visibility MarkAsFavoriteVisibility
    {
        get
        {
            // Shown only when favorites are enabled and TypHerkunft equals 100. The same check on
            // 100 gates IsFavoriteVisibility below.
            if (!userSettings.ReadBool("favorites", false) || Akte.TypHerkunft != 100)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
    }

    public Visibility IsSharedVisibility
    {
        get
        {
            if (!IsSharedToOthers && !IsSharedToMe)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
    }

    public Visibility IsFavoriteVisibility
    {
        get
        {
            if (Akte.TypHerkunft != 100 || !IsFavorite)
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
    }

    public AkteItemViewModel(IServiceProvider services, Media akte, int level)
    {
        this.services = services;
        strings = services.GetRequiredService<IStringsProvider>();
        logger = services.GetRequiredService<ILogger>();
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        favoritesProvider = services.GetRequiredService<IFavoritenProvider>();
        onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        messenger = services.GetRequiredService<IMessenger>();
        mediaCommands = services.GetRequiredService<IMediaCommands>();

        // The view model itself is the recipient, and that registration is what Dispose removes.
        messenger.Register<FavoriteChangeMessage>(this, OnFavoriteChangeMessage);

        Akte = akte;
        Level = level;
    }

    private void OnFavoriteChangeMessage(object reciever, FavoriteChangeMessage message)
    {
        // Reacts only to messages carrying 2150 and this entity's Id, the same pair MarkAsFavorite
        // sends. Both properties are raised because IsFavoriteVisibility depends on IsFavorite.
        if (message.TypHerkunft == 2150 && message.IdHerkunft == Akte.Id)
        {
            OnPropertyChanged(nameof(IsFavorite));
            OnPropertyChanged(nameof(IsFavoriteVisibility));
        }
    }

    [RelayCommand]
    private void OpenAkte()
    {
        // Opening is ignored while the rename box is active.
        if (IsRenameMode)
            return;

        mediaCommands.OpenSingleMediaCommand.Execute(Akte);
    }

    [RelayCommand]
    private void EnableRenameMode()
    {
        // Strips "." plus the last dot-separated segment, e.g. "Bericht.final.pdf" becomes
        // "Bericht.final". A name without a dot yields Extension equal to the whole name, so the
        // whole name is kept as it is.
        EditTitle = FullTitle.Contains('.') ? FullTitle[..^(("." + Extension).Length)] : FullTitle;
        IsRenameMode = true;
        // Together with IsRenameMode this switches the item into editing, and EditTitle holds the
        // name without its extension.
        EditBoxFocused = true;
    }

    [RelayCommand]
    private void DisableRenameMode()
    {
        IsRenameMode = false;
        EditBoxFocused = false;
    }

    [RelayCommand]
    private Task RenameAkte()
    {
        // Runs on the thread pool, so every message box goes through dispatcherService.Invoke.
        return Task.Run(async () =>
        {
            // This return comes before the try block, so neither the property notifications nor
            // AkteUpdateMessage are sent.
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => messageBoxService.ShowMessage(
                    strings.GetString("AlertNoConnectionToServerConnectionDisabled"),
                    strings.GetString("Error")
                ));
                return;
            }

            // Here and on the unchanged-name return below, rename mode stays on, because the
            // finally block that turns it off is not reached.
            if (string.IsNullOrEmpty(EditTitle))
                return;

            // The extension is re-appended, so rename can change only the part before the last
            // dot. A name without a dot has no extension to re-append.
            var newName = FullTitle.Contains('.') ? EditTitle + "." + Extension : EditTitle;
            if (newName == FullTitle)
                return; // No Changes

            try
            {
                // The context is created before the server call, so a failure in either the
                // request or the lookup lands in the same catch.
                using var db = dbFactory.CreateDbContext();
                logger.Debug($"Rename Akte ID: {Akte.Id}, NewName: {newName}");
                var akteModel = await rimHttpClient.SetAkte(Akte.Id, newName, false);
                // Single throws when no local row with Typ "RIM" and the returned Id exists, and
                // the catch below handles that like a server error.
                var akte = db.Medias.Single(m => m.Typ == "RIM" && m.Id == akteModel.Id);

                // The server's change time wins when present. Otherwise the local value stays.
                akte.Aktualisiert = akteModel.Geaendertam ?? akte.Aktualisiert;
                if (akteModel.Bezeichnung is not null)
                {
                    // The returned Bezeichnung overwrites name, subject and file name alike, so
                    // all three match the server after a rename.
                    akte.Name = akteModel.Bezeichnung;
                    akte.Betreff = akteModel.Bezeichnung;
                    akte.Dateiname = akteModel.Bezeichnung;
                }

                // Swapping in the tracked entity before SaveChanges makes FullTitle and Extension
                // read the stored name when they are re-raised in finally.
                Akte = akte;

                db.SaveChanges();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Umbenennen der Akte");

                // Online, the raw exception message is shown. Offline, a generic offline text is
                // shown instead.
                if (onlineStatusService.IsOnline)
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(ex.Message, strings.GetString("Error")));
                else
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Error")));
            }
            finally
            {
                // Raised in finally so the view refreshes and leaves rename mode after both
                // success and failure.
                OnPropertyChanged(nameof(FullTitle));
                OnPropertyChanged(nameof(Extension));
                OnPropertyChanged(nameof(EditTitle));

                EditBoxFocused = false;
                IsRenameMode = false;

                // Other listeners reload the collection identified by Idherkunft and TypHerkunft.
                messenger.Send(new AkteUpdateMessage(Akte.Idherkunft, Akte.TypHerkunft));
            }
        });
    }

    [RelayCommand]
    private void ShareAkte()
    {
        // Sharing is refused for entries owned by another user.
        if (IsSharedToMe)
            return;

        // Opens the sharing view in a new tab and passes the entity in both TabInfo slots.
        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(AkteFreigabenView), Akte, Akte)));
    }

    [RelayCommand]
    private Task TrashAkte()
    {
        return Task.Run(async () =>
        {
            string msg;
            string title;

            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => messageBoxService.ShowMessage(
                   strings.GetString("AlertNoConnectionToServerConnectionDisabled"),
                   strings.GetString("Error")
               ));
                return;
            }

            // Order matters: an entry shared to the user is checked before the trash state, so a
            // shared entry in the trash still gets the sharing prompt.
            if (Akte.IdBesitzer != userSettings.ReadInt("userid", 0)) // Alert in aufpoppen lassen
            {
                // Akte ist für mich Freigegeben
                title = strings.GetString("AkteAlertSharingDeleteTitle");
                msg = strings.GetString("AkteAlertSharingDeleteTitle");
            }
            else if (Akte.Papierkorb) // Alert aufpoppen lassen
            {
                // Akte bereits im Papierkorb
                title = strings.GetString("AkteAlertDeleteTitle");
                msg = strings.GetString("AkteAlertDeleteDescription");
            }
            else
            {
                // Akte normal löschen
                title = strings.GetString("AkteAlertTrashTitle");
                msg = strings.GetString("AkteAlertTrashDescription");
            }

            // Starts as No, so the command stops unless the dialog sets Yes.
            var result = MessageResult.No;

            dispatcherService.Invoke(() =>
                result = messageBoxService.ShowMessage(msg, title, MessageButton.YesNo)
            );

            if (result == MessageResult.No)
                return;

            try
            {
                if (IsSharedToMe)
                {
                    // For an entry shared to the user, only the user's own id is sent to
                    // SetAkteSharings with true, and on success just the local copy is removed.
                    // The server-side trash call is not made.
                    var response = await rimHttpClient.SetAkteSharings(Akte.Id, Akte.TypHerkunft, [userSettings.ReadInt("userid", 0)], true);
                    if (!response.Success)
                    {
                        dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("ErrorOccured"), strings.GetString("Error")));
                        return;
                    }
                    new CommonAkteComands(services).DeleteAkte(Akte.Id);
                    return;
                }

                var akte = await rimHttpClient.TrashAkte(Akte.Id);

                // A set Geloeschtam means the server removed the entry entirely, so the local row
                // is deleted. Otherwise the row is only updated.
                if (akte.Geloeschtam is not null)
                {
                    new CommonAkteComands(services).DeleteAkte(Akte.Id);
                    return;
                }

                using var db = dbFactory.CreateDbContext();
                var a = db.Medias.Include(m => m.Koerperschaften).Single(m => m.Id == Akte.Id && m.Typ == "RIM");
                a.Aktualisiert = akte.Geaendertam ?? Akte.Aktualisiert;
                // The server sends the trash state as an integer, and only 1 maps to true.
                a.Papierkorb = akte.Papierkorb == 1;
                // Clearing Koerperschaften removes all local sharing links for the row, so
                // IsSharedToOthers reads false afterwards.
                a.Koerperschaften.Clear();
                db.SaveChanges();
            }
            catch (RimException ex)
            {
                logger.Error(ex, "Fehler beim Löschen der Akte");
                dispatcherService.Invoke(() => messageBoxService.ShowMessage(
                    ex.ResponseModel?.GetMessage() ?? ex.Message,
                    strings.GetString("Error")
                ));
                return;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Löschen der Akte");

                if (onlineStatusService.IsOnline)
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(ex.Message, strings.GetString("Error")));
                else
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Error")));
            }
            finally
            {
                // Finally also runs after the early returns inside try and after the RimException
                // return, so every path that reached the server call announces the update.
                messenger.Send(new AkteUpdateMessage(Akte.Idherkunft, Akte.TypHerkunft));
            }
        });
    }

    [RelayCommand]
    private Task RestoreAkte()
    {
        return Task.Run(async () =>
        {
            if (onlineStatusService.ForceOfflineMode)
            {
                dispatcherService.Invoke(() => messageBoxService.ShowMessage(
                   strings.GetString("AlertNoConnectionToServerConnectionDisabled"),
                   strings.GetString("Error")
               ));
                return;
            }

            try
            {
                using var db = dbFactory.CreateDbContext();
                // The name is null and the flag is true here, while rename passes a name and
                // false. The reply's Papierkorb value then decides the local trash state.
                var akteModel = await rimHttpClient.SetAkte(Akte.Id, null, true);
                var akte = db.Medias.Single(m => m.Typ == "RIM" && m.Id == akteModel.Id);

                akte.Aktualisiert = akteModel.Geaendertam ?? akte.Aktualisiert;
                akte.Papierkorb = akteModel.Papierkorb == 1;

                db.SaveChanges();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Wiederherstellen der Akte");

                if (onlineStatusService.IsOnline)
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(ex.Message, strings.GetString("Error")));
                else
                    dispatcherService.Invoke(() => messageBoxService.ShowMessage(strings.GetString("AlertOfflineMode"), strings.GetString("Error")));
            }
            finally
            {
                messenger.Send(new AkteUpdateMessage(Akte.Idherkunft, Akte.TypHerkunft));
            }
        });
    }

    [RelayCommand]
    private void MarkAsFavorite()
    {
        // The model carries TypHerkunft 2150 and the entity Id, the same pair
        // OnFavoriteChangeMessage filters on.
        messenger.Send(new OpenNewTabMessage(new TabInfo(
            typeof(FavoritenView),
            new FavoritesItemModel() { TypHerkunft = 2150, IdHerkunft = Akte.Id },
            $"Favoriten typ={2150}, id ={Akte.Id}"
        )));
    }

    public void Dispose()
    {
        // Without this call, the FavoriteChangeMessage registration from the constructor remains.
        messenger.UnregisterAll(this);
    }
}
