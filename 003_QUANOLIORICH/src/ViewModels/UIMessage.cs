using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Either a real message row or a header-only row. The headline constructor leaves Message
    /// null, and IsMessage tells the two apart.
    /// </summary>
    public class UIMessage
    {
        /// <summary>
        /// Message
        /// </summary>
        public Message Message { get; private set; }
        /// <summary>
        /// Used only when Message is null. Message rows build their headline on demand.
        /// </summary>
        private readonly string headline = string.Empty;

        private readonly IStringsProvider strings;
        private readonly IChatProvider chatProvider;
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IKoerperschaftenProvider koerperschaftenProvider;
        private readonly IUserSettingsProvider userSettings;

        /// <summary>
        /// Erstellt einen leeren UIMessage für die Kopfzeile mit dem Inhalt
        /// </summary>
        public UIMessage(IServiceProvider services, string headline) : this(services)
        {
            this.headline = headline;
        }

        /// <summary>
        /// Erstellt ein UI-Element auf Grund eines Messages
        /// </summary>
        public UIMessage(IServiceProvider services, Message message) : this(services)
        {
            Message = message;
        }

        /// <summary>
        /// Konstruktor des ViewModels
        /// </summary>
        private UIMessage(IServiceProvider services)
        {
            strings = services.GetRequiredService<IStringsProvider>();
            chatProvider = services.GetRequiredService<IChatProvider>();
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            koerperschaftenProvider = services.GetRequiredService<IKoerperschaftenProvider>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }

        /// <summary>
        /// Gibt den Text für die Kopfzeile des Chats zurück.
        /// </summary>
        public string Headline
        {
            get
            {
                if (!IsMessage)
                {
                    return headline;
                }
                else
                {
                    string headline = string.Empty;
                    // The context is created only to scope the provider lookup and is not used
                    // directly.
                    using (dbFactory.CreateDbContext())
                    {
                        Koerperschaft? koerperschaft = koerperschaftenProvider.GetKoerperschaft(Message.IdKoerperschaft);
                        if (koerperschaft != null)
                        {
                            headline = koerperschaft.GesamteBezeichnung;
                        }
                        else
                        {
                            headline = strings.GetString("ChatUnknown");
                        }
                        // Example: "Name - 05.03.2024, 14:07 " followed by the localized "ChatUhr"
                        // text.
                        headline += $" - {Message.Erstellt:dd.MM.yyyy, HH:mm} {strings.GetString("ChatUhr")}";
                    }
                    return headline;
                }
            }
        }

        /// <summary>
        /// Gibt den Text für die Anzeige eines editiert und eines gelöschten Textes zurück
        /// </summary>
        public string EditedDeletedText
        {
            get
            {
                if (HasBeenEdited)
                {
                    // The null-forgiving operator relies on HasBeenEdited being true only when
                    // Geaendert has a value.
                    return $"({strings.GetString("ChatMessageEdited")} - {Message.Geaendert!.Value:dd.MM.yyyy, HH:mm} {strings.GetString("ChatUhr")})";
                }
                else if (IsDeleted)
                {
                    // IsDeleted guarantees that Geloescht has a value. Edited is checked first,
                    // but HasBeenEdited is false for deleted messages, so deletion is still
                    // reported.
                    return $"({strings.GetString("ChatMessageDeleted")} - {Message.Geloescht!.Value:dd.MM.yyyy, HH:mm} {strings.GetString("ChatUhr")})";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gibt an, ob es sich hierbei um eine Nachricht handelt.
        /// </summary>
        public bool IsMessage
        {
            get { return Message != null; }
        }

        /// <summary>
        /// Gibt an, ob der Text der Nachricht editierbar ist.
        /// Bei einem änderbaren Beitrag steht hier false in der Variablen.
        /// </summary>
        public bool IsReadonly { get; set; }

        /// <summary>
        /// Holt oder setzt den aktuellen Text der Nachricht 
        /// </summary>
        public string MessageText
        {
            get
            {
                return Message?.Text ?? string.Empty;
            }
            set
            {
                if (Message != null)
                {
                    Message.Text = value;
                }
            }
        }

        /// <summary>
        /// Gibt an, ob eine Nachricht bearbeitet wurde.
        /// </summary>
        public bool HasBeenEdited
        {
            get
            {
                // A deleted message never counts as edited. A change timestamp equal to the
                // creation time does not count as an edit either.
                if (Message?.Geloescht == null
                    && Message?.Geaendert != null)
                {
                    DateTime? modified = Message.Geaendert;
                    DateTime created = Message.Erstellt;

                    if (modified == null)
                    {
                        return false;
                    }
                    return modified.Value > created;
                }
                return false;
            }
        }

        /// <summary>
        /// Gibt an, ob eine Nachricht bearbeitet oder gelöscht wurde.
        /// </summary>
        public bool HasBeenEditedOrDeleted
        {
            get
            {
                // Any deletion counts immediately. Otherwise this matches HasBeenEdited, because
                // Geloescht is known to be null here.
                if (Message?.Geloescht == null)
                {
                    if (Message?.Geaendert != null)
                    {
                        DateTime? modified = Message.Geloescht ?? Message.Geaendert;
                        DateTime created = Message.Erstellt;

                        if (modified == null)
                        {
                            return false;
                        }
                        return modified.Value > created;
                    }
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gibt die Anzahl der Kinder zum aktuellen Message zurück
        /// </summary>
        public int ChildrenCount
        {
            get
            {
                // Requires a real message, because the header row has a null Message. Each read
                // queries the provider again.
                return chatProvider.GetChildrenMessages(Message!.Id).Count;
            }
        }

        /// <summary>
        /// Gibt an, ob es sich um einen Kinderbeitrag handelt
        /// </summary>
        public bool IsChild
        {
            get { return Message?.IdParent != null; }
        }

        /// <summary>
        /// Bool wert für das gelöscht Flag.
        /// </summary>
        public bool IsDeleted
        {
            get { return Message?.Geloescht != null; }
        }
    
        /// <summary>
        /// Wert gibt an ob dieser Beitrag von einer Systemmnachricht stammt
        /// </summary>
        public bool IsSystemMessage
        {
            get { return Message?.System ?? false; }
        }

        /// <summary>
        /// Wert gibt an ob dieser Nachricht aus einem privatem Chat stammt
        /// </summary>
        public bool IsPrivateMessage
        {
            get
            {
                if (IsMessage)
                {
                    using (dbFactory.CreateDbContext())
                    {
                        Channel? channel = chatProvider.GetChannel(Message.IdChannel);
                        // System groups are looked up by their origin type, 102. A message is
                        // private when its channel belongs to that group. It returns false if the
                        // channel or the group is missing.
                        Systemgroup? systemgroup = chatProvider.GetSystemGroupByTypHerkunft(102);
                        if (channel != null && systemgroup != null)
                        {
                            return channel.IdSystemgroup == systemgroup.Id;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True, wenn dieser Beitrag von dem aktuellen angemeldeten Benutzer stammt.
        /// </summary>
        public bool CurrentUserIsCreator
        {
            // Compares the user id from settings with the message author's Koerperschaft id. The
            // header row's null Message never matches.
            get { return userSettings.ReadInt("userid", 0) == Message?.IdKoerperschaft; }
        }
    }
}
