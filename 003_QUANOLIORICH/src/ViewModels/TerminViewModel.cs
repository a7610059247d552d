/*
 * Presents one Termin to a WPF view as bindable lists, visibilities and commands. Most lists
 * (Anlagen, Dokumente, Genehmigungsvermerke, Akten, Tischvorlagen, Tops) are built from the Termin
 * on first read and cached in a backing field, most of them under a lock. Chat data is loaded on a
 * thread-pool task started from the constructor. The Reloading flag hides the content sections
 * after InitiateUpdate has flagged the Termin's media for a forced update and queued an update
 * task; going offline clears it. Broadcaster events reload chat info when a message of this
 * Termin's channels changes, and the view pairs SubscribeBroadcaster with UnsubscribeBroadcaster
 * around its lifetime.
 */
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using FontAwesome6;
using LibData.classes;
using LibData.classes.Adapters;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Data;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Service;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using QUANOLIO_RICH.AppCmds;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using static LibData.Service.TasksManager;
using static QUANOLIO_RICH.AppCmds.Commands;

namespace QUANOLIO_RICH.ViewModels;

public class TerminViewModel : BaseViewModel
{
    private readonly IUserSettingsAdapter UserSettings;
    private readonly IStringsAdapter       Strings;
    private readonly ISCAdapter        SettingsClass;
    private readonly IFileSystem           Filesystem;
    private readonly IChatProvider         Chatprovider;
    private readonly IAnnotationProvider   Annotations;
    private readonly IMediaProvider        Medias;
    private readonly IIconProvider         IconProvider;
    private readonly IRimHttpClient        RimClient;
    /// <summary>
    /// Read once in the constructor from the "akte" user setting, defaulting to false. Without it
    /// the Akten header and icon stay hidden, and a later change to the setting is not seen by this
    /// instance.
    /// </summary>
    private readonly bool HasModulAkte;

    /// <summary>
    /// Uses the application-wide provider container; the second constructor accepts any
    /// IDependencyContainerRich instead.
    /// </summary>
    public TerminViewModel(Termin termin, bool reloading)
        : this(termin, reloading, DependencyContainerRich.Providers)
    {
    }

    /// <summary>
    /// Copies the services out of the container, registers the commands and starts loading chat
    /// info last. LoadPrivateMessageInfo reads Termin and the chat services, so they must already
    /// be assigned when LoadChat runs.
    /// </summary>
    public TerminViewModel(Termin termin, bool reloading, IDependencyContainerRich dependencies) : base(dependencies)
    {
        UserSettings       = dependencies.UserSettings;
        Strings            = dependencies.StringsAdapter;
        SettingsClass      = dependencies.SCAdapter;
        Filesystem         = dependencies.Filesystem;
        Chatprovider       = dependencies.ChatProvider;
        Annotations        = dependencies.AnnotationProvider;
        Medias             = dependencies.MediaProvider;
        IconProvider       = dependencies.IconProvider;
        RimClient          = dependencies.RimHttpClient;

        Termin    = termin;
        // Reloading is set through its own setter, so the section visibilities are already
        // notified here.
        Reloading = reloading;

        HasModulAkte = UserSettings.ReadBool("akte", false);

        // Subscribes to application-wide broadcast events; the view releases them through
        // UnsubscribeBroadcaster.
        Broadcaster.UpdatedMessage += OnMessageUpdated;
        Broadcaster.OnlineStatusChanged += OnlineStatusChanged;

        // The view model listens to its own two loading events. The upload command receives these
        // events as delegates and can switch AktenLoadingIndicatorVisibility on and off through
        // them.
        ShowAkteLoadingIndicator += TerminViewModel_ShowAkteLoadingIndicator;
        HideAkteLoadingIndicator += TerminViewModel_HideAkteLoadingIndicator;

        VideoLinkClickCommand = new RelayCommand<string>(VideoLinkClick);

        OpenTerminNotizenCommand       = new RelayCommand(OpenTerminNotizen);
        LastPrivateMessageDoubleClickCommand = new RelayCommand(LastPrivateMessageDoubleClick);

        OpenVorgangCommand  = new RelayCommand<Media>(OpenVorgang);
        OpenDokumentCommand = new RelayCommand<MediaCollection>(OpenDokument);

        EditTOCommand   = new RelayCommand(EditTO);
        // Each upload creates a new CommonAkteComands. The two event delegates are read when the
        // command runs, so they carry the handlers added above.
        UploadAkteCmd   = new AsyncRelayCommand<AkteUploadParameters>(async (parameters) =>
        {
            await new CommonAkteComands(Dependencies).UploadAkte(parameters, ShowAkteLoadingIndicator, HideAkteLoadingIndicator);
        });

        LoadChat();
    }

