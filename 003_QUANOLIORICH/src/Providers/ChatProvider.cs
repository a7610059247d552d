/*
 * Reads and writes chat channels, messages and systemgroups, opening a short-lived database
 * context from the factory in each call and reading without change tracking. A channel points at
 * its source record through the pair TypHerkunft and IdHerkunft. Display names are built from that
 * record through the termine, vorgang and media providers or the database, and GetTypHerkunft and
 * GetIdHerkunft derive the same pair from a media item. Channel writes and message writes each run
 * under a static lock shared by all instances. Records created locally take negative ids from
 * counters kept in user settings.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;
using RimHttpClient.Models.Chat;
using Microsoft.Extensions.DependencyInjection;

namespace QUANOLIO_RICH.Providers;

public class ChatProvider : IChatProvider
{
    /// <summary>
    /// Every dependency is resolved here with GetRequiredService, so construction throws if any of
    /// the seven providers or the context factory is not registered.
    /// </summary>
    public ChatProvider(IServiceProvider services)
    {
        strings = services.GetRequiredService<IStringsProvider>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        termineProvider = services.GetRequiredService<ITermineProvider>();
        vorgangProvider = services.GetRequiredService<IVorgangProvider>();
        mediaProvider = services.GetRequiredService<IMediaProvider>();
        koerperschaftenProvider = services.GetRequiredService<IKoerperschaftenProvider>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
    }
    private readonly IUserSettingsProvider userSettings;
    private readonly IStringsProvider strings;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly ITermineProvider termineProvider;
    private readonly IVorgangProvider vorgangProvider;
    private readonly IMediaProvider mediaProvider;
    private readonly IKoerperschaftenProvider koerperschaftenProvider;
    /// <summary>
    /// Static, so it is shared across all ChatProvider instances in the process;
    /// CreateOrUpdateChannel, CreateLocalChannel and DeleteChannel all take it, which keeps local
    /// id allocation and membership rewrites from interleaving.
    /// </summary>
    private static readonly Object channelWriteLock = new Object();
    private static readonly Object messagelWriteLock = new Object();

    /// <summary>
    /// With idHerkunft null the whole filter passes and typHerkunft is ignored, so every channel is
    /// returned; otherwise both fields must match. Systemgroup members and direct channel members
    /// are loaded, sorted by name.
    /// </summary>
    public List<Channel> GetChannels(int typHerkunft, int? idHerkunft = null)
    {
        using (var db = dbFactory.CreateDbContext())
        {

            return db.Channels
                .Include(c => c.Systemgroup)
                .ThenInclude(s => s.Koerperschaften)
                .Include(c => c.Koerperschaften)
                .Where(c => idHerkunft == null || (c.IdHerkunft == idHerkunft && c.TypHerkunft == typHerkunft))
                .OrderBy(c => c.Name).AsNoTracking()
                .ToList();
        }
    }
    /// <summary>
    /// Returns null when no systemgroup has this type, and SingleOrDefault throws when more than
    /// one does.
    /// </summary>
    public Systemgroup GetSystemGroupByTypHerkunft(int typHerkunft)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups
                .AsNoTracking()
                .SingleOrDefault(s => s.TypHerkunft == typHerkunft);
        }
    }
    /// <summary>
    /// Single throws when no systemgroup has this id.
    /// </summary>
    public Systemgroup GetSystemGroupById(int id)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups
                .AsNoTracking()
                .Single(s => s.Id == id);
        }
    }
    /// <summary>
    /// Each branch checks Has... before Get..., so a missing source record leaves the name empty
    /// instead of throwing; a type not listed in the switch also yields an empty string.
    /// </summary>
    public string GetChannelsObjectName(int idHerkunft, int typHerkunft)
    {
        var name = string.Empty;

        switch (typHerkunft)
        {
            case 100:
                if (termineProvider.HasTermin(idHerkunft))
                {
                    var termin = termineProvider.GetTermin(idHerkunft);
                    name = termin.GesamteUebersicht + " (" + termin.Beginn.ToShortDateString() + ")";
                }
                break;
            case 200:
                if (vorgangProvider.HasTopByIdSitzung(idHerkunft))
                {
                    // Worked example: Topnrtext "3", Bezeichnung "Haushalt" and a linked termin
                    // give "TOP 3 Haushalt - <GesamteUebersicht> (<short date>)"; an empty
                    // Topnrtext gives "TOP Haushalt ...". ToShortDateString follows the current
                    // culture.
                    var top = vorgangProvider.GetTopByIdSitzung(idHerkunft);
                    name = "TOP";
                    if (!string.IsNullOrEmpty(top.Topnrtext))
                    {
                        name += " " + top.Topnrtext;
                    }
                    name += " " + top.Bezeichnung;
                    if (top.Idtermin != null)
                    {
                        var idTermin = (Int32)top.Idtermin;
                        if (termineProvider.HasTermin(idTermin))
                        {
                            var termin = termineProvider.GetTermin(idTermin);
                            name += $" - {termin.GesamteUebersicht} ({termin.Beginn.ToShortDateString()})";
                        }
                    }
                }
                break;
            case 205:
                if (vorgangProvider.HasTopByIdItSitzung(idHerkunft))
                {
                    Top top = vorgangProvider.GetTopByIdItSitzung(idHerkunft);
                    // Here Topnrtext is concatenated without the empty check used for type 200, so
                    // an empty number leaves two spaces after "TOP".
                    name = "TOP " + top.Topnrtext + " " + top.Bezeichnung;
                    if (top.Idtermin != null)
                    {
                        var idTermin = (Int32)top.Idtermin;
                        if (termineProvider.HasTermin(idTermin))
                        {
                            var termin = termineProvider.GetTermin(idTermin);
                            name += $" - {termin.GesamteUebersicht} ({termin.Beginn.ToShortDateString()})";
                        }
                    }
                }
                break;

            case 505:
                if (vorgangProvider.HasVorgangByIdTop(idHerkunft))
                {
                    var v = vorgangProvider.GetVorgangByIdTop(idHerkunft);
                    name += v.Nummer + " - " + v.Betreff;
                }
                break;

            case 900:
                using (var db = dbFactory.CreateDbContext())
                {
                    // Only media with Typ "A" match; the news item found next is the one whose
                    // Anlagen include this media id, and SingleOrDefault throws if two news items
                    // share that attachment.
                    var media = db.Medias
                        .AsNoTracking()
                        .SingleOrDefault(m => m.Typ == "A" && m.Id == idHerkunft);

                    if (media != null)
                    {
                        name = media.Name;
                        var newsItem = db.NewsItems
                        .AsNoTracking()
                        .SingleOrDefault(n => n.Anlagen.Select(a => a.Id).Contains(idHerkunft));
                        if (newsItem != null)
                        {
                            name += $" - {newsItem.Betreff} ({newsItem.GueltigVon.ToShortDateString()})";
                        }
                    }
                }
                break;
        }
        // Line breaks are flattened for one-line display: "a\r\nb" becomes "a b".
        return name.Replace("\n", " ").Replace("\r", string.Empty);
    }

    /// <summary>
    /// Builds "&lt;member name&gt; - &lt;dd.MM.yyyy, HH:mm&gt; &lt;ChatUhr text&gt;" with 24-hour
    /// time; any exception from the member lookup falls back to the ChatUnknown string rather than
    /// propagating.
    /// </summary>
    public string GetMessageHeadline(int idKoerperschaft, DateTime dateTime)
    {
        var result = string.Empty;
        using (var db = dbFactory.CreateDbContext())
        {
            try
            {
                result = koerperschaftenProvider.GetKoerperschaft(idKoerperschaft).GesamteBezeichnung;
            }
            catch
            {
                result = strings.GetString("ChatUnknown");
            }
            result += $" - {dateTime:dd.MM.yyyy, HH:mm} {strings.GetString("ChatUhr")}";
            return result;
        }
    }
    public List<Systemgroup> GetSystemGroups()
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups
                .Include(s => s.Koerperschaften)
                .AsNoTracking()
                .ToList();
        }
    }

    /// <summary>
    /// A null argument is treated as an empty array. Systemgroups of type 101 and 102 and any id
    /// passed in are excluded, and the rest come back in Sortierung order with their members.
    /// </summary>
    public List<Systemgroup> GetCustomSystemGroups(int[] existingsSystemChannelIds = null)
    {
        existingsSystemChannelIds = existingsSystemChannelIds ?? Array.Empty<int>();

        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups
                .Include(s => s.Koerperschaften)
                .Where(s => s.TypHerkunft != 101 && s.TypHerkunft != 102 && !existingsSystemChannelIds.Contains(s.Id))
                .OrderBy(s => s.Sortierung)
                .AsNoTracking()
                .ToList();
        }
    }

    /// <summary>
    /// Single throws when the channel does not exist.
    /// </summary>
    public Channel GetChannel(int idChannel)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Channels
                .Include(c => c.Systemgroup)
                .ThenInclude(s => s.Koerperschaften)
                .Include(c => c.Koerperschaften)
                .Where(c => c.Id == idChannel)
                .AsNoTracking()
                .Single();
        }
    }

    /// <summary>
    /// Only top-level messages are returned, oldest first; deleted ones are kept, since Geloescht
    /// is not filtered here. Replies come from GetChildrenMessages.
    /// </summary>
    public List<Message> GetMessages(int idChannel)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Messages
                .Where(m => m.IdParent == null && m.IdChannel == idChannel)
                .OrderBy(m => m.Erstellt)
                .AsNoTracking()
                .ToList();
        }
    }
    /// <summary>
    /// Direct replies only, in no guaranteed order.
    /// </summary>
    public List<Message> GetChildrenMessages(int idParent)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Messages
                .Where(m => m.IdParent == idParent)
                .AsNoTracking()
                .ToList();
        }
    }

    /// <summary>
    /// Unlike GetMessages, this skips messages marked deleted, so a channel holding only deleted
    /// messages reports false.
    /// </summary>
    public bool ChannelHasMessages(int idChannel)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Messages.Any(m => m.IdChannel == idChannel && m.Geloescht == null);
        }
    }
    public Message GetMessage(int idMessage)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Messages.AsNoTracking().Single(m => m.Id == idMessage);
        }
    }

    /// <summary>
    /// Single throws unless exactly one Vorgang has this Idtop. Its own ErgaenzendeVorlagen are
    /// used only when there is at least one and every one has Idherkunft equal to that Idtop.
    /// Otherwise the list of the first Vorgang sharing the same Guid is returned, and that Vorgang
    /// can be the same record.
    /// </summary>
    public List<Media> GetErgaenzendeVorlagen(int idHerkunft)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            var vorgang = db.Vorgaenge
                .Include(v => v.ErgaenzendeVorlagen)
                .Include(v => v.KorrespondierendeVorlagen)
                .AsNoTracking()
                .Single(v => v.Idtop == idHerkunft);

            if (vorgang.ErgaenzendeVorlagen.Count > 0 && vorgang.ErgaenzendeVorlagen.All(vm => vm.Idherkunft == vorgang.Idtop))
            {
                return vorgang.ErgaenzendeVorlagen;
            }
            else
            {
                var ersterVorgang = db.Vorgaenge
                        .Include(v => v.ErgaenzendeVorlagen)
                        .AsNoTracking()
                        .FirstOrDefault(v => v.Guid == vorgang.Guid);
                if (ersterVorgang != null)
                {
                    return ersterVorgang.ErgaenzendeVorlagen;
                }
            }
        }
        return new List<Media>();
    }

    public Message? GetParentMessage(int idMessage)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            // Reads only IdParent, which comes back null both for a top-level message and for an
            // id that does not exist, so both cases return null.
            var idParent =
            (db.Messages.AsNoTracking()
            .Where(m => m.Id == idMessage && m.IdParent != null)
            .Select(m => m.IdParent))
            .SingleOrDefault();
            if (idParent == null)
            {
                return null;
            }
            else
            {
                return db.Messages.AsNoTracking().Single(m => m.Id == idParent);
            }
        }
    }
    /// <summary>
    /// Decided by the channel's systemgroup type (102), not by a field on the channel; a channel
    /// without a matching systemgroup yields false.
    /// </summary>
    public bool IsPrivateChannel(Channel channel)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups.Any(s => s.TypHerkunft == 102 && s.Id == channel.IdSystemgroup);
        }
    }

    /// <summary>
    /// Same test as IsPrivateChannel, with systemgroup type 101.
    /// </summary>
    public bool IsGeneralChannel(Channel channel)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            return db.Systemgroups.Any(s => s.TypHerkunft == 101 && s.Id == channel.IdSystemgroup);
        }
    }
    /// <summary>
    /// Scans top-level messages only, replies excluded. Each message contributes Geloescht if it is
    /// later than Geaendert, else Geaendert, with null read as MinValue; Erstellt is not used. The
    /// lifted comparison is false when Geaendert is null, so a deleted message that was never
    /// edited contributes MinValue.
    /// </summary>
    public DateTime LastModifiedMessageDate(Channel channel)
    {
        var messages = GetMessages(channel.Id);
        if (messages.Count == 0)
            return DateTime.MinValue;
        return messages.Max(m => m.Geloescht > m.Geaendert &&
                m.Geloescht != null ? m.Geloescht ?? DateTime.MinValue :
                m.Geaendert ?? DateTime.MinValue);
    }

    /// <summary>
    /// Only non-deleted messages count, and a channel counts only if its source record still
    /// exists. That check is an inner join per type: 100 on Termine, 200 on Tops with Iditsitzung
    /// &lt;= 0 by Idsitzung, 205 on Tops with Iditsitzung &gt; 0 by Iditsitzung, 505 on Vorgaenge
    /// by Idtop, and 900 on media with Typ "A" and Doktyp "X".
    /// </summary>
    public List<Tuple<Channel, Message>> GetRecentMessages(int count)
    {
        using (var db = dbFactory.CreateDbContext())
        {
            var allMessages = db.Messages.Where(m => m.Geloescht == null);
            var terminChannels = db.Channels.Include(c => c.Systemgroup).Where(c => c.TypHerkunft == 100);
            var topChannels = db.Channels.Include(c => c.Systemgroup).Where(c => c.TypHerkunft == 200);
            var factionTopChannels = db.Channels.Include(c => c.Systemgroup).Where(c => c.TypHerkunft == 205);
            var vorgangChannels = db.Channels.Include(c => c.Systemgroup).Where(c => c.TypHerkunft == 505);
            var newsChannels = db.Channels.Include(c => c.Systemgroup).Where(c => c.TypHerkunft == 900);

            var liveTerminChannels = terminChannels.Join(db.Termine, c => c.IdHerkunft, t => t.Id, (c, t) => c);

            var terminChannelMessages = liveTerminChannels.Join(allMessages, c => c.Id, m => m.IdChannel, (c, m) => new { Channel = c, Message = m });

            var sessionTops = db.Tops.Where(t => t.Iditsitzung <= 0);
            var liveTopChannels = topChannels.Join(sessionTops, c => c.IdHerkunft, t => t.Idsitzung, (c, t) => c);

            var topChannelMessages = liveTopChannels.Join(allMessages, c => c.Id, m => m.IdChannel, (c, m) => new { Channel = c, Message = m });

            var factionTops = db.Tops.Where(t => t.Iditsitzung > 0);
            var liveFactionTopChannels = factionTopChannels.Join(factionTops, c => c.IdHerkunft, t => t.Iditsitzung, (c, t) => c);

            var factionTopChannelMessages = liveFactionTopChannels.Join(allMessages, c => c.Id, m => m.IdChannel, (c, m) => new { Channel = c, Message = m });

            var liveVorgangChannels = vorgangChannels.Join(db.Vorgaenge.Where(t => t.Idtop != null), c => c.IdHerkunft, v => v.Idtop, (c, v) => c);
            var vorgangChannelMessages = liveVorgangChannels.Join(allMessages, c => c.Id, m => m.IdChannel, (c, m) => new { Channel = c, Message = m });

            var liveNewsChannels = newsChannels.Join(db.Medias.Where(m => m.Typ == "A" && m.Doktyp == "X"), c => c.IdHerkunft, v => v.Id, (c, v) => c);
            var newsChannelMessages = liveNewsChannels.Join(allMessages, c => c.Id, m => m.IdChannel, (c, m) => new { Channel = c, Message = m });

            // The unions run in the database and drop duplicate rows that the joins create when
            // several source rows match. Sorting and grouping then run in memory; GroupBy keeps
            // the order in which each channel first appears, so each group starts with its newest
            // message.
            var groupedByChannel = terminChannelMessages.Union(topChannelMessages).Union(factionTopChannelMessages).Union(vorgangChannelMessages).Union(newsChannelMessages).AsEnumerable().OrderByDescending(cm => cm.Message.Geaendert ?? cm.Message.Erstellt).GroupBy(cm => cm.Channel, (cm) => cm);

            // Worked example with count 2 and messages A1 10:05, B1 10:03, A2 10:01, C1 09:00 (by
            // Geaendert, else Erstellt): the groups are A, B, C, and the result is (A, A1), (B,
            // B1).
            return
                groupedByChannel.Select(g => g.First()).Take(count)
                .Select(cm => new Tuple<Channel, Message>(cm.Channel, cm.Message)).ToList();
        }
    }

    /// <summary>
    /// Maps a media item to the channel type that GetChannelsObjectName understands. Doktyp "B"
    /// gives 505 when a Beratung exists for the parent Beschluss of a Typ "A" attachment or for the
    /// item itself, and 200 otherwise. Any Doktyp not listed throws.
    /// </summary>
    public int GetTypHerkunft(Media media)
    {
        switch (media.Doktyp)
        {
            case "E":
            case "N":
            case "S":
                return 100;
            case "T":
                return 505;
            case "K":
            case "X":
                return 900;
            case "FA":
                return 205;
            case "B":
                if(media.Typ == "A")
                {
                    var beschluss = mediaProvider.GetBeschlussParentFromAnlage(media);
                    if(beschluss != null && vorgangProvider.HasBeratungForBeschluss(beschluss.MediaId))
                    {
                        return 505;
                    }
                }
                if (vorgangProvider.HasBeratungForBeschluss(media.MediaId))
                {
                    return 505;
                }
                return 200;
            default:
                throw new NotImplementedException($"Zum Media Typ {media.Typ} und Doktyp {media.Doktyp} kann keine TypHerkunft (Chat) ermittelt werden.");
        }
    }

    /// <summary>
    /// Must stay in step with GetTypHerkunft so that the pair addresses the same record. For "B"
    /// with a Beratung it returns the top of that Beschluss, checking an attachment's parent before
    /// the item itself. Every other case falls through to Idherkunft, including "B" mapped to 200.
    /// </summary>
    public int GetIdHerkunft(Media media)
    {
        if (media.Typ == "A" && media.Doktyp == "X")
        {
            return media.Id;
        }

        if (media.Doktyp == "B")
        {
            if (media.Typ == "A")
            {
                var beschluss = mediaProvider.GetBeschlussParentFromAnlage(media);
                if (beschluss != null && vorgangProvider.HasBeratungForBeschluss(beschluss.MediaId))
                {
                    return vorgangProvider.GetIdTopForBeschluss(beschluss.MediaId);
                }
            }
            if (vorgangProvider.HasBeratungForBeschluss(media.MediaId))
            {
                return vorgangProvider.GetIdTopForBeschluss(media.MediaId);
            }
        }
        return media.Idherkunft;
    }

    /// <summary>
    /// Upsert by id: an existing channel is updated from the model, otherwise a new one is added.
    /// </summary>
    public void CreateOrUpdateChannel(ChannelModel channelModel)
    {
        lock (channelWriteLock)
        {
            using (var db = dbFactory.CreateDbContext())
            {
                var channel = db.Channels.SingleOrDefault(c => c.Id == channelModel.Id);
                if (channel != null)
                {
                    channel.Update(channelModel);
                }
                else
                {
                    channel = Channel.CreateFromModel(channelModel);
                    db.Channels.Add(channel);
                }

                // Memberships are cleared and saved first, then rebuilt from channelModel.Members
                // and saved again; ids in Members with no matching Koerperschaft are silently left
                // out.
                channel.Koerperschaften.Clear();
                db.SaveChanges();
                channel.Koerperschaften.AddRange(db.Koerperschaften.Where(k => channelModel.Members.Contains(k.Id)));
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// Upsert by id under the message lock; an id not yet stored, such as a fresh server id, adds a
    /// new message.
    /// </summary>
    public void CreateOrUpdateMessage(MessageModel messageModel)
    {
        lock (messagelWriteLock)
        {
            using (var db = dbFactory.CreateDbContext())
            {
                var message = db.Messages.SingleOrDefault(c => c.Id == messageModel.Id);
                if (message != null)
                {
                    message.Update(messageModel);
                }
                else
                {
                    message = Message.CreateFromModel(messageModel);
                    db.Messages.Add(message);
                }
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// The owner comes from the "userid" setting, with 0 when it is absent, and the name starts
    /// empty. The id is drawn inside the lock so two calls in this process never receive the same
    /// negative id.
    /// </summary>
    public Channel CreateLocalChannel(int typHerkunft, int idHerkunft, int idSystemgroup)
    {
        lock (channelWriteLock)
        {
            int id = NextLocalId("chat.offline.channels.counter");
            var channel = Channel.Create(string.Empty, typHerkunft, idHerkunft, userSettings.ReadInt("userid", 0), idSystemgroup);
            channel.Id = id;
            channel.Erstellt = DateTime.Now;
            channel.Geaendert = DateTime.Now;
            using var db = dbFactory.CreateDbContext();
            db.Channels.Add(channel);
            db.SaveChanges();
            return channel;
        }
    }

    public Message CreateLocalMessage(int idChannel, string text, int? idParent)
    {
        lock (messagelWriteLock)
        {
            int id = NextLocalId("chat.offline.messages.counter");
            // One reading of the clock, so a fresh message does not read as edited.
            var now = DateTime.Now;
            var message = new Message
            {
                Id = id,
                IdChannel = idChannel,
                IdParent = idParent,
                IdKoerperschaft = userSettings.ReadInt("userid", 0),
                Text = text,
                Erstellt = now,
                Geaendert = now
            };
            using var db = dbFactory.CreateDbContext();
            db.Messages.Add(message);
            db.SaveChanges();
            return message;
        }
    }

    /// <summary>
    /// Local ids count down from -1, so they never meet a server id. The counter's reset value
    /// int.MinValue (written when chat is switched on) and the older app's upward count from it
    /// start the count afresh, as one less would wrap to a positive id.
    /// </summary>
    private int NextLocalId(string counterKey)
    {
        int last = userSettings.ReadInt(counterKey, 0);
        // Worked numbers: a stored 0 or -1 gives -1 or -2. The threshold int.MinValue / 2 is
        // -1073741824, so a stored int.MinValue or -1073741825 restarts at -1.
        int id = (last < int.MinValue / 2 ? 0 : last) - 1;
        // The counter is written before the caller saves the record, so a failed save still uses
        // up that id.
        userSettings.Write(counterKey, id);
        return id;
    }

    /// <summary>
    /// Marks the message and its direct replies, all with the same timestamp; replies of replies
    /// are not reached. For a negative id the matching rows are removed instead of marked.
    /// </summary>
    public void SetMessageDeleted(int idMessage)
    {
        lock (messagelWriteLock)
        {
            using var db = dbFactory.CreateDbContext();
            var now = DateTime.Now;
            foreach (var message in db.Messages.Where(m => m.Id == idMessage || m.IdParent == idMessage))
            {
                // A message the server never got is simply dropped; its queued post then finds nothing.
                if (idMessage < 0)
                {
                    db.Messages.Remove(message);
                }
                else
                {
                    message.Geloescht = now;
                }
            }
            db.SaveChanges();
        }
    }

    /// <summary>
    /// Single throws when the channel does not exist. Memberships, every message in the channel
    /// (deleted ones and replies included) and the channel itself are removed in one SaveChanges.
    /// </summary>
    public void DeleteChannel(int idChannel)
    {
        lock (channelWriteLock)
        {
            using var db = dbFactory.CreateDbContext();
            var channel = db.Channels.Include(c => c.Koerperschaften).Single(c => c.Id == idChannel);
            channel.Koerperschaften.Clear();
            db.Messages.RemoveRange(db.Messages.Where(m => m.IdChannel == idChannel));
            db.Channels.Remove(channel);
            db.SaveChanges();
        }
    }
}
