/*
 * Turns one Top of a Termin into bindable display state and actions for a WPF view. The
 * constructor takes its services from the dependency container and wires the commands. It also
 * creates a 0.2 second DispatcherTimer that tells single clicks from double clicks. It loads local
 * TopAnhang rows unless the "akte" user setting is on, and starts a background load of the note or
 * chat data. Dokument, NotizIcon and HintText are computed on first read and cached. NotizIcon and
 * HintText are recomputed only after their backing field is reset to null and a change is raised:
 * LoadAnnotationsOrChat resets the icon, and LoadTopAnhaenge resets the hint.
 * Broadcaster.UpdatedMessage triggers that background reload when a chat message belongs to this
 * Top's ids, and the attachment commands write the database and encrypted media files before
 * calling LoadTopAnhaenge.
 */
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Editors;
using LibData;
using LibData.classes;
using LibData.classes.Adapters;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Data;
using LibData.zendeNo.DAO;
using LibData.Service;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.AppCmds;
using QUANOLIO_RICH.AppCmds.Commands;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using QUANOLIO_RICH.classes.utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// SetProperty and OnPropertyChanged are called unqualified, so they are inherited from
    /// BaseViewModel and raise the change notifications that the cached properties below rely on.
    /// </summary>
    public class TopViewModel : BaseViewModel
    {
        /// <summary>
        /// Services are copied from the dependency container once in the constructor and never
        /// replaced; LinguisticUtils is built there from Strings.
        /// </summary>
        private readonly IUserSettingsAdapter UserSettings;
        private readonly IStringsAdapter Strings;
        private readonly ISCAdapter SettingsClass;
        private readonly ISettingsManagerAdapter SettingsManager;
        private readonly IFileSystem Filesystem;
        private readonly IChatProvider Chatprovider;
        private readonly IAnnotationProvider Annotations;
        private readonly IMediaProvider Medias;
        private readonly IIconProvider IconProvider;
        private readonly LinguisticUtils LinguisticUtils;

        /// <summary>
        /// Top and Termin are readonly and read directly by almost every property, so changes
        /// inside them reach the view only when the matching property-changed event is raised.
        /// </summary>
        private readonly Top Top;
        private readonly Termin Termin;

        private Media _Dokument;
        /// <summary>
        /// Built once and cached; nothing shown here clears _Dokument. With Iditsitzung &gt; 0 it
        /// holds only Top.Anlage. Otherwise it collects, in order: the Niederschrift composition
        /// (into Anlagen), the Vorlage and its Anlagen, the Beschluss and its Anlagen, then the
        /// Akten.
        /// </summary>
        public Media Dokument
        {
            get
            {
                if (_Dokument is null)
                {
                    _Dokument = new();

                    if (Top.Iditsitzung > 0)
                    {
                        // Brief o.ä.
                        Media tmp = Top.Anlage;

                        if (tmp is not null)
                        {
                            _Dokument.MediaMedias.Add(new LibData.zendeNo.DAO.MediaMedia() 
                            { 
                                Anlage = tmp, 
                            });
                        }
                    }
                    else
                    {
                        if (Top.HasGv)
                        {
                            Media tmp = Top.Vorgang?.Niederschrift;

                            if (tmp is not null)
                            {
                                // The composed protocol media are assigned to Anlagen, not added
                                // to MediaMedias like the other sources.
                                _Dokument.Anlagen = new ProtokollComposer(Strings, Dependencies.RichDbContextProvider, tmp, tmp.Idherkunft).GetComposedMediaCollection().Medias;
                            }
                        }
                        
                        Media vorlage = Top.Vorlage;

                        if (vorlage is not null)
                        {
                            // The Vorlage itself is listed only when it has a positive Id, but its
                            // Anlagen are added either way.
                            if (vorlage.Id > 0)
                            { 
                                _Dokument.MediaMedias.Add(new LibData.zendeNo.DAO.MediaMedia()
                                {
                                    Anlage = vorlage,
                                });
                            }

                            _Dokument.MediaMedias
                                .AddRange(vorlage.Anlagen
                                    .Select(m =>
                                     new LibData.zendeNo.DAO.MediaMedia()
                                     {
                                         Anlage = m,
                                     }));
                        }

                        Media beschluss = Top.Beschluss;

                        if (beschluss is not null)
                        {
                            if (beschluss.Id > 0)
                            {
                                _Dokument.MediaMedias.Add(new LibData.zendeNo.DAO.MediaMedia()
                                {
                                    Anlage = beschluss,
                                });
                            }

                            // Skips Beschluss attachments whose MediaId already appears as an
                            // AnlageId in the Vorlage's MediaMedias. Example: Vorlage AnlageIds
                            // {7, 9} and Beschluss MediaIds {9, 12} add only 12. Without a Vorlage
                            // the empty list keeps them all.
                            _Dokument.MediaMedias
                                .AddRange(
                                    beschluss.Anlagen 
                                        .Where(mb => !(
                                            vorlage?.MediaMedias 
                                                ?? new List<LibData.zendeNo.DAO.MediaMedia>())
                                                    .Select(mmv => mmv.AnlageId)
                                                    .Contains(mb.MediaId))
                                        .Select(m =>
                                            new LibData.zendeNo.DAO.MediaMedia()
                                            {
                                                Anlage = m,
                                            }));
                        }

                        // Akte(n) ergänzen
                        var akten = (Top.Idtop > 0 ? Top.Vorgang?.Akten : Top.Akten) ?? new();

                        // Akten come from the Vorgang when Idtop is positive and from the Top
                        // itself otherwise; a null list becomes empty, so nothing is added.
                        _Dokument.MediaMedias
                            .AddRange(akten
                                .Select(m => new LibData.zendeNo.DAO.MediaMedia() { Anlage = m }));
                    }
                }

                return _Dokument;
            }
        }

        private int IdPrivateGroup
        {
            get
            {
                // Yields -1 while PrivateGroup is unset, which is the case until the chat branch
                // of LoadAnnotationsOrChat has run.
                return PrivateGroup?.Id ?? -1;
            }
        }

        private Channel PrivateChannel
        {
            get
            {
                // SingleOrDefault throws if more than one channel shares the group id. Channels is
                // read here only from LoadAnnotationsOrChat, right after it has been assigned.
                return
                    Channels
                        .SingleOrDefault(c => c.IdSystemgroup == IdPrivateGroup);
            }
        }

        /// <summary>
        /// Guards only the getter, so a binding read and a reset from the background load cannot
        /// compute the icon at the same time.
        /// </summary>
        private readonly object NotizIconLock = new();

        private System.Windows.Media.ImageSource _NotizIcon;
        /// <summary>
        /// Computes a bit sum passed to GetNotizIcon: 1 for a non-empty own note, 2 for other chat
        /// channels with undeleted messages (chat on) or faction notes (chat off), 4 for
        /// annotations on the Vorlage, Beschluss or their attachments. Example: a note plus
        /// annotations gives 1 + 4 = 5. For a Termin with positive Idfraktion it stays null.
        /// </summary>
        public System.Windows.Media.ImageSource NotizIcon
        {
            get
            {
                lock (NotizIconLock)
                {
                    if (_NotizIcon is null)
                    {
                        if ((Termin.Idfraktion ?? -1) <= 0)
                        {
                            int typ = 0;

                            if (SettingsClass.ChatIsActive)
                            {
                                if (!string.IsNullOrEmpty(Notiz))
                                {
                                    typ += 1;
                                }

                                // While Channels is still null the null-conditional count compares
                                // as null > 0, which is false, so bit 2 is not set. That result
                                // stays cached until LoadAnnotationsOrChat clears the icon.
                                if (Channels?.Where(c => c.IdSystemgroup != IdPrivateGroup && c.Messages.Any(m => m.Geloescht is null)).Count() > 0)
                                {
                                    typ += 2;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(Notiz))
                                {
                                    typ += 1;
                                }

                                // Faction notes count only when IdFraktion is zero or more; a null
                                // FraktionsNotizen list also leaves bit 2 unset.
                                if (SettingsClass.IdFraktion >= 0)
                                {
                                    if (FraktionsNotizen?
                                            .Count > 0)
                                    {
                                        typ += 2;
                                    }
                                }
                            }

                            // Vorlage and Beschluss are included whatever their Id, together with
                            // their Anlagen, for the annotation check.
                            List<Media> medias = new();

                            if (Top.Vorlage is not null)
                            {
                                medias.Add(Top.Vorlage);
                                medias.AddRange(Top.Vorlage.Anlagen);
                            }

                            if (Top.Beschluss is not null)
                            {
                                medias.Add(Top.Beschluss);
                                medias.AddRange(Top.Beschluss.Anlagen);
                            }

                            if (Annotations.MediasHaveAnnotations(medias))
                            {
                                typ += 4;
                            }

                            _NotizIcon = IconProvider.GetNotizIcon(typ);
                        }
                    }
                }

                return _NotizIcon;
            }
            private set
            {
                _NotizIcon = value;
            }
        }

        public Visibility NotizIconVisibility
        {
            get
            {
                // Uses the same Idfraktion test as the NotizIcon getter, so the icon is hidden
                // exactly when it is never computed.
                if ((Termin.Idfraktion ?? -1) > 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string TopnrText
        {
            get
            {
                return Top.Topnrtext;
            }
        }

        public string Nummer
        {
            get
            {
                return Top.Nummer;
            }
        }

        /// <summary>
        /// For a Top with positive Iditsitzung and any relations, shows the related Termin's start
        /// (culture weekday abbreviation, dd.MM.yyyy, HH:mm, "Uhr") and overview. If RelationTermin
        /// was not found, it shows the localized unknown text. RelationTermin is looked up only
        /// from a relation with TypHerkunft 100.
        /// </summary>
        public string Bezeichnung
        {
            get
            {
                if (Top.Iditsitzung > 0)
                {
                    if (Top.Relations.Count > 0)
                    {
                        Termin t = RelationTermin;

                        if (t is null)
                        {
                            return Strings.GetString("CommonTerminUnknown");
                        }

                        return $"{t.Beginn:ddd, dd.MM.yyyy HH:mm} Uhr, {t.GesamteUebersicht}";
                    }

                    return Top.Bezeichnung;
                }

                return Top.Bezeichnung;
            }
        }

        private string _Notiz;
        /// <summary>
        /// Assigned from the background task in LoadAnnotationsOrChat, through SetProperty so
        /// bindings are told.
        /// </summary>
        public string Notiz
        {
            get
            {
                return _Notiz;
            }
            private set
            {
                SetProperty(ref _Notiz, value);
            }
        }

        public Visibility TbxNotizPreviewVisibility
        {
            get
            {
                // The short preview appears only in collapsed mode and only when a note exists; in
                // extended mode CcNotizLangVisibility shows instead.
                if (TopExtended || string.IsNullOrEmpty(Notiz))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility CcNotizLangVisibility
        {
            get
            {
                if (!TopExtended)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        private string _Hinttext;
        /// <summary>
        /// Joins parts with ", " and wraps them in parentheses, or returns null when no part
        /// applies. Parts come in this order: Niederschrift, Vorlage or attachment counts,
        /// Beschluss, Akten, local attachments. The result is cached until LoadTopAnhaenge clears
        /// _Hinttext.
        /// </summary>
        public string HintText
        {
            get
            {
                if (_Hinttext == null)
                {
                    string hintText = string.Empty;

                    // Fall, wenn vor der Sitzung gearbeitet wird. Dann hat der Top noch keinen Beschluss
                    bool hasBeschluss = (Top.Beschluss?.Id ?? 0) > 0;

                    // medienAnzahlAnlage and medienAnzahlAnlageOld stay 0 unless the Beschluss is
                    // unsaved (negative Id) and has MediaMedias. In that case they are its
                    // MediaMedias count and the number of its Anlagen that are not Vorlage
                    // Anlagen.
                    int medienAnzahlVorlage   = Top.Vorlage?.MediaMedias.Count ?? 0;
                    int medienAnzahlAnlage    = 0;
                    int medienAnzahlAnlageOld = 0;

                    if ((Top.Beschluss?.MediaMedias.Count ?? 0) > 0 
                            && Top.Beschluss.Id < 0)
                    {
                        medienAnzahlAnlage    = Top.Beschluss.MediaMedias.Count;
                        medienAnzahlAnlageOld = Top.Beschluss.Anlagen.Where(a => IsNotVorlageAnlage(a)).Count();
                    }


                    if (Top.HasGv)
                    {
                        if (Top.Vorgang?.Niederschrift is not null)
                        {
                            hintText += (hintText.Length == 0 
                                             ? "" 
                                             : ", ") + Strings.GetString("Niederschrift");
                        }
                    }

                    // Idtop is nullable, so a null Idtop compares false here and falls through to
                    // the count-based branch.
                    if (Top.Idtop > 0 && Top.Vorlage is not null)
                    {
                        hintText += (hintText.Length == 0 
                                        ? "" 
                                        : ", ") 
                                            + Strings.GetString("Vorlage") 
                                            + LinguisticUtils
                                                .WithAttachmentsText(Top.Vorlage);

                        // Solange kein Beschluss zugewiesen wurde

                        if (!hasBeschluss)
                        {
                            // Before a saved Beschluss exists, attachments already gathered on it
                            // are reported as a count followed by the "zumProtokoll" text.
                            if (Top.Beschluss?.MediaMedias.Count > 0)
                            {
                                hintText += ", " + LinguisticUtils.FormatNumber(
                                            Top.Beschluss.MediaMedias.Count,
                                            Strings.GetString("Anlage"),
                                            Strings.GetString("Anlagen"),
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.Gender.FEMALE,
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.LingCase.NOMINATIV)
                                            + " " + Strings.GetString("zumProtokoll");
                            }
                        }
                    }
                    else if (medienAnzahlVorlage + medienAnzahlAnlageOld > 0)
                    {
                        // Example: a Vorlage with 2 MediaMedias and an unsaved Beschluss with 3
                        // MediaMedias, 1 of whose Anlagen is not a Vorlage Anlage. The count shown
                        // is 2 + 1 = 3. Since the Vorlage count is not 0 and medienAnzahlAnlage is
                        // 3, the "davonXzumProtokoll" text follows with 3 in place of %@.
                        hintText += (hintText.Length == 0 
                                        ? "" 
                                        : ", ") 
                                        + LinguisticUtils.FormatNumber(
                                            medienAnzahlVorlage + medienAnzahlAnlageOld,
                                            Strings.GetString("Anlage"),
                                            Strings.GetString("Anlagen"),
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.Gender.FEMALE,
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.LingCase.NOMINATIV);
                        
                        // When every counted attachment comes from the Beschluss, the whole count
                        // is labelled as belonging to the protocol instead of giving a "davon"
                        // share.
                        if (medienAnzahlVorlage == 0 
                                && medienAnzahlAnlageOld > 0)
                        {
                            hintText += " " + Strings.GetString("zumProtokoll");
                        }
                        else if (medienAnzahlAnlage > 0)
                        {
                            // The "%@" placeholder of the localized text is filled with
                            // FormatNumber's output for the count, called with empty singular and
                            // plural words.
                            Dictionary<string, string> rep = new()
                            {
                                { 
                                    "%@",
                                    LinguisticUtils.FormatNumber(
                                        medienAnzahlAnlage,
                                        "",
                                        "",
                                        QUANOLIO_RICH.classes.utils.LinguisticUtils.Gender.FEMALE,
                                        QUANOLIO_RICH.classes.utils.LinguisticUtils.LingCase.NOMINATIV)
                                }
                            };

                            hintText += ", " + Strings.GetString("davonXzumProtokoll", rep);
                        }
                    }

                    // hasBeschluss already implies a non-null Beschluss with positive Id; only
                    // then are its Kurzname and attachment text appended.
                    if (hasBeschluss && Top.Beschluss is not null)
                    {
                        hintText += (hintText.Length == 0 ? "" : ", ")  
                                            + Top.Beschluss.Kurzname	
                                            + LinguisticUtils.WithAttachmentsText(Top.Beschluss);
                    }

                    if (HasModulAkte)
                    {
                        if ((Termin.Idfraktion ?? -1) <= 0)
                        {
                            // Uses Idtop.HasValue here, while Dokument uses Idtop > 0, to choose
                            // between Vorgang Akten and the Top's own Akten.
                            List<Media> fi = Top.Idtop.HasValue ? Top.Vorgang?.Akten : Top.Akten;

                            if (fi is not null 
                                    && fi.Count > 0)
                            {
                                string files = LinguisticUtils.FormatNumber(
                                    fi.Count,
                                    Strings.GetString("File"),
                                    Strings.GetString("Files"),
                                    QUANOLIO_RICH.classes.utils.LinguisticUtils.Gender.FEMALE,
                                    QUANOLIO_RICH.classes.utils.LinguisticUtils.LingCase.NOMINATIV);

                                Dictionary<string, string> rep = new()
                                {
                                    { "%@", files }

                                };

                                hintText += (hintText.Length == 0
                                                ? ""
                                                : ", ")
                                                + Strings.GetString("AkteInDerFormat", rep);
                            }
                        }
                    }

                    if (Top.TopAnhaenge?.Count > 0)
                    {
                        // Local attachments use the male gender form, unlike the female forms used
                        // for the other counts.
                        hintText += (hintText.Length == 0 
                                        ? "" 
                                        : ", ") 
                                        + LinguisticUtils.FormatNumber(
                                            Top.TopAnhaenge.Count,
                                            Strings.GetString("localAttachment"),
                                            Strings.GetString("localAttachments"),
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.Gender.MALE,
                                            QUANOLIO_RICH.classes.utils.LinguisticUtils.LingCase.NOMINATIV);
                    }

                    _Hinttext = hintText.Length > 0 
                        ? "(" + hintText + ")" 
                        : null;
                }

                return _Hinttext;
            }
        }

        public List<TopAnhang> TopAnhaenge
        {
            get
            {
                // Replaced wholesale by LoadTopAnhaenge; stays as loaded elsewhere when
                // HasModulAkte is true, because the constructor then skips that load.
                return Top.TopAnhaenge;
            }
        }

        public bool IsEbene0
        {
            get
            {
                return Top.Ebene1 == 0;
            }
        }

        private bool _TopExtended = false;
        /// <summary>
        /// The three visibility properties derive from this flag, so the setter raises their
        /// changes itself. The constructor assigns _TopExtended directly, so no notifications fire
        /// during construction.
        /// </summary>
        private bool TopExtended
        {
            get
            {
                return _TopExtended;
            }
            set
            {
                _TopExtended = value;
                OnPropertyChanged(nameof(SpAnlagenVisibility));
                OnPropertyChanged(nameof(TbxNotizPreviewVisibility));
                OnPropertyChanged(nameof(CcNotizLangVisibility));
            }
        }

        public Visibility SpAnlagenVisibility
        {
            get
            {
                // Ausblenden, wenn Akte ausgewählt und kein Anhang vorhanden
                if (TopExtended && !HasModulAkte)
                {
                    // Visible only in extended mode without the Akte module, for a Termin with
                    // positive Idgremium where at least one of its Tops has local attachments.
                    if (Termin.Idgremium > 0 && Termin.Tops.Any(t => t.TopAnhaenge.Count > 0))
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility DokArrowVisibility
        {
            get
            {
                // Reading Dokument here builds and caches it. Only the Id and MediaMedias are
                // checked, so media placed only in Anlagen by the Niederschrift branch do not show
                // the arrow.
                if (Dokument?.Id > 0 || (Dokument?.MediaMedias.Count ?? 0) > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility OpenTerminVisibility
        {
            get
            {
                // OpenTermin passes RelationTermin straight on, and this keeps its button hidden
                // when that value is null.
                if (RelationTermin is null)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Read once from the "akte" user setting (default false). It decides whether local
        /// attachments are loaded and whether the Akten part of HintText and the attachment panel
        /// apply.
        /// </summary>
        private readonly bool HasModulAkte;

        private RelayCommand<object> _TopClickCommand;
        /// <summary>
        /// The bound parameter is the click count as an object; TopClick compares its string form
        /// with "2".
        /// </summary>
        public RelayCommand<object> TopClickCommand
        {
            get
            {
                return _TopClickCommand;
            }
            set
            {
                SetProperty(ref _TopClickCommand, value);
            }
        }

        /// <summary>
        /// Set only in the constructor, from the first relation with TypHerkunft 100; null when
        /// there is none or no Termin has that IdHerkunft.
        /// </summary>
        private readonly Termin RelationTermin;

        /// <summary>
        /// PrivateGroup and Channels are filled by the chat branch of LoadAnnotationsOrChat on a
        /// worker thread; with chat off they stay null.
        /// </summary>
        Systemgroup PrivateGroup;
        List<Channel> Channels;

        /// <summary>
        /// Filled only by the non-chat branch of LoadAnnotationsOrChat; NotizIcon treats null as no
        /// faction notes.
        /// </summary>
        List<AnnotationKoerperschaft> FraktionsNotizen;

        private RelayCommand _OpenNotizenCommand;
        public RelayCommand OpenNotizenCommand
        {
            get
            {
                return _OpenNotizenCommand;
            }
            set
            {
                SetProperty(ref _OpenNotizenCommand, value);
            }
        }

        private RelayCommand _AddFileAttachmentCommand;
        public RelayCommand AddFileAttachementCommand
        {
            get
            {
                return _AddFileAttachmentCommand;
            }
            set
            {
                SetProperty(ref _AddFileAttachmentCommand, value);
            }
        }

        private RelayCommand _AddLinkAttachmentCommand;
        public RelayCommand AddLinkAttachementCommand
        {
            get
            {
                return _AddLinkAttachmentCommand;
            }
            set
            {
                SetProperty(ref _AddLinkAttachmentCommand, value);
            }
        }

        private RelayCommand<TopAnhang> _OpenTopAnhangCommand;
        public RelayCommand<TopAnhang> OpenTopAnhangCommand
        {
            get
            {
                return _OpenTopAnhangCommand;
            }
            set
            {
                SetProperty(ref _OpenTopAnhangCommand, value);
            }
        }

        private RelayCommand<TopAnhang> _EditTopAnhangCommand;
        public RelayCommand<TopAnhang> EditTopAnhangCommand
        {
            get
            {
                return _EditTopAnhangCommand;
            }
            set
            {
                SetProperty(ref _EditTopAnhangCommand, value);
            }
        }

        private RelayCommand<TopAnhang> _TopAnhangUpCommand;
        public RelayCommand<TopAnhang> TopAnhangUpCommand
        {
            get
            {
                return _TopAnhangUpCommand;
            }
            set
            {
                SetProperty(ref _TopAnhangUpCommand, value);
            }
        }

        private RelayCommand<TopAnhang> _TopAnhangDownCommand;
        public RelayCommand<TopAnhang> TopAnhangDownCommand
        {
            get
            {
                return _TopAnhangDownCommand;
            }
            set
            {
                SetProperty(ref _TopAnhangDownCommand, value);
            }
        }

        private RelayCommand<TopAnhang> _DeleteTopAnhangCommand;
        public RelayCommand<TopAnhang> DeleteTopAnhangCommand
        {
            get
            {
                return _DeleteTopAnhangCommand;
            }
            set
            {
                SetProperty(ref _DeleteTopAnhangCommand, value);
            }
        }

        private RelayCommand _OpenVorgangCommand;
        public RelayCommand OpenVorgangCommand
        {
            get
            {
                return _OpenVorgangCommand;
            }
            set
            {
                SetProperty(ref _OpenVorgangCommand, value);
            }
        }

        private RelayCommand _OpenTerminCommand;
        public RelayCommand OpenTerminCommand
        {
            get
            {
                return _OpenTerminCommand;
            }
            set
            {
                SetProperty(ref _OpenTerminCommand, value);
            }
        }

        /// <summary>
        /// Delays the single-click open by 0.2 seconds so that a second click can stop it and
        /// toggle the extended view instead.
        /// </summary>
        private DispatcherTimer Timer;

        public TopViewModel(Top top, Termin termin, IDependencyContainerRich dependencies) : base(dependencies)
        {
            Termin = termin;

            UserSettings = dependencies.UserSettings;
            Strings = dependencies.StringsAdapter;
            SettingsClass = dependencies.SCAdapter;
            SettingsManager = dependencies.SettingsManagerAdapter;
            Filesystem = dependencies.Filesystem;
            Chatprovider = dependencies.ChatProvider;
            Annotations = dependencies.AnnotationProvider;
            Medias = dependencies.MediaProvider;
            IconProvider = dependencies.IconProvider;
            LinguisticUtils = new(Strings);

            Top = top;

            // The setting stores "hide", so the extended state is its negation.
            _TopExtended = !SettingsManager.GetBoolean(LibData.Data.Settings.RichSetting.DefaultHideTOPAttachments);

            HasModulAkte = UserSettings.ReadBool("akte", false);

            // Broadcaster holds a reference to this instance through the handler until
            // UnsubscribeBroadcaster runs.
            Broadcaster.UpdatedMessage += OnMessageUpdated;

            TopClickCommand = new RelayCommand<object>(TopClick);

            OpenNotizenCommand = new RelayCommand(OpenNotizen);

            AddFileAttachementCommand = new RelayCommand(AddFileAttachment);
            AddLinkAttachementCommand = new RelayCommand(AddLinkAttachment);

            OpenTopAnhangCommand = new RelayCommand<TopAnhang>(OpenTopAnhang);
            EditTopAnhangCommand = new RelayCommand<TopAnhang>(EditAnhang);
            TopAnhangUpCommand = new RelayCommand<TopAnhang>(AnhangUp);
            TopAnhangDownCommand = new RelayCommand<TopAnhang>(AnhangDown);
            DeleteTopAnhangCommand = new RelayCommand<TopAnhang>(DeleteAnhang);

            OpenVorgangCommand = new RelayCommand(OpenVorgang);

            OpenTerminCommand = new RelayCommand(OpenTermin);

            // DispatcherTimer ticks on the dispatcher of the thread that creates it, so it is
            // created through the application dispatcher. When there is no current application,
            // Timer stays null.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                Timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(0.2)
                };

                Timer.Tick += TimerTick;
            });

            // With the Akte module on, local attachments are not loaded here, and TopAnhaenge
            // keeps whatever the Top already held.
            if (!HasModulAkte)
            {
                LoadTopAnhaenge();
            }

            LoadAnnotationsOrChat();

            // RelationTermin is fetched in a short-lived context, and only the first relation of
            // type 100 is used. SingleOrDefault throws if two Termine share the id.
            Relation rel = Top.Relations.FirstOrDefault(r => r.TypHerkunft == 100);

            if (rel is not null)
            {
                using (RichDbContextBase ctx = Dependencies.RichDbContextProvider.CreateContext())
                {
                    RelationTermin = ctx.Termine.SingleOrDefault(t => t.Id == rel.IdHerkunft);
                }
            }
        }

        /// <summary>
        /// Replaces Top.TopAnhaenge with a fresh ordered query by Idsitzung. It then clears the
        /// cached hint so its local-attachment count is rebuilt. Every attachment command ends by
        /// calling this.
        /// </summary>
        private void LoadTopAnhaenge()
        {
            using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
            {
                Top.TopAnhaenge = ctx.TopAnhaenge
                    .Where(ta => ta.Idsitzung == Top.Idsitzung)
                    .OrderBy(ta => ta.Sortierung)
                    .ToList();
            }

            OnPropertyChanged("TopAnhaenge");

            _Hinttext = null;

            OnPropertyChanged(nameof(HintText));
        }

        /// <summary>
        /// Runs on a thread-pool task without being awaited, so callers return before Notiz and the
        /// icon change. Chooses the key pair (kdo, dokid): (505, Idtop) when Idtop &gt; 0, else
        /// (205, Iditsitzung) when that is positive, else (200, Idsitzung). Example: Idtop 42 gives
        /// (505, 42). OnMessageUpdated matches channels against the same codes.
        /// </summary>
        public void LoadAnnotationsOrChat()
        {
            Task.Run(() =>
            {
                int kdo = 200;
                int dokid = Top.Idsitzung;

                if (Top.Idtop > 0)
                {
                    kdo = 505;
                    dokid = Top.Idtop.Value;
                }
                else if (Top.Iditsitzung > 0)
                {
                    kdo = 205;

                    dokid = Top.Iditsitzung;
                }

                if (SettingsClass.ChatIsActive)
                {
                    PrivateGroup = Chatprovider.GetSystemGroupByTypHerkunft(102);

                    Channels = Chatprovider.GetChannels(kdo, dokid);

                    // The note is the text of the newest undeleted message in the private channel.
                    // Without a private channel, messages are requested for id -1, and no message
                    // gives an empty string.
                    Notiz =
                        Chatprovider.GetMessages(PrivateChannel?.Id ?? -1)
                            .Where(m => m.Geloescht is null)
                            .OrderByDescending(m => m.Erstellt)
                            .FirstOrDefault()
                                ?.Text
                                    ?? string.Empty;

                    // Clearing the icon and raising its change makes the next read recompute it
                    // from the new note and channel data.
                    NotizIcon = null;

                    OnPropertyChanged(nameof(NotizIcon));
                    OnPropertyChanged(nameof(TbxNotizPreviewVisibility));
                }
                else
                {
                    // Faction notes use the kdo and dokid chosen above.
                    FraktionsNotizen = Annotations.GetFactionAnnotations(kdo, dokid);

                    // The side note checks Iditsitzung before Idtop, the reverse of the kdo
                    // selection above. When both are positive, the note comes from the 205 lookup
                    // while the faction notes use 505.
                    if (Top.Iditsitzung > 0)
                    {
                        Notiz = Annotations.GetSideAnnotation(205, Top.Iditsitzung)?.Notiz ?? string.Empty;
                    }
                    else if (Top.Idtop > 0)
                    {
                        Notiz = Annotations.GetSideAnnotation(505, Top.Idtop.Value)?.Notiz ?? string.Empty;
                    }
                    else
                    {
                        Notiz = Annotations.GetSideAnnotation(200, Top.Idsitzung)?.Notiz ?? string.Empty;
                    }

                    NotizIcon = null;

                    OnPropertyChanged(nameof(NotizIcon));
                    OnPropertyChanged(nameof(TbxNotizPreviewVisibility));
                }
            });
        }

        /// <summary>
        /// Releases the broadcaster event; the meeting's view model calls this and
        /// SubscribeBroadcaster for its agenda items.
        /// </summary>
        public void UnsubscribeBroadcaster()
        {
            Broadcaster.UpdatedMessage -= OnMessageUpdated;
        }

        /// <summary>
        /// Removes first, so calling this while the handler is already attached does not add a
        /// second one.
        /// </summary>
        public void SubscribeBroadcaster()
        {
            UnsubscribeBroadcaster();
            Broadcaster.UpdatedMessage += OnMessageUpdated;
        }

        /// <summary>
        /// Reacts only with chat active. Looks up the message's channel untracked and reloads when
        /// the channel's TypHerkunft and IdHerkunft name this Top's Idtop (505), Idsitzung (200) or
        /// Iditsitzung (205). Single throws if the channel id is unknown.
        /// </summary>
        private void OnMessageUpdated(Message message)
        {
            if (SettingsClass.ChatIsActive)
            {
                Channel channel;

                using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                {
                    channel = ctx.Channels.AsNoTracking().Single(c => c.Id == message.IdChannel);
                }

                bool refresh = false;

                if (channel.TypHerkunft == 505)
                {
                    refresh = Top.Idtop == channel.IdHerkunft;
                }
                else if (channel.TypHerkunft == 200)
                {
                    refresh = Top.Idsitzung == channel.IdHerkunft;
                }
                else if (channel.TypHerkunft == 205)
                {
                    refresh = Top.Iditsitzung == channel.IdHerkunft;
                }

                if (refresh)
                {
                    LoadAnnotationsOrChat();
                }
            }
        }

        /// <summary>
        /// The Dokument getter always returns an instance, so the null check passes once it is
        /// built.
        /// </summary>
        private void OpenDokument()
        {
            if (Dokument is not null)
            {
                if (Top?.Iditsitzung > 0)
                {
                    // For a Top with positive Iditsitzung, a first Anlage whose file name does not
                    // end in ".pdf" (case-insensitive) is passed to the external opener and
                    // nothing else happens.
                    Media f = Dokument.Anlagen.FirstOrDefault();

                    if (f is not null && !f.Dateiname.ToLower().EndsWith(".pdf"))
                    {
                        OpenOtherDocumentCmd.Execute(f, null);
                        return;
                    }
                }

                // All is true on an empty list, so a Dokument without Anlagen opens the Vorgang,
                // just like one whose Anlagen are all links.
                if (Dokument.Anlagen.All(m => m.Link is not null))
                {
                    OpenVorgang();

                    return;
                }

                // Title is "TOP", the number text and the Gremium, then on a new line the Termin
                // start in long date form with "Uhr".
                MediaCollection data = new()
                {
                    SelectedMedia = Dokument,
                    Title = Strings.GetString("TOP") + " " + Top.Topnrtext + " " + Termin.Gremium
                        + "\r\n" + Termin.Beginn.ToString("dd. MMMM yyyy HH:mm 'Uhr'")
                };

                data.Medias.AddRange(Dokument.Anlagen);

                OpenDocumentCmd.Execute(
                    new OpenDocumentCmdParameters(
                        null,
                        data,
                        false,
                        null),
                    null);
            }
        }

        private void ExtendTop()
        {
            TopExtended = !TopExtended;
        }

        /// <summary>
        /// Example: a first click starts the timer. A second click arriving with count 2 within 0.2
        /// seconds stops it and toggles TopExtended, so the document does not open. A lone click
        /// opens it when TimerTick fires. A Top with positive Iditsitzung opens immediately
        /// instead.
        /// </summary>
        private void TopClick(object clickCount)
        {
            if (Top.Iditsitzung > 0)
            {
                OpenDokument();
                return;
            }

            if (clickCount.ToString() == 2.ToString())
            {
                Timer.Stop();
                ExtendTop();
            }
            else
            {
                Timer.Start();
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per single click rather than every 0.2
            // seconds.
            Timer.Stop();
            OpenDokument();
        }

        private void OpenNotizen()
        {
            // With chat active, notes open as messages owned by the main window. Otherwise a modal
            // annotation dialog opens and the note is reloaded after it closes.
            if (SettingsClass.ChatIsActive)
            {
                OpenMessagesCmd.Execute(Top, Application.MainWindowInstance);
            }
            else
            {
                // Picks 505 for any non-null Idtop, else 205 for a positive Iditsitzung, else 200,
                // with the matching id. The load method instead tests Idtop > 0.
                new AnnotationDialog(
                    Top.Idtop is not null
                        ? 505
                        : Top.Iditsitzung > 0
                            ? 205
                            : 200,
                    Top.Idtop is not null
                        ? Top.Idtop.Value
                        : Top.Iditsitzung > 0
                            ? Top.Iditsitzung
                            : Top.Idsitzung)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                }
                .ShowDialog();

                LoadAnnotationsOrChat();
            }
        }

        private void AddFileAttachment()
        {
            // The list is reloaded whether or not the dialog was confirmed.
            OpenAttachExternalResource(false);
            LoadTopAnhaenge();
        }

        private void AddLinkAttachment()
        {
            OpenAttachExternalResource(true);
            LoadTopAnhaenge();
        }

        private void OpenTopAnhang(TopAnhang ta)
        {
            if (ta.IsLink)
            {
                try
                {
                    if (!ta.Dateiname.StartsWith("http://") && !ta.Dateiname.StartsWith("https://"))
                    {
                        ta.Dateiname = "http://" + ta.Dateiname;
                    }

                    Process.Start(new ProcessStartInfo(ta.Dateiname) { UseShellExecute = true });
                }
                catch (Exception exc)
                {
                    Application.ShowMessageBoxAndLog(exc, Convert.ToString(Strings.GetString("LocalAttachmentsFailedOpenLink") + exc.Message), null, System.Windows.MessageBoxImage.Hand);
                }
            }
            else
            {
                try
                {
                    // Only the original file name is kept. The decrypted copy goes into the temp
                    // directory under that name, replacing any file already there.
                    FileInfo file = new FileInfo(ta.Dateiname);
                    file = new FileInfo(SettingsClass.GetTmpDirectory().FullName + "\\" + file.Name);

                    if (file.Exists)
                    {
                        file.Delete();
                    }

                    FileStream fs = new FileStream(file.FullName, FileMode.Create);
                    byte[] blob;
                    // The stored copy lives at the "tops" media path for the attachment Id. It is
                    // read through the encryptor and written out in full before the shell opens
                    // it.
                    Stream s = Application.Encryptor.ReadFile(Utils.GetMediaPath("tops", ta.Id, true));

                    blob = new byte[s.Length];
                    s.Position = 0L;
                    s.Read(blob, 0, blob.Length);
                    fs.Write(blob, 0, blob.Length);
                    fs.Close();

                    // FileInfo.Encrypt uses Windows EFS and throws where that is unavailable. The
                    // empty catch lets the file open without EFS or the hidden attribute in that
                    // case.
                    try
                    {
                        file.Encrypt();
                        file.Attributes = FileAttributes.Hidden | FileAttributes.Encrypted;
                    }
                    catch (Exception) { }

                    var process = new Process();
                    var startInfo = new ProcessStartInfo { FileName = file.FullName, UseShellExecute = true };
                    process.StartInfo = startInfo;
                    process.Start();
                }
                catch (Exception exc)
                {
                    Application.ShowMessageBoxAndLog(exc, Convert.ToString(Strings.GetString("LocalAttachmentsFailedOpenFile") + exc.Message), null, MessageBoxImage.Hand);
                }
            }
        }

        private void EditAnhang(TopAnhang anhang)
        {
            // Reuses the add dialog prefilled with the attachment's values, then reloads the list.
            OpenAttachExternalResource(anhang.IsLink, anhang);

            LoadTopAnhaenge();
        }

        /// <summary>
        /// Does nothing for the first entry. Otherwise it swaps with the row whose Sortierung is
        /// exactly one lower in the same Idsitzung. Example: A at 0 and B at 1, moving B up, gives
        /// A 1 and B 0. If no row holds that value, only the moved entry changes, and
        /// SingleOrDefault throws if two rows hold it.
        /// </summary>
        private void AnhangUp(TopAnhang anhang)
        {
            if (Top.TopAnhaenge.IndexOf(anhang) > 0)
            {
                using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                {
                    TopAnhang exAnhang = ctx.TopAnhaenge.SingleOrDefault(t => t.Idsitzung == Top.Idsitzung && t.Sortierung == anhang.Sortierung - 1);

                    if (exAnhang is not null)
                    {
                        exAnhang.Sortierung++;
                    }

                    anhang.Sortierung--;

                    // The neighbour was loaded by this context and is tracked, while the moved
                    // entry comes from the in-memory list and is attached through Update. One
                    // SaveChanges writes both.
                    ctx.TopAnhaenge.Update(anhang);

                    ctx.SaveChanges();
                }

                LoadTopAnhaenge();
            }
        }

        private void AnhangDown(TopAnhang anhang)
        {
            // Mirror of AnhangUp. Nothing happens for the last entry, and the neighbour searched
            // for is at Sortierung + 1.
            if (Top.TopAnhaenge.IndexOf(anhang) < Top.TopAnhaenge.Count - 1)
            {
                using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                {
                    TopAnhang exAnhang = ctx.TopAnhaenge.SingleOrDefault(t => t.Idsitzung == Top.Idsitzung && t.Sortierung == anhang.Sortierung + 1);

                    if (exAnhang is not null)
                    {
                        exAnhang.Sortierung--;
                    }

                    anhang.Sortierung++;

                    ctx.TopAnhaenge.Update(anhang);

                    ctx.SaveChanges();
                }

                LoadTopAnhaenge();
            }
        }

        private void DeleteAnhang(TopAnhang anhang)
        {
            // The confirmation defaults to No; only an explicit Yes deletes.
            if (System.Windows.MessageBox.Show(Strings.GetString("LocalAttachmentsRemoveEntry"), Strings.GetString("Remove"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                {
                    // Deletes the database row first. Removing the encrypted file afterwards
                    // ignores errors, so a missing file does not stop the reload.
                    ctx.TopAnhaenge.Remove(anhang);
                    ctx.SaveChanges();
                }

                Top.TopAnhaenge.Remove(anhang);

                try
                {
                    Filesystem.File.Delete(Utils.GetMediaPath("tops", anhang.Id, true));
                }
                catch { }

                LoadTopAnhaenge();
            }
        }

        /// <summary>
        /// Edits the given attachment or creates a new one. For a new file attachment, an encrypted
        /// copy is stored under the media path of its new Id. The dialog's owner is the active
        /// window, or none if no window is active.
        /// </summary>
        private void OpenAttachExternalResource(bool isLink, TopAnhang ta = null)
        {
            TopsAttachExternalDocument dialog = new TopsAttachExternalDocument()
            {
                IsLink = isLink,
                Owner = System.Windows.Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            if (ta != null)
            {
                dialog.Id = ta.Id;
                dialog.Filename = ta.Dateiname;
                dialog.Comment = ta.Bezeichnung;
            }


            // ShowDialog returns a nullable bool; only a confirmed dialog leads to any database
            // change.
            if (dialog.ShowDialog().Value)
            {
                using (RichDbContextBase ctx = RichDbContextProvider.CreateContext())
                {
                    // Wir behandeln eine leere Bezeichnung als NULL
                    string comment = dialog.Comment.Length == 0 ? null : dialog.Comment;
                    string filename = dialog.Filename;

                    // Bestehenden Anhang auf modifiziert setzen...
                    if (ta != null)
                    {
                        ta.Dateiname = filename;
                        ta.Bezeichnung = comment;

                        ctx.TopAnhaenge.Update(ta);

                        ctx.SaveChanges();
                        return;
                    }

                    // Sollte kein Anhang übergeben worden sein, wird ein neuer angelegt
                    long size = 0;
                    DateTime? created = null;
                    DateTime? modified = null;

                    if (!isLink)
                    {
                        FileInfo info = new FileInfo(filename);

                        size = info.Length;
                        created = info.CreationTime;
                        modified = info.LastWriteTime;
                    }

                    ta = new TopAnhang()
                    {
                        Idsitzung = Top.Idsitzung,
                        Bezeichnung = comment,
                        Dateiname = filename,
                        Groesse = size,
                        Erstellungsdatum = created,
                        Aeanderungsdatum = modified,
                        IsLink = isLink,
                        Erstelltam = DateTime.Now,
                        Geaendertam = DateTime.Now,
                        Sortierung = Top.TopAnhaenge.Select(t => t.Sortierung + 1).DefaultIfEmpty(0).Max()
                    };

                    // The row is added through the Top loaded with its attachments, and Single
                    // throws if the Top is not in the database. ta.Id is read only after
                    // SaveChanges because the media path is built from it.
                    ctx.Tops.Include(t => t.TopAnhaenge).Single(t => t.TopId == Top.TopId).TopAnhaenge.Add(ta);

                    ctx.SaveChanges();

                    if (!isLink)
                    {
                        // The source is copied to the temp directory, read whole into memory,
                        // written encrypted to the media path, and the temp copy is deleted. If
                        // any step fails, the database row stays and a message is shown.
                        try
                        {
                            FileInfo file = new FileInfo(Utils.GetMediaPath("tops", ta.Id, true));
                            FileInfo source = new FileInfo(dialog.Filename);
                            string tmp = SettingsClass.GetTmpDirectory().FullName + "\\" + source.Name;

                            if (Filesystem.File.Exists(tmp))
                            {
                                Filesystem.File.Delete(tmp);
                            }

                            source.CopyTo(tmp);

                            BinaryReader reader = new BinaryReader(new FileStream(tmp, FileMode.Open));
                            byte[] blob = new byte[reader.BaseStream.Length];
                            reader.Read(blob, 0, blob.Length);
                            reader.Close();

                            // The media directory is created on demand before the encrypted write.
                            if (!file.Directory.Exists)
                            {
                                Utils.DirectoryCreate(file.Directory);
                            }

                            Application.Encryptor.WriteFile(blob, file.FullName);

                            Filesystem.File.Delete(tmp);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Strings.GetString("LocalAttachmentsErrorFileSavingTop"));
                        }
                    }
                }
            }
        }

        private void OpenVorgang()
        {
            OpenVorgangCmd.Execute(new OpenVorgangCmdParameters(Top.Vorgang, Top), null);
        }

        private void OpenTermin()
        {
            OpenEventCmd.Execute(RelationTermin, null);
        }

        private bool IsNotVorlageAnlage(Media m)
        {
            // Returns true when m's MediaId is not among the Vorlage's Anlagen; without a Vorlage
            // every media counts. HintText uses it to count Beschluss-only attachments.
            IEnumerable<int> vorlageIds = Top.Vorlage?.Anlagen.Select(a => a.MediaId) ?? new List<int>();

            return !vorlageIds.Contains(m.MediaId);
        }
    }
}