    private void TerminViewModel_HideAkteLoadingIndicator(object? sender, EventArgs e)
    {
        AktenLoadingIndicatorVisibility = Visibility.Collapsed;
    }

    private void TerminViewModel_ShowAkteLoadingIndicator(object? sender, EventArgs e)
    {
        AktenLoadingIndicatorVisibility = Visibility.Visible;
    }

    public event EventHandler? ShowAkteLoadingIndicator;
    public event EventHandler? HideAkteLoadingIndicator;

    public Termin Termin { get; private set; }

    public bool Reloading
    {
        get => _Reloading;
        private set
        {
            // Every visibility that depends on Reloading is re-notified here, so the sections
            // collapse while an update runs and return when it is cleared. A new
            // Reloading-dependent property has to be added to this list as well.
            SetProperty(ref _Reloading, value);
            OnPropertyChanged(nameof(AnlagenVisibility));
            OnPropertyChanged(nameof(DokumenteVisibility));
            OnPropertyChanged(nameof(GvVisibility));
            OnPropertyChanged(nameof(TischvorlagenVisibility));
            OnPropertyChanged(nameof(TopsHeaderVisibilty));
            OnPropertyChanged(nameof(TopsVisibilty));
            OnPropertyChanged(nameof(AktenHeaderVisibility));
            OnPropertyChanged(nameof(IcAktenVisible));
        }
    }
    private bool _Reloading;

    public List<LabelValueObject> TerminInformations
    {
        get
        {
            // Built once on first read. Sitzung and Termin rows are always present, the Ort row
            // only when Ort is not null, and the Bemerkung row only when it is non-empty, giving
            // two to four rows. The date pattern uses the current culture's day and month names.
            if (_TerminInformations == null)
            {
                var list = new List<LabelValueObject>
                    {
                        new() { Label = Strings.GetString("Sitzung"), Value = Termin.GesamteUebersicht },
                        new() { Label = Strings.GetString("Termin"), Value = Termin.Beginn.ToString("dddd, d. MMMM yyyy, HH:mm 'Uhr'") }
                    };

                if (Termin.Ort != null)
                {
                    list.Add(new LabelValueObject { Label = Strings.GetString("Ort"), Value = Termin.Ort });
                }

                if (Termin.Bemerkung?.Length > 0)
                {
                    list.Add(new LabelValueObject { Label = Strings.GetString("Bemerkung"), Value = Termin.Bemerkung });
                }

                _TerminInformations = list;
            }

            return _TerminInformations;
        }
        private set => SetProperty(ref _TerminInformations, value);
    }
    private List<LabelValueObject>? _TerminInformations;

