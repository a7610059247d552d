/*
 * Builds the chat overview: one entry per channel, holding that channel's newest message, limited
 * to a given count. GetNewest runs its queries on a worker thread and pages backwards through
 * message timestamps. The query joins each channel to its newest message and wraps the pair in a
 * ChannelMessageContainer. Each container becomes an OverviewChannelObject, whose constructor
 * fills in the headline, object name, tooltip and icon through further lookups.
 * GetChannelsObjectName and GetChannelsMessageHeadline open their own database contexts, so they
 * can also be called alone.
 */
using FontAwesome6;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace QUANOLIO_RICH.classes.utils
{
    public class Channels
    {
        /// <summary>
        /// Returns a task so the caller's thread is not blocked. Channels whose object name
        /// resolves to empty are dropped, so the loop may run several rounds to collect enough
        /// entries.
        /// </summary>
        public static Task<List<OverviewChannelObject>> GetNewest(int limit = 25)
        {
            return Task.Run(() =>
            {
                // Keyed by channel id, so a channel picked up again in a later round keeps its
                // first, newest entry.
                Dictionary<int, OverviewChannelObject> retVal = new Dictionary<int, OverviewChannelObject>();
                bool hasItems = true;
                // MinValue means no cutoff yet: the first round looks at all non-deleted messages,
                // and later rounds only at those changed at or before this value.
                DateTime lastGeaendertAm = DateTime.MinValue;
                // Message ids already returned by a query. Later rounds exclude them, so a round
                // whose cutoff stays the same still moves past rows it has seen.
                List<int> alreadyReceivedMessageIds = new List<int>();
                using (var context = RichDbContextProvider.CreateContext())
                {
                    while (hasItems)
                    {
                        // When the list is empty the condition is just true, so the first round
                        // applies no id filter.
                        var openMessages = context.Messages.Where(m => alreadyReceivedMessageIds.Count > 0 ? !alreadyReceivedMessageIds.Contains(m.Id) : true);
                        // For each channel, the latest change time among non-deleted messages
                        // within the current cutoff.
                        var lastMessages = context.Messages
                            .Where(m => m.Geloescht == null && (lastGeaendertAm <= DateTime.MinValue || m.Geaendert <= lastGeaendertAm))
                            .GroupBy(m => m.IdChannel)
                            .Select(g => new
                            {
                                IdChannel = g.Key,
                                Geaendert = g.Max(m => m.Geaendert)
                            });
                        // Joining on both change time and channel keeps only the messages that
                        // carry their channel's latest time. Two messages with the same time both
                        // survive.
                        var newestMessages = openMessages
                            .Join(lastMessages,
                                mOuter => new { mOuter.Geaendert, mOuter.IdChannel },
                                mInner => new { mInner.Geaendert, mInner.IdChannel },
                                (mOuter, mInner) => mOuter);
                        // ToArray runs the query once. Take(limit) caps the rows per round, and
                        // that cap is also what tells the loop when the data has run out.
                        var query = context.Channels
                            .Join(newestMessages,
                                channel => channel.Id,
                                m => m.IdChannel,
                                (channel, m) => new ChannelMessageContainer()
                                {
                                    Channel = channel,
                                    Message = m
                                }
                            )
                            .OrderByDescending(r => r.Message.Geaendert)
                            .Take(limit)
                            .ToArray();
                        foreach (var item in query)
                        {
                            int id = item.Message.Id;
                            if (!alreadyReceivedMessageIds.Contains(id))
                            {
                                alreadyReceivedMessageIds.Add(id);
                            }
                        }
                        // Keeps the first row per channel, which is the newest because the array
                        // is sorted descending. Each constructor call runs its own database
                        // lookups.
                        var grouped = query.GroupBy(g => g.Channel.Id).Select(g => g.First()).ToArray().Select(c => new OverviewChannelObject(c)).ToList();

                        grouped = grouped.Where(c => c.ObjectName != null && c.ObjectName != string.Empty).ToList();

                        foreach (OverviewChannelObject group in grouped)
                        {
                            if (!retVal.ContainsKey(group.Id))
                            {
                                retVal.Add(group.Id, group);
                            }
                        }
                        // The next cutoff comes from the last kept entry's Geaendert, which the
                        // constructor copies from the channel, not the message. If every entry was
                        // filtered out, the cutoff stays as it was.
                        OverviewChannelObject? lastItem = grouped.LastOrDefault();
                        if (lastItem != null)
                        {
                            lastGeaendertAm = lastItem.Geaendert;
                        }
                        // Stops when nothing has ever set a cutoff, when enough channels are
                        // collected, or when this round returned fewer than limit rows. Example
                        // with limit 25: 25 rows arrive and 5 have no object name, so 20 are kept
                        // and the loop runs again. If the next round returns only 12 rows, it
                        // stops.
                        if (lastGeaendertAm == DateTime.MinValue || retVal.Count >= limit || query.Count() < limit)
                        {
                            hasItems = false;
                        }
                    }
                }
                List<OverviewChannelObject> retList = retVal.Values.ToList();
                // retVal can exceed limit, because a round may add up to limit new channels on top
                // of earlier ones. GetRange keeps the first limit values in dictionary enumeration
                // order.
                if (retList.Count <= limit)
                {
                    return retList;
                }
                return retList.GetRange(0, limit);
            });
        }

        /// <summary>
        /// Builds a one-line display name for the object a channel belongs to. An unmatched type,
        /// or a missing record, gives an empty string, and GetNewest then drops the channel.
        /// </summary>
        public static string GetChannelsObjectName(int idHerkunft, int typHerkunft)
        {
            var retVal = string.Empty;
            using (var context = RichDbContextProvider.CreateContext())
            {
                switch (typHerkunft)
                {
                    case RIX.TypHerkunft.SITZUNG:
                        // SingleOrDefault throws if more than one row matches, so this relies on
                        // the id matching at most once.
                        var termin = context.Termine.AsNoTracking().SingleOrDefault(t => t.Id == idHerkunft);
                        if (termin != null) { retVal = $"{termin.GesamteUebersicht} ({termin.Beginn.ToShortDateString()})"; }
                        break;
                    case RIX.TypHerkunft.TOP:
                        // For TOP the given id is compared with Idsitzung; for SITZUNGTOP below,
                        // with Iditsitzung. The meeting suffix is appended only when the
                        // referenced appointment exists.
                        var top = context.Tops.AsNoTracking().SingleOrDefault(t => t.Idsitzung == idHerkunft);
                        if (top != null)
                        {
                            var tTermin = context.Termine.AsNoTracking().SingleOrDefault(t => t.Id == top.Idtermin);
                            retVal = $"TOP {top.Topnrtext} {top.Bezeichnung}";
                            if (tTermin != null) { retVal += $" - {tTermin.GesamteUebersicht} ({tTermin.Beginn.ToShortDateString()})"; }
                        };
                        break;
                    case RIX.TypHerkunft.SITZUNGTOP:
                        var itop = context.Tops.AsNoTracking().SingleOrDefault(t => t.Iditsitzung == idHerkunft);
                        if (itop != null)
                        {
                            var tiTermin = context.Termine.AsNoTracking().SingleOrDefault(t => t.Id == itop.Idtermin);
                            retVal = $"TOP {itop.Topnrtext} {itop.Bezeichnung}";
                            if (tiTermin != null) { retVal += $" - {tiTermin.GesamteUebersicht} ({tiTermin.Beginn.ToShortDateString()})"; }
                        };
                        break;
                    case RIX.TypHerkunft.VORGANG:
                        var vorgang = context.Vorgaenge.Include(v => v.Vorlage).AsNoTracking()
                            .SingleOrDefault(v => v.Idtop == idHerkunft);
                        if (vorgang != null)
                        {
                            retVal += $"{vorgang.Nummer} - {vorgang.Betreff}";
                        }
                        break;
                    case RIX.TypHerkunft.NEWS:
                        // Looks up a media row of type "A" by id, and any news item whose
                        // attachments include that id. If only the news item is found, the result
                        // starts with " - ".
                        var attachment = context.Medias.AsNoTracking().SingleOrDefault(m => m.Typ == "A" && m.Id == idHerkunft);
                        var news = context.NewsItems.AsNoTracking().SingleOrDefault(n => n.Anlagen.Select(a => a.Id).Contains(idHerkunft));
                        if (attachment != null) { retVal = attachment.Name; }
                        if (news != null)
                        {
                            retVal = $"{retVal} - {news.Betreff} ({ news.GueltigVon.ToShortDateString()})";
                        }
                        break;
                }
            }
            // Turns the text into one line: "\n" becomes a space and "\r" is removed, so "\r\n"
            // becomes a single space.
            return retVal.Replace("\n", " ").Replace("\r", string.Empty);
        }

        /// <summary>
        /// Returns the body's full name, or the localized "ChatUnknown" text, followed by the date
        /// as dd.MM.yyyy, HH:mm and the localized "ChatUhr" suffix.
        /// </summary>
        public static string GetChannelsMessageHeadline(int idKoerperschaft, DateTime date)
        {
            string retVal = string.Empty;
            using (var context = RichDbContextProvider.CreateContext())
            {
                var koerperschaft = context.Koerperschaften.AsNoTracking().SingleOrDefault(k => k.Id == idKoerperschaft);
                if (koerperschaft != null)
                {
                    retVal = koerperschaft.GesamteBezeichnung;
                }
                else
                {
                    retVal = Application.GetString("ChatUnknown");
                }
            }
            retVal += string.Format(" - {0:dd.MM.yyyy, HH:mm} {1}", date, Application.GetString("ChatUhr"));            
            return retVal;
        }
        /// <summary>
        /// A view model for one overview row, built from a channel and its newest message.
        /// </summary>
        public class OverviewChannelObject
        {
            public int Id { get; set; }
            public string? ChannelName { get; set; }
            public string? ObjectName { get; set; }
            public int TypHerkunft { get; set; }
            public int IdHerkunft { get; set; }
            public int IdSystemgroup { get; set; }
            public int IdMessage { get; set; }
            public int IdMessageParent { get; set; }
            public string? Text { get; set; }
            public DateTime Geaendert { get; set; }
            public Visibility Visible { get; set; }
            public EFontAwesomeIcon ChannelIcon { get; set; }
            public string? Headline { get; set; }
            public string? ObjectButtonTooltip {  get; set; }
            public OverviewChannelObject()
            {
            }
            /// <summary>
            /// The fields are set in this order because the headline needs Geaendert, and the
            /// tooltip and icon need TypHerkunft and IdSystemgroup. Geaendert.Value throws if the
            /// channel has no change time. A null system group or parent id leaves the field at 0.
            /// </summary>
            public OverviewChannelObject(ChannelMessageContainer container)
            {
                this.Id = container.Channel.Id;
                this.TypHerkunft = container.Channel.TypHerkunft;
                this.IdHerkunft = container.Channel.IdHerkunft;
                if (container.Channel.IdSystemgroup is int tId)
                {
                    this.IdSystemgroup = tId;
                }
                this.Text = container.Message.Text;                
                this.Geaendert = container.Channel.Geaendert.Value;
                this.IdMessage = container.Message.Id;
                if (container.Message.IdParent is int nId)
                {
                    this.IdMessageParent = nId;
                }
                this.ChannelName = container.Channel.Name;
                // A channel tied to a system group shows the group's name instead of its own, when
                // the group exists.
                if (this.IdSystemgroup > 0)
                {
                    using (var context = RichDbContextProvider.CreateContext())
                    {
                        var sg = context.Systemgroups.AsNoTracking().SingleOrDefault(s => s.Id == this.IdSystemgroup);
                        if (sg != null) { this.ChannelName = sg.Name; }
                    }
                }                
                this.Visible = System.Windows.Visibility.Visible;
                this.Headline = GetChannelsMessageHeadline(container.Message.IdKoerperschaft, this.Geaendert);
                this.ObjectName = GetChannelsObjectName(this.IdHerkunft, this.TypHerkunft);
                this.FillTooltip();
                this.FillChannelIcon();
            }
            /// <summary>
            /// Types other than those listed leave the tooltip null.
            /// </summary>
            private void FillTooltip()
            {
                switch (TypHerkunft)
                {
                    case RIX.TypHerkunft.SITZUNG:
                        ObjectButtonTooltip = Application.GetString("ChatMessagesOverviewTooltipShowMeeting");
                        break;
                    case RIX.TypHerkunft.TOP:
                    case RIX.TypHerkunft.SITZUNGTOP:
                    case RIX.TypHerkunft.VORGANG:
                        ObjectButtonTooltip = Application.GetString("ChatMessagesOverviewTooltipShowVorgang");
                        break;
                    case RIX.TypHerkunft.NEWS:
                        ObjectButtonTooltip = Application.GetString("ChatMessagesOverviewTooltipShowNews");
                        break;
                    default:
                        break;

                }
            }
            /// <summary>
            /// Group channels get a group icon, with a separate icon for SVP_GREMIUM groups. A
            /// group id with no matching row leaves the icon at the enum's default value. Channels
            /// without a group get the single-user icon.
            /// </summary>
            private void FillChannelIcon()
            {
                if (IdSystemgroup > 0)
                {
                    using (var context = RichDbContextProvider.CreateContext())
                    {
                        var group = context.Systemgroups.AsNoTracking().SingleOrDefault(s => s.Id == IdSystemgroup);
                        if (group != null)
                        {
                            if (group.TypHerkunft == RIX.TypHerkunft.SVP_GREMIUM)
                            {
                                ChannelIcon = EFontAwesomeIcon.Solid_UsersRectangle;
                            }
                            else
                            {
                                ChannelIcon = EFontAwesomeIcon.Solid_BuildingUser;
                            }
                        }
                    }
                }
                else
                {
                    ChannelIcon = EFontAwesomeIcon.Solid_User;
                }
            }
        }
        /// <summary>
        /// Holds the channel and message pair produced by the join in GetNewest. It is only read by
        /// the OverviewChannelObject constructor.
        /// </summary>
        public class ChannelMessageContainer
        {
            public Message Message { get; set; }
            public Channel Channel { get; set; }
        }
    }
}
