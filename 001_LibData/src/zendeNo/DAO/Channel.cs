/*
 * Entity types for chat channels and the system groups and user groups tied to Koerperschaft. Each
 * type is built from, or refreshed by, a matching RimHttpClient model. Several of Channel's
 * computed properties open their own context from RichDbContextProvider and query Messages or
 * Systemgroups by the channel's ids, so their results are re-read on every access.
 * LastModifiedMessageDate feeds LastModifiedMessageDateString, and its setter can preset a date so
 * that no query runs. Systemgroup and Gruppe are joined to Koerperschaft through their link
 * classes, the same way Channel uses ChannelKoerperschaft.
 */
using LibData.classes.zendeno;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using S24Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace LibData.zendeNo.DAO
{
    public partial class Channel
    {
        public enum TypHerkunftValue
        {
            TERMIN = 100,
            TOP = 200,
            FRAKTIONSTOP = 205,
            VORLAGE = 505,
            ANLAGE = 900
        }

        /// <summary>
        /// Backing field for LastModifiedMessageDate. Null means no date was preset, and the getter
        /// then computes the date from the stored messages on each read.
        /// </summary>
        private DateTime? _LastModifiedMessageDate;

        /// <summary>
        /// Id is taken from the server model because database generation is off. The constructor
        /// taking a name and ids leaves it at 0.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Name { get; set; }
        public int TypHerkunft { get; set; }
        public int IdHerkunft { get; set; }
        public int? IdSystemgroup { get; set; }
        public int? IdBesitzer { get; set; }
        public DateTime Erstellt { get; set; }
        public DateTime? Geaendert { get; set; }

        public virtual List<ChannelKoerperschaft> ChannelKoerperschaften { get; set; }

        [ForeignKey("IdSystemgroup")]
        public virtual Systemgroup Systemgroup { get; set; }

        /// <summary>
        /// Each read opens a new context and runs the query again. The list is loaded with
        /// AsNoTracking, so changes to these messages are not saved by any context.
        /// </summary>
        [NotMapped]
        public List<Message> Messages
        {
            get
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    return db.Messages.Where(m => m.IdChannel == this.Id).AsNoTracking().ToList();
                }
            }
        }
        [NotMapped]
        public bool IsCustomChannel { get { return IdSystemgroup == null; } } //null bedeutet eigener Channel
        /// <summary>
        /// True only when IdSystemgroup matches a Systemgroup row whose TypHerkunft is PRIVATE. A
        /// null IdSystemgroup matches no row and gives false.
        /// </summary>
        [NotMapped]
        public bool IsPrivateChannel
        {
            get
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    return db.Systemgroups.Any(s => s.TypHerkunft == (int)Systemgroup.TypHerkunftValue.PRIVATE && s.Id == this.IdSystemgroup);
                }
            }
        }
        /// <summary>
        /// Same database check as IsPrivateChannel, but for GENERAL. IsGeneral further down reads
        /// the loaded Systemgroup navigation instead, and it gives false when that navigation is
        /// null.
        /// </summary>
        [NotMapped]
        public bool IsGeneralChannel
        {
            get
            {
                using (var db = RichDbContextProvider.CreateContext())
                {
                    return db.Systemgroups.Any(s => s.TypHerkunft == (int)Systemgroup.TypHerkunftValue.GENERAL && s.Id == this.IdSystemgroup);
                }
            }
        }
        [NotMapped]
        public string LastModifiedMessageDateString
        {
            get
            {
                // DateTime.MinValue means no messages and produces an empty string.
                DateTime date = LastModifiedMessageDate;
                if (date != DateTime.MinValue)
                {
                    // A date on the local clock's current calendar day shows the localized today
                    // label. For example, a message from this morning shows the label, while one
                    // from yesterday shows its short date.
                    if (date.Year == DateTime.Now.Year && date.DayOfYear == DateTime.Now.DayOfYear)
                        return S24Strings.StringLoader.GetLocalizedString("ChatChannelLastModifiedToday");
                    else
                        return date.ToShortDateString();
                }
                return string.Empty;
            }
        }
        [NotMapped]
        public DateTime LastModifiedMessageDate
        {
            get
            {
                // Without a preset value, every read queries the messages again. The computed date
                // is not stored in the backing field.
                if (_LastModifiedMessageDate == null)
                {
                    List<Message> messages = this.Messages;
                    // Each message counts by Geloescht if that is later than Geaendert, otherwise
                    // by Geaendert. For example, edited at 10:00 and deleted at 11:00 counts as
                    // 11:00. A comparison involving null is false, so a deleted message with a
                    // null Geaendert counts as null. Max skips nulls, and .Value throws when every
                    // candidate is null.
                    if (messages != null && messages.Count > 0)
                        return messages.Max(m => { return (m.Geloescht != null && m.Geloescht > m.Geaendert) ? m.Geloescht : m.Geaendert; }).Value;
                    else
                        return DateTime.MinValue;
                }
                else
                {
                    DateTime value = (DateTime)_LastModifiedMessageDate;
                    return value;
                }
            }
            set
            {
                _LastModifiedMessageDate = value;
            }
        }
        [NotMapped]
        public Message LastModifiedMessage
        {
            get
            {
                // Keeps the message with the latest Geaendert and ignores Geloescht, unlike
                // LastModifiedMessageDate. On a tie or a null comparison the later message in the
                // list wins. Each use of Messages here runs its own query.
                return Messages != null && Messages.Count > 0 ? Messages.Aggregate((message1, message2) => message1.Geaendert > message2.Geaendert ? message1 : message2) : null;
            }
        }
        [NotMapped]
        public bool IsGeneral { get { return this.Systemgroup?.TypHerkunft == (int)Systemgroup.TypHerkunftValue.GENERAL; } }

        public Channel() { }

        /// <summary>
        /// Copies every server field, including Id, and starts with an empty ChannelKoerperschaften
        /// list so links can be added without a null check.
        /// </summary>
        public Channel(RimHttpClient.Models.Chat.ChannelModel channelModel)
        {
            Id = channelModel.Id;
            Name = channelModel.Name;
            TypHerkunft = channelModel.TypHerkunft;
            IdHerkunft = channelModel.IdHerkunft;
            IdSystemgroup = channelModel.IdSystemgroup;
            IdBesitzer = channelModel.IdBesitzer;
            Erstellt = channelModel.ErstelltAm;
            Geaendert = channelModel.GeaendertAm;
            ChannelKoerperschaften = new List<ChannelKoerperschaft>();
        }

        /// <summary>
        /// Leaves Id at 0, Erstellt at DateTime.MinValue and Geaendert at null.
        /// </summary>
        public Channel(string name, int typHerkunft, int idHerkunft, int idBesitzer, int idSystemgroup)
        {
            this.Name = name;
            this.TypHerkunft = typHerkunft;
            this.IdHerkunft = idHerkunft;
            this.IdBesitzer = idBesitzer;
            this.IdSystemgroup = idSystemgroup;
            this.ChannelKoerperschaften = new List<ChannelKoerperschaft>();
        }

        /// <summary>
        /// Overwrites all scalar fields except Id and leaves ChannelKoerperschaften unchanged, so
        /// existing link rows are kept.
        /// </summary>
        public void Update(RimHttpClient.Models.Chat.ChannelModel channelModel)
        {
            Name = channelModel.Name;
            TypHerkunft = channelModel.TypHerkunft;
            IdHerkunft = channelModel.IdHerkunft;
            IdSystemgroup = channelModel.IdSystemgroup;
            IdBesitzer = channelModel.IdBesitzer;
            Erstellt = channelModel.ErstelltAm;
            Geaendert = channelModel.GeaendertAm;
        }
    }

    /// <summary>
    /// Group a Channel points to through IdSystemgroup. Its TypHerkunft decides whether IsGeneral,
    /// IsGeneralChannel or IsPrivateChannel report true for that channel.
    /// </summary>
    public class Systemgroup
    {
        public enum TypHerkunftValue
        {
            GREMIUM = 1,
            FRAKTION = 2,
            GENERAL = 101,
            PRIVATE = 102
        }
        public int Id { get; set; }
        public int TypHerkunft { get; set; }
        public int? IdHerkunft { get; set; }
        public string Name { get; set; }
        public int Sortierung { get; set; }
        
        public DateTime Erstellt { get; set; }
        public DateTime? Geaendert { get; set; }

        public virtual List<SystemgroupKoerperschaft> SystemgroupKoerperschaften { get; set; }

        public Systemgroup()
        { }
        public Systemgroup(RimHttpClient.Models.Chat.SystemgroupModel model)
        {
            this.Id = model.Id;
            this.TypHerkunft = model.TypHerkunft;
            this.IdHerkunft = model.IdHerkunft;
            this.Name = model.Name;
            this.Sortierung = model.Sortierung;
            this.Erstellt = model.ErstelltAm;
            this.Geaendert = model.GeaendertAm;

            // Starts empty, so Koerperschaft links can be added right after construction.
            this.SystemgroupKoerperschaften = new List<SystemgroupKoerperschaft>();
        }

        /// <summary>
        /// Overwrites everything except Id and leaves the Koerperschaft links unchanged.
        /// </summary>
        public void Update(RimHttpClient.Models.Chat.SystemgroupModel model)
        {
            this.TypHerkunft = model.TypHerkunft;
            this.IdHerkunft = model.IdHerkunft;
            this.Name = model.Name;
            this.Sortierung = model.Sortierung;
            this.Erstellt = model.ErstelltAm;
            this.Geaendert = model.GeaendertAm;
        }
    }

    /// <summary>
    /// Join entity between Systemgroup and Koerperschaft. The constructor sets only the
    /// navigations, so both id properties stay 0 until Entity Framework fills them from the linked
    /// entities.
    /// </summary>
    public class SystemgroupKoerperschaft
    {
        public int SystemgroupId { get; set; }
        public virtual Systemgroup Systemgroup { get; set; }
        public int KoerperschaftId { get; set; }
        public virtual Koerperschaft Koerperschaft { get; set; }

        public SystemgroupKoerperschaft() { }
        public SystemgroupKoerperschaft(Koerperschaft koerperschaft, Systemgroup systemgroup)
        {
            this.Koerperschaft = koerperschaft;
            this.Systemgroup = systemgroup;
        }
    }

    /// <summary>
    /// User group built from a Frakte GetGruppenModel. Id comes from the server, since database
    /// generation is off.
    /// </summary>
    public class Gruppe
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdBesitzer { get; set; }
        public string Name { get; set; }
        public int IdFraktion { get; set; }
        public bool IsAdmin { get; set; }
        public DateTime Erstellt { get; set; }
        public DateTime? Geaendert { get; set; }
        public virtual List<GruppeKoerperschaft> GruppeKoerperschaften { get; set; }

        public Gruppe() { }
        public Gruppe(RimHttpClient.Models.Frakte.GetGruppenModel model)
        {
            this.Id = model.Id;
            this.IdBesitzer = model.Idbesitzer;
            this.Name = model.Name;
            this.IdFraktion = model.Idfraktion;
            this.IsAdmin = model.Isadmin;
            this.Erstellt = model.Erstelltam;
            this.Geaendert = model.Geaendertam;
            GruppeKoerperschaften = new List<GruppeKoerperschaft>();
        }

        /// <summary>
        /// Refreshes all fields except Id and keeps GruppeKoerperschaften as they are.
        /// </summary>
        public void Update(RimHttpClient.Models.Frakte.GetGruppenModel model)
        {
            this.IdBesitzer = model.Idbesitzer;
            this.Name = model.Name;
            this.IdFraktion = model.Idfraktion;
            this.IsAdmin = model.Isadmin;
            this.Erstellt = model.Erstelltam;
            this.Geaendert = model.Geaendertam;
        }
    }

    /// <summary>
    /// Join entity between Gruppe and Koerperschaft. Like SystemgroupKoerperschaft, it is wired
    /// through navigations only.
    /// </summary>
    public class GruppeKoerperschaft
    {
        public int GruppeId { get; set; }
        public virtual Gruppe Gruppe { get; set; }
        public int KoerperschaftId { get; set; }
        public virtual Koerperschaft Koerperschaft { get; set; }

        public GruppeKoerperschaft() { }
        public GruppeKoerperschaft(Koerperschaft koerperschaft, Gruppe gruppe)
        {
            this.Koerperschaft = koerperschaft;
            this.Gruppe = gruppe;
        }
    }
}