    public Visibility VideoconferenceInformationsVisibility
    {
        get
        {
            // Reading Count builds and caches the videoconference list if it does not exist yet.
            if (VideoconferenceInformations.Count > 0)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }

    public List<LabelValueObject> VideoconferenceInformations
    {
        get
        {
            if (_VideoconferenceInformations == null)
            {
                var list = new List<LabelValueObject>();

                var strings = Strings.GetRimString("format.termine.videoconference")
                    .Split(' ');

                foreach (var str in strings)
                {
                    switch (str)
                    {
                        case "$S" when Termin.VideoconferenceSystem?.Length > 0:
                            list.Add(new LabelValueObject
                            {
                                Label = Strings.GetRimString("termine.table.videoconference.system.title"),
                                Value = Termin.VideoconferenceSystem
                            });
                            break;

                        case "$L" when Termin.VideoconferenceLink?.Length > 0:
                            // The shown value is the link description when there is one, otherwise
                            // the raw link. Link keeps the target URL, and Mode.Link marks the row
                            // for link display.
                            list.Add(new LabelValueObject
                            {
                                Label = Strings.GetRimString("termine.table.videoconference.link.title"),
                                Value = Termin.VideoconferenceLinkDescription ?? Termin.VideoconferenceLink,
                                Link = Termin.VideoconferenceLink,
                                Tooltip = Termin.VideoconferenceTiptext,
                                Mode = Mode.Link
                            });
                            break;

                        case "$C" when Termin.VideoconferenceCode?.Length > 0:
                            // Code and Id rows use Mode.Clipboard rather than Mode.Link.
                            list.Add(new LabelValueObject
                            {
                                Label = Strings.GetRimString("termine.table.videoconference.code.title"),
                                Value = Termin.VideoconferenceCode,
                                Mode = Mode.Clipboard
                            });
                            break;

                        case "$I" when Termin.VideoconferenceId?.Length > 0:
                            list.Add(new LabelValueObject
                            {
                                Label = Strings.GetRimString("termine.table.videoconference.id.title"),
                                Value = Termin.VideoconferenceId,
                                Mode = Mode.Clipboard
                            });
                            break;

                        case "$N" when Termin.VideoconferenceNotice?.Length > 0:
                            list.Add(new LabelValueObject
                            {
                                Label = Strings.GetRimString("termine.table.videoconference.notice.title"),
                                Value = Termin.VideoconferenceNotice
                            });
                            break;
                    }
                }

                _VideoconferenceInformations = list;
            }

            return _VideoconferenceInformations;
        }
        private set => SetProperty(ref _VideoconferenceInformations, value);
    }
    private List<LabelValueObject>? _VideoconferenceInformations;

    public string AnlagenTitle
    {
        get
        {
            // Fetched and upper-cased once; the cached title stays for the life of this instance.
            _AnlagenTitle ??= Strings.GetRimString("tops.header.anlagen").ToUpper();
            return _AnlagenTitle;
        }
        private set => SetProperty(ref _AnlagenTitle, value);
    }
    private string? _AnlagenTitle;

    private readonly object AnlagenLock = new();
    public List<MediaCollection> Anlagen
    {
        get
        {
            if (_Anlagen == null)
            {
                lock (AnlagenLock)
                {
                    // Each Anlage becomes its own MediaCollection that holds only that media,
                    // preselects it and is titled with its Beschreibung. This is the shape
                    // OpenDokumentCommand receives.
                    _Anlagen = Termin.Anlagen
                                     .Select(m => new MediaCollection
                                     {
                                         Medias = new List<Media> { m },
                                         SelectedMedia = m,
                                         Title = m.Beschreibung
                                     })
                                     .ToList();
                }
            }

            return _Anlagen;
        }
        set => SetProperty(ref _Anlagen, value);
    }
    private List<MediaCollection>? _Anlagen;

    /// <summary>
    /// Reading Anlagen.Count builds the Anlagen list if it has not been built yet.
    /// </summary>
    public Visibility AnlagenVisibility => Reloading || Anlagen.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;

    public string DokumenteTitle
    {
        get
        {
            _DokumenteTitle ??= Strings.GetString("Documents").ToUpper();
            return _DokumenteTitle;
        }
        private set => SetProperty(ref _DokumenteTitle, value);
    }
    private string? _DokumenteTitle;

    private readonly object DokumenteLock = new();
    public List<DokumentViewModel> Dokumente
    {
        get
        {
            lock (DokumenteLock)
            {
                if (_Dokumente == null)
                {
                    _Dokumente = new List<DokumentViewModel>();
                    var dokumenteTemp = new List<Media>();

                    // Einladungen come first and Niederschriften second, each group ordered by
                    // Sortierung on its own, so the two groups never interleave.
                    dokumenteTemp.AddRange(Termin.Einladungen.OrderBy(m => m.Sortierung));
                    dokumenteTemp.AddRange(Termin.Niederschriften.OrderBy(m => m.Sortierung));

                    // When the RIM string exists, Utils.GetParameters turns it into key/value
                    // pairs. Each key found in a media Name is replaced by its value, pair by pair
                    // in enumeration order. This rewrites Name on the Media instances in
                    // dokumenteTemp before their view models are built.
                    var rimunterlagenbez = Strings.GetRimString("rich.unterlagen.bezeichnungen");
                    if (rimunterlagenbez != null)
                    {
                        var ub = Utils.GetParameters(rimunterlagenbez);
                        foreach (var media in dokumenteTemp)
                        {
                            foreach (var kvp in ub)
                            {
                                media.Name = media.Name.Replace(kvp.Key, kvp.Value);
                            }
                        }
                    }

                    // Each DokumentViewModel receives the Termin and the dependency container
                    // along with its media.
                    _Dokumente.AddRange(dokumenteTemp.Select(m => new DokumentViewModel(m, Termin, Dependencies)));
                }
            }

            return _Dokumente;
        }
        set => SetProperty(ref _Dokumente, value);
    }
    private List<DokumentViewModel>? _Dokumente;

    public Visibility DokumenteVisibility => Reloading || Dokumente.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;

    public Visibility GvVisibility
    {
        get
        {
            // Needs the RIM switch on, no reload in progress, Idstatusns of 5 or higher and at
            // least one Genehmigungsvermerk. Failing any one of these collapses the section.
            if (!Strings.GetRimBool("tops.genehmigungsvermerk.show")
                || Reloading
                || Termin.Idstatusns < 5
                || Termin.Genehmigungsvermerke.Count <= 0)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }

    public Visibility GvAusstehendVisiblility
    {
        get
        {
            // Visible only while every Genehmigungsvermerk lacks a Beschluss. IcGvVisibility below
            // needs at least one with a Beschluss. So with a non-empty list and Idstatusns of 5 or
            // higher, exactly one of the two is visible.
            if (Termin.Idstatusns < 5 || Termin.Genehmigungsvermerke.Count <= 0 || !Termin.Genehmigungsvermerke.All(g => g.Beschluss == null))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }

    public Visibility IcGvVisibility
    {
        get
        {
            if (Termin.Idstatusns < 5 || Termin.Genehmigungsvermerke.Count <= 0 || !Termin.Genehmigungsvermerke.Any(g => g.Beschluss != null))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }

    private readonly object GenehmigungsvermerkeLock = new();
    public List<GenehmigungsvermerkUI> Genehmigungsvermerke
    {
        get
        {
            lock (GenehmigungsvermerkeLock)
            {
                if (_Genehmigungsvermerke == null)
                {
                    // Only entries with an Idbeschluss are listed. This filter tests the id, while
                    // the visibilities above test the Beschluss object.
                    _Genehmigungsvermerke = Termin.Genehmigungsvermerke.Where(g => g.Idbeschluss.HasValue)
                                                  .Select(g => new GenehmigungsvermerkUI(g))
                                                  .ToList();
                }
            }

            return _Genehmigungsvermerke;
        }
        set => SetProperty(ref _Genehmigungsvermerke, value);
    }
    private List<GenehmigungsvermerkUI>? _Genehmigungsvermerke;

    /// <summary>
    /// Yields -1 while no private group is loaded, so PrivateChannel then matches only a channel
    /// whose IdSystemgroup is -1.
    /// </summary>
    private int IdPrivateGroup => PrivateGroup?.Id ?? -1;
    /// <summary>
    /// Both fields are set by LoadPrivateMessageInfo on a thread-pool task and stay null while chat
    /// is inactive.
    /// </summary>
    private Systemgroup? PrivateGroup;
    private List<Channel>? Channels;
    private Channel? PrivateChannel => Channels?.FirstOrDefault(c => c.IdSystemgroup == IdPrivateGroup);

    public Visibility SpChatVisibiliy => !SettingsClass.ChatIsActive ? Visibility.Collapsed : Visibility.Visible;

    private readonly object NotizenIconLock = new();
    public ImageSource? NotizIcon
    {
        get
        {
            lock (NotizenIconLock)
            {
                // The state is a bit set. 1 means the private channel has a non-deleted message, 2
                // means another channel of this Termin has one, and 4 means the Einladungen or
                // Niederschriften carry annotations. For example, private messages plus
                // annotations give 5, and all three give 7. The icon is computed once and kept
                // until LoadPrivateMessageInfo clears it; with chat inactive it stays null.
                if (SettingsClass.ChatIsActive && _NotizIcon == null)
                {
                    var state = 0;

                    // A missing private channel makes the lifted comparison false, so no bit is
                    // added.
                    if (PrivateChannel?.Messages.Where(m => !m.Geloescht.HasValue).Count() > 0)
                    {
                        state++;
                    }

                    if (Channels?.Where(c => c.IdSystemgroup != IdPrivateGroup && c.Messages.Any(m => !m.Geloescht.HasValue)).Count() > 0)
                    {
                        state += 2;
                    }

                    var medias = Termin.Einladungen.ToList();
                    medias.AddRange(Termin.Niederschriften);
                    if (Annotations.MediasHaveAnnotations(medias))
                    {
                        state += 4;
                    }

                    _NotizIcon = IconProvider.GetNotizIcon(state);
                }
            }

            return _NotizIcon;
        }
        private set => SetProperty(ref _NotizIcon, value);
    }
    private ImageSource? _NotizIcon;

    public string? LastPrivateMessageText
    {
        get => _LastPrivateMessageText;
        private set
        {
            SetProperty(ref _LastPrivateMessageText, value);
            OnPropertyChanged(nameof(LastPrivateMessageVisibility));
        }
    }
    private string? _LastPrivateMessageText;

    /// <summary>
    /// LoadPrivateMessageInfo stores an empty string when no message exists, which collapses the
    /// preview.
    /// </summary>
    public Visibility LastPrivateMessageVisibility => LastPrivateMessageText?.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

    public bool LastPrivateMessageExpanded
    {
        get => _LastPrivateMessageExpanded;
        set => SetProperty(ref _LastPrivateMessageExpanded, value);
    }
    private bool _LastPrivateMessageExpanded;

    public Visibility AktenHeaderVisibility
    {
        get
        {
            // Collapsed during a reload, without the Akte module, and for Idtermintyp 8 or 9.
            if (Reloading || !HasModulAkte || Termin.Idtermintyp is 8 or 9)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }

    public bool IcAktenVisible
    {
        // Uses the same conditions as AktenHeaderVisibility plus at least one Akte, so reading it
        // builds the Akten list. Assignments to the setter have no effect.
        get => !Reloading && HasModulAkte && Termin.Idtermintyp is not (8 or 9) && Akten.Count > 0;
        set{}
    }


    public bool ShowTrashedAkten
    {
        get => _ShowTashedAkten;
        set
        {
            SetProperty(ref _ShowTashedAkten, value);
            // HasAkten depends on this switch, so the view is told to read it again.
            OnPropertyChanged(nameof(HasAkten));
        }
    }
    private bool _ShowTashedAkten;

    public Visibility AktenLoadingIndicatorVisibility
    {
        get => _AktenLoadingIndicatorVisibility;
        set => SetProperty(ref _AktenLoadingIndicatorVisibility, value);
    }
    private Visibility _AktenLoadingIndicatorVisibility = Visibility.Collapsed;

    private readonly object AktenLock = new();
    public List<AkteItemViewModel> Akten
    {
        get
        {
            lock (AktenLock)
            {
                // Built on first read from Termin.Akten, ordered by Exportiert. The setter
                // notifies IcAktenVisible and HasAkten, so assigning null makes the next read
                // rebuild the list.
                _Akten ??= Termin.Akten
                                 .OrderBy(m => m.Exportiert)
                                 .Select(m => new AkteItemViewModel(Dependencies, m, 0))
                                 .ToList();
            }


            return _Akten;
        }
        private set
        {
            SetProperty(ref _Akten, value);
            OnPropertyChanged(nameof(IcAktenVisible));
            OnPropertyChanged(nameof(HasAkten));
        }
    }
    private List<AkteItemViewModel>? _Akten;

    public void ReloadAkten()
    {
        using (RichDbContextBase context = RichDbContextProvider.CreateContext())
        {
            // Loads this Termin's Akten, with their MediaKoerperschaften, again from a fresh
            // untracked context. Single throws if the Termin row no longer exists.
            Termin.Akten = context.Termine.Include(t => t.Akten).ThenInclude(m => m.MediaKoerperschaften).AsNoTracking().Single(t => t.Id == Termin.Id).Akten;
        }

        // Clearing the cache raises the notifications, and the getter then rebuilds the view
        // models from the new Termin.Akten.
        Akten = null;
    }

    /// <summary>
    /// Counts Akten outside the Papierkorb, or every Akte when ShowTrashedAkten is set. For
    /// example, two Akten with one in the Papierkorb give true either way, while a single Akte in
    /// the Papierkorb gives true only with the switch on.
    /// </summary>
    public bool HasAkten => Akten.Where(a => ShowTrashedAkten || !a.Papierkorb).Count() > 0;

    public string TischvorlagenTitle
    {
        get
        {
            // The caption depends on Idstatusel being 5 or higher. It is cached, so a later status
            // change does not swap it for this instance.
            _TischvorlagenTitle ??= (Termin.Idstatusel >= 5
                                         ? Strings.GetRimString("top.tischvorlagen.table.caption")
                                         : Strings.GetRimString("top.vorlagen.table.caption"))
                .ToUpper();
            return _TischvorlagenTitle;
        }
        private set => SetProperty(ref _TischvorlagenTitle, value);
    }
    private string? _TischvorlagenTitle;

    private readonly object TischvorlagenLock = new();
    public List<MediaHintText> Tischvorlagen
    {
        get
        {
            lock (TischvorlagenLock)
            {
                // Vorlagen are listed in Sort order, each wrapped with the string and media
                // services.
                _Tischvorlagen ??= Termin.Vorlagen.OrderBy(tm => tm.Sort)
                                         .Select(tm => new MediaHintText(tm.Media, Strings, Medias))
                                         .ToList();
            }

            return _Tischvorlagen;
        }
        set => SetProperty(ref _Tischvorlagen, value);
    }
    private List<MediaHintText>? _Tischvorlagen;

    public Visibility TischvorlagenVisibility => Reloading || Tischvorlagen.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;

    public Visibility ShowEditTO
    {
        get
        {
            if (_ShowEditTO == null)
            {
                // Requires a positive Idfraktion on the Termin that equals the configured one,
                // plus the "fraktionsadmin" user setting. The result is cached after the first
                // read.
                _ShowEditTO = Termin.Idfraktion > 0 && Termin.Idfraktion == SettingsClass.IdFraktion &&
                              UserSettings.ReadBool("fraktionsadmin", false)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            return _ShowEditTO.Value;
        }
    }

    private Visibility? _ShowEditTO;

    private readonly object TopsLock = new();
    public List<TopViewModel> Tops
    {
        get
        {
            lock (TopsLock)
            {
                if (_Tops == null)
                {
                    _Tops = Termin.Tops.OrderBy(t => t.Sortierung)
                                  .Select(t => new TopViewModel(t, Termin, Dependencies))
                                  .ToList();
                }
            }

            return _Tops;
        }
        set => SetProperty(ref _Tops, value);
    }
    private List<TopViewModel>? _Tops;

    /// <summary>
    /// Visible whenever ShowEditTO is visible, even with no Tops or during a reload; otherwise it
    /// needs Tops and no reload. For example, with no Tops it is collapsed when ShowEditTO is
    /// collapsed and visible when ShowEditTO is visible.
    /// </summary>
    public Visibility TopsHeaderVisibilty =>
        (Reloading || Tops.Count <= 0) && ShowEditTO != Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Also hidden while ToLoadingVisibility is anything other than Collapsed. EditTO sets it to
    /// Visible after opening the browser.
    /// </summary>
    public Visibility TopsVisibilty =>
        Reloading || ToLoadingVisibility != Visibility.Collapsed || Tops.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
    public Visibility ToLoadingVisibility
    {
        get => _ToLoadingVisibility;
        private set
        {
            SetProperty(ref _ToLoadingVisibility, value);
            OnPropertyChanged(nameof(TopsVisibilty));
        }
    }
    private Visibility _ToLoadingVisibility = Visibility.Collapsed;

    public RelayCommand<string> VideoLinkClickCommand
    {
        get => _VideoLinkClickCommand;
        set => SetProperty(ref _VideoLinkClickCommand, value);
    }

    public RelayCommand OpenTerminNotizenCommand
    {
        get => _OpenTerminNotizenCommand;
        set => SetProperty(ref _OpenTerminNotizenCommand, value);
    }

    public RelayCommand LastPrivateMessageDoubleClickCommand
    {
        get => _LastPrivateMessageDoubleClickCommand;
        set => SetProperty(ref _LastPrivateMessageDoubleClickCommand, value);
    }

    public RelayCommand<Media> OpenVorgangCommand
    {
        get => _ShowVorgangCommand;
        set => SetProperty(ref _ShowVorgangCommand, value);
    }

    public RelayCommand<MediaCollection> OpenDokumentCommand
    {
        get => _OpenDokumentCommand;
        set => SetProperty(ref _OpenDokumentCommand, value);
    }

    public RelayCommand EditTOCommand
    {
        get => _EditTOCommand;
        set => SetProperty(ref _EditTOCommand, value);
    }

    public AsyncRelayCommand<AkteUploadParameters> UploadAkteCmd
    {
        get => _UploadAkteCmd;
        set => SetProperty(ref _UploadAkteCmd, value);
    }

    /// <summary>
    /// Creates a new parameter object on each read, holding this Termin's Id and TypHerkunft 100.
    /// The same value selects this Termin's channels in LoadPrivateMessageInfo and
    /// OnMessageUpdated.
    /// </summary>
    public AkteUploadParameters UploadParameters => new AkteUploadParameters
    {
        IdHerkunft = Termin.Id,
        TypHerkunft = 100
    };
    
    public void LoadChat()
    {
        // Runs on the thread pool, so the chat fields and the LastPrivateMessageText and NotizIcon
        // notifications are set off the UI thread. The task is not awaited.
        Task.Run(LoadPrivateMessageInfo);
    }

    private void OnMessageUpdated(Message message)
    {
        // Each broadcast message opens a database context to look up its channel. Chat info is
        // reloaded only when that channel has TypHerkunft 100 and this Termin's Id; other channels
        // and unknown channel ids are ignored.
        if (SettingsClass.ChatIsActive)
        {
            Channel? channelData;

            using (RichDbContextBase context = RichDbContextProvider.CreateContext())
            {
                channelData = context.Channels.AsNoTracking().SingleOrDefault(c => c.Id == message.IdChannel);
            }

            if (channelData?.TypHerkunft == 100 && channelData?.IdHerkunft == Termin.Id)
            {
                LoadChat();
            }
        }
    }

    private void OnlineStatusChanged(bool currently_online)
    {
        // Going offline ends a pending reload so the sections become visible again; coming online
        // changes nothing.
        if (!currently_online)
        {
            Reloading = false;
        }
    }

    /// <summary>
    /// Called by the view when it is unloaded or replaces this view model: releases the broadcaster
    /// events of this meeting and of its agenda items. SubscribeBroadcaster takes them up again
    /// when the view is loaded.
    /// </summary>
    public void UnsubscribeBroadcaster()
    {
        Broadcaster.UpdatedMessage -= OnMessageUpdated;
        Broadcaster.OnlineStatusChanged -= OnlineStatusChanged;
        _Tops?.ForEach(t => t.UnsubscribeBroadcaster());
    }

    public void SubscribeBroadcaster()
    {
        // Removing the handlers first prevents a double registration when this is called while
        // still subscribed; removing an absent handler from a C# event has no effect. Only Tops
        // already built in _Tops are touched, because the field is read so the list is not created
        // here.
        UnsubscribeBroadcaster();
        Broadcaster.UpdatedMessage += OnMessageUpdated;
        Broadcaster.OnlineStatusChanged += OnlineStatusChanged;
        _Tops?.ForEach(t => t.SubscribeBroadcaster());
    }

    public void InitiateUpdate()
    {
        // Shows a message and stops while the service worker is offline. It also stops while an
        // UPDATE_SET task or any media, document or webview download is queued, so no second
        // update is queued on top of a running one.
        if (!ServiceWorker.GetInstance(false).IsOnline)
        {
            MessageBox.Show(Strings.GetString("AlertNoConnectionToServerConnectionDisabled"),
                Strings.GetString("Aktualisierung"));
            return;
        }

        if (HasTasks(TaskType.UPDATE_SET) || HasTasks(TaskType.DOWNLOAD_MEDIA) || HasTasks(TaskType.DOWNLOAD_DOKUMENT) ||
            HasTasks(TaskType.DOWNLOAD_WEBVIEW))
        {
            MessageBox.Show(Strings.GetString("AlertWaitForUpdateRunning"), Strings.GetString("Aktualisierung"));
            return;
        }

        Broadcaster.Raise_CurrentStatusChanged(Strings.GetString("AktualisiereTermin"));

        // Collapses the sections now; within this class Reloading is set back to false only in
        // OnlineStatusChanged.
        Reloading = true;

        // Collects every media of the Termin: Einladungen, Vorlagen in Sort order,
        // Niederschriften, Anlagen, and each Top's Vorlage and Beschluss with their Anlagen. From
        // the Top's Vorgang it takes the Vorlage and Beschluss with their Anlagen, and its
        // Niederschrift without Anlagen.
        var medias = new List<Media>();

        medias.AddRange(Termin.Einladungen);
        medias.AddRange(Termin.Vorlagen.OrderBy(tm => tm.Sort).Select(tm => tm.Media));
        medias.AddRange(Termin.Niederschriften);
        medias.AddRange(Termin.Anlagen);

        foreach (var top in Termin.Tops)
        {
            if (top.Vorlage != null)
            {
                medias.Add(top.Vorlage);
                medias.AddRange(top.Vorlage.Anlagen);
            }

            if (top.Beschluss != null)
            {
                medias.Add(top.Beschluss);
                medias.AddRange(top.Beschluss.Anlagen);
            }

            if (top.Vorgang is { } vorgang)
            {
                if (vorgang.Vorlage != null)
                {
                    medias.Add(vorgang.Vorlage);
                    medias.AddRange(vorgang.Vorlage.Anlagen);
                }

                if (vorgang.Beschluss != null)
                {
                    medias.Add(vorgang.Beschluss);
                    medias.AddRange(vorgang.Beschluss.Anlagen);
                }

                if (vorgang.Niederschrift != null)
                {
                    medias.Add(vorgang.Niederschrift);
                }
            }
        }

        using (RichDbContextBase context = RichDbContextProvider.CreateContext())
        {
            // Reduces the list to distinct MediaIds above zero in ascending order; for example,
            // ids 7, 3, 7, 0 become [3, 7]. The matching rows are loaded tracked and flagged
            // ForceUpdate, and SaveChanges writes the flags.
            var ids = medias.GroupBy(m => m.MediaId)
                            .Select(g => g.First())
                            .Where(m => m.MediaId > 0)
                            .Select(m => m.MediaId)
                            .OrderBy(i => i)
                            .ToArray();
            foreach (var media in context.Medias.Where(m => ids.Contains(m.MediaId)))
            {
                media.ForceUpdate = true;
            }

            context.SaveChanges();
        }

        // Removes unreferenced local files of three types before the update task is queued.
        Updater.DeleteUnrefFilesOfType("D", "docs");
        Updater.DeleteUnrefFilesOfType("A", "atts");
        Updater.DeleteUnrefFilesOfType("RIM", "files");

        // The task label is Termin.Gremium followed by the start date as dd.MM.yyyy, and the
        // parameter string carries the Termin Id. The service worker is restarted after queuing.
        AddTask(TaskType.UPDATE_SET, $"{Termin.Gremium} {Termin.Beginn:dd.MM.yyyy}",
            $"id={Termin.Id}");

        ServiceWorker.Restart();
    }

    private void VideoLinkClick(string? link)
    {
        // Only absolute http or https URIs are opened; anything else, including null, is ignored
        // without a message. UseShellExecute hands the URL to the system's default handler.
        if (!Uri.TryCreate(link, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }

        Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
    }

    private void OpenTerminNotizen()
    {
        // Does nothing while chat is inactive.
        if (SettingsClass.ChatIsActive)
        {
            OpenMessagesCmd.Execute(Termin, Application.MainWindowInstance);
        }
    }

    private void LastPrivateMessageDoubleClick()
    {
        LastPrivateMessageExpanded = !LastPrivateMessageExpanded;
    }

    private void OpenVorgang(Media vorlage)
    {
        using (RichDbContextBase context = RichDbContextProvider.CreateContext())
        {
            // Looks up the Vorgang whose Idtop equals the media's Idherkunft. The result may be
            // null and is passed to the command as is.
            Vorgang? vg = context.Vorgaenge.AsNoTracking().SingleOrDefault(v => v.Idtop == vorlage.Idherkunft);
            OpenVorgangCmd.Execute(new OpenVorgangCmdParameters(vg, null), null);
        }
    }

    private void OpenDokument(MediaCollection collection)
    {
        // A selected media with a Link is opened as a link. Otherwise the whole collection goes to
        // the document command.
        if (collection.SelectedMedia.Link != null)
        {
            OpenLinkCmd.Execute(collection.SelectedMedia.Link, null);
            return;
        }

        OpenDocumentCmd.Execute(new OpenDocumentCmdParameters(null, collection, false, null), null);
    }

    /// <summary>
    /// This is an async void command handler. The server is asked through SetTo to open the Tops
    /// for editing, and a RimException is turned into its ResponseModel so one check covers both
    /// paths. Success or code 926 opens the browser with the tops edit parameters and shows the
    /// loading indicator, which hides the Tops list. Any other response shows the server message.
    /// </summary>
    private async void EditTO()
    {
        var parameters = new Dictionary<string, string>
        {
            { "url", "tops" },
            { "id", Termin.Id.ToString() },
            { "edit", "1" },
            { "typ", "2" }
        };

        ResponseModel responseModel;

        try
        {
            responseModel = await RimClient.SetTo(true, Termin.Id);
        }
        catch (RimException e)
        {
            responseModel = e.ResponseModel;
        }

        if (responseModel.Success || responseModel.Code == 926)
        {
            OpenBrowserCmd.Execute(parameters, null);
            ToLoadingVisibility = Visibility.Visible;
        }
        else
        {
            Dependencies.MessageBoxService.ShowMessage(responseModel.GetMessage());
        }
    }

    /// <summary>
    /// Skipped while chat is inactive. Loads the system group for TypHerkunft 102 and this Termin's
    /// channels, then takes the newest non-deleted private message by Erstellt, with ties going to
    /// the higher Id. When no message exists, the text is an empty string.
    /// </summary>
    private void LoadPrivateMessageInfo()
    {
        if (SettingsClass.ChatIsActive)
        {
            PrivateGroup = Chatprovider.GetSystemGroupByTypHerkunft(102);
            Channels = Chatprovider.GetChannels(100, Termin.Id);

            LastPrivateMessageText = PrivateChannel?.Messages.Where(m => !m.Geloescht.HasValue)
                                                   .OrderByDescending(m => m.Erstellt)
                                                   .ThenByDescending(m => m.Id)
                                                   .FirstOrDefault()
                                                   ?.Text ?? string.Empty;

            // Clearing the cache and then raising the notification explicitly makes the view read
            // NotizIcon again. Its getter then rebuilds the icon from the freshly loaded channels.
            NotizIcon = null;
            OnPropertyChanged(nameof(NotizIcon));
        }
    }
    

    /// <summary>
    /// Command backing fields, each assigned once in the constructor.
    /// </summary>
    private RelayCommand<string> _VideoLinkClickCommand;
    private RelayCommand _OpenTerminNotizenCommand;
    private RelayCommand _LastPrivateMessageDoubleClickCommand;
    private RelayCommand<Media> _ShowVorgangCommand;
    private RelayCommand<MediaCollection> _OpenDokumentCommand;
    private RelayCommand _EditTOCommand;
    private AsyncRelayCommand<AkteUploadParameters> _UploadAkteCmd;
}
