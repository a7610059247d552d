using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Wraps a channel for display. The flag and date properties are recomputed through the
    /// providers on every read and are not cached.
    /// </summary>
    public class UIChannel
    {
        /// <summary>
        /// Channel
        /// </summary>
        public Channel Channel { get; private set; }

        /// <summary>
        /// Service zum lesen von Daten aus der Datenbank
        /// </summary>
        private readonly IChatProvider chatProvider;

        /// <summary>
        /// Service zur Verwaltung der Rich-Sprachstrings
        /// </summary>
        private readonly IStringsProvider strings;

        /// <summary>
        /// BenutzerEinstellungen Service
        /// </summary>
        private readonly IUserSettingsProvider userSettings;

        /// <summary>
        /// Konstruktor des ViewModels
        /// </summary>
        public UIChannel(IServiceProvider services, Channel channel)
        {
            chatProvider = services.GetRequiredService<IChatProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();

            //init data
            Channel = channel;
        }

        /// <summary>
        /// Gibt an, ob es sich um einen benutzerdefinierten Kanal handelt
        /// </summary>
        public bool IsCustomChannel
        {
            // A channel counts as custom exactly when no system group id is set.
            get { return !Channel.IdSystemgroup.HasValue; }
        }

        /// <summary>
        /// Gibt an, ob es sich hier um einen privaten Chat handelt
        /// </summary>
        public bool IsPrivateChannel
        {
            get
            {
                return chatProvider.IsPrivateChannel(Channel);
            }
        }

        /// <summary>
        /// Gibt an, ob es sich hier um den "Allgemein" Kanal handelt.
        /// </summary>
        public bool IsGeneralChannel
        {
            get
            {
                return chatProvider.IsGeneralChannel(Channel);
            }
        }

        /// <summary>
        /// Modifikationsdatum des Channels; DateTime.MinValue, wenn er keine Nachrichten hat
        /// </summary>
        public DateTime LastModifiedMessageDate => chatProvider.LastModifiedMessageDate(Channel);

        /// <summary>
        /// Gibt das Modifikationsdatum des Channels zurück. Ist heute es Modifikationsdatum, dann wird der Text für
        /// Heute zurückgegeben
        /// </summary>
        public string LastModifiedMessageDateString
        {
            get
            {
                // DateTime.MinValue means the channel has no messages, and it is shown as an empty
                // string.
                DateTime modifiedDate = LastModifiedMessageDate;
                if (modifiedDate == DateTime.MinValue)
                {
                    return string.Empty;
                }
                else if (modifiedDate.Year == DateTime.Now.Year)
                {
                    // Year and DayOfYear are compared separately, so only the exact current day
                    // gets the "today" text. Yesterday or the same day last year get a short date.
                    if (modifiedDate.DayOfYear == DateTime.Now.DayOfYear)
                    {
                        return strings.GetString("ChatChannelLastModifiedToday");
                    }
                }
                return modifiedDate.ToShortDateString();
            }
        }

        /// <summary>
        /// IdBesitzer == IdKoerperschaft des Channels
        /// </summary>
        public bool CurrentUserIsOwner
        {
            // The user id is read from settings on every access. If the setting is missing, it
            // defaults to 0 and compares against the owner id.
            get { return Channel.IdBesitzer == userSettings.ReadInt("userid", 0); }
        }
    }
}
