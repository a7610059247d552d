/*
 * Reads chat-related data from the database for IChatProvider callers: channels, system groups,
 * messages, groups, Koerperschaft entries and supplementary Vorlagen media. Each method opens its
 * own context from RichDbContextProvider, runs one or two queries with AsNoTracking and disposes
 * the context before returning. The results are therefore detached snapshots, and no state is
 * shared between calls. Navigation data callers need is loaded eagerly with Include/ThenInclude
 * because the context is gone once a method returns. Nothing is written.
 */
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.classes.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using LibData.zendeNo;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.classes.utils;

namespace QUANOLIO_RICH.classes.Providers
{
    public class ChatProvider : IChatProvider
    {
        /// <summary>
        /// Returns channels of the given origin type, sorted by name, with system group and
        /// Koerperschaft links loaded. A null idHerkunft returns every channel of that type, and a
        /// value returns only that origin's channels.
        /// </summary>
        public List<Channel> GetChannels(int typHerkunft, int? idHerkunft = null)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var existingChannels = context.Channels
                    .Include(c => c.Systemgroup)
                    .ThenInclude(s => s.SystemgroupKoerperschaften)
                    .ThenInclude(sk => sk.Koerperschaft)
                    .Include(c => c.ChannelKoerperschaften)
                    .ThenInclude(ck => ck.Koerperschaft)
                    .Where(c => (idHerkunft == null || c.IdHerkunft == idHerkunft) && c.TypHerkunft == typHerkunft)
                    .OrderBy(c => c.Name)
                    .AsNoTracking()
                    .ToList();

                return existingChannels;
            }
        }
        /// <summary>
        /// Expects at most one system group per TypHerkunft: SingleOrDefault throws if several
        /// match and returns null if none does.
        /// </summary>
        public Systemgroup GetSystemGroupByTypHerkunft(int typHerkunft)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Systemgroups
                    .AsNoTracking()
                    .SingleOrDefault(s => s.TypHerkunft == typHerkunft);
            }
        }

        /// <summary>
        /// Returns null when no system group has this id.
        /// </summary>
        public Systemgroup GetSystemGroupById(int id)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Systemgroups
                    .AsNoTracking()
                    .SingleOrDefault(s => s.Id == id);
            }
        }

        /// <summary>
        /// Delegates to Channels.GetChannelsObjectName; both take idHerkunft first and typHerkunft
        /// second.
        /// </summary>
        public string GetChannelsObjectName(int idHerkunft, int typHerkunft)
        {
            return Channels.GetChannelsObjectName(idHerkunft, typHerkunft);
        }

        /// <summary>
        /// Returns every system group, in no explicit order, with its Koerperschaft links loaded.
        /// </summary>
        public List<Systemgroup> GetSystemGroups()
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Systemgroups
                    .Include(s => s.SystemgroupKoerperschaften)
                    .ThenInclude(sk => sk.Koerperschaft)
                    .AsNoTracking()
                    .ToList();
            }
        }

        /// <summary>
        /// Lists system groups whose TypHerkunft is neither 101 nor 102 and whose id is not in the
        /// given array, ordered by Sortierung.
        /// </summary>
        public List<Systemgroup> GetCustomSystemGroups(int[] existingsSystemChannels = null)
        {
            // A null array becomes an empty one, so the Contains filter then excludes nothing.
            existingsSystemChannels = existingsSystemChannels ?? new int[] { };
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Systemgroups
                    .Include(s => s.SystemgroupKoerperschaften)
                    .ThenInclude(sk => sk.Koerperschaft)
                    .Where(s => s.TypHerkunft != 101
                    && s.TypHerkunft != 102
                    && !existingsSystemChannels.Contains(s.Id))
                    .AsNoTracking()
                    .OrderBy(s => s.Sortierung)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns null if no channel has this id; it loads the same navigation data as
        /// GetChannels.
        /// </summary>
        public Channel GetChannel(int idChannel)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Channels
                   .Include(c => c.Systemgroup)
                   .ThenInclude(s => s.SystemgroupKoerperschaften)
                   .ThenInclude(sk => sk.Koerperschaft)
                   .Include(c => c.ChannelKoerperschaften)
                   .ThenInclude(ck => ck.Koerperschaft)
                   .Where(c => c.Id == idChannel)
                   .AsNoTracking()
                   .SingleOrDefault();
            }
        }

        /// <summary>
        /// Returns only top-level messages of a channel (IdParent null), oldest first by Erstellt;
        /// replies are fetched separately through GetChildrenMessages.
        /// </summary>
        public List<Message> GetMessages(int idChannel)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var parentMessages = context.Messages
                    .Where(m => m.IdParent == null && m.IdChannel == idChannel)
                    .OrderBy(m => m.Erstellt)
                    .AsNoTracking()
                    .ToList();
                return parentMessages;
            }
        }

        /// <summary>
        /// Returns the direct replies of one message with no explicit ordering, so their order is
        /// whatever the database yields.
        /// </summary>
        public List<Message> GetChildrenMessages(int idParent)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var childMessages = context.Messages
                    .Where(m => m.IdParent == idParent)
                    .AsNoTracking()
                    .ToList();
                return childMessages;
            }
        }

        public Message GetMessage(int idMessage)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Messages
                    .AsNoTracking()
                    .SingleOrDefault(m => m.Id == idMessage);
            }
        }

        /// <summary>
        /// Finds the Vorgang whose Idtop equals idHerkunft; Single throws if there is none or more
        /// than one.
        /// </summary>
        public List<Media> GetErgaenzendeVorlagen(int idHerkunft)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var mainVorgang = context.Vorgaenge
                    .Include(v => v.Vorlagen)
                    .ThenInclude(vm => vm.Media)
                    .Where(v => v.Idtop == idHerkunft)
                    .AsNoTracking()
                    .Single();
                // The Vorgang's own ErgaenzendeVorlagen are used only when it has Vorlagen and
                // every one carries its own Guid as VorgangGuid.
                if (mainVorgang.Vorlagen.Count() != 0 && mainVorgang.Vorlagen.All(vm => vm.VorgangGuid == mainVorgang.Guid))
                {
                    return mainVorgang.ErgaenzendeVorlagen;
                }
                else
                {
                    // Otherwise, this takes the first VorgangMedia that marks the same Idvorlage
                    // as Hauptvorlage and uses that link's Vorgang, with its Vorlagen and media
                    // loaded.
                    var allVorgaenge = context.VorgangMedia
                    .Include(vm => vm.Vorgang)
                    .ThenInclude(v => v.Vorlagen)
                    .ThenInclude(vm => vm.Media)
                    .Where(vm => vm.Type == (int)VorgangMedia.MediaTyp.Hauptvorlage && vm.MediaId == mainVorgang.Idvorlage)
                    .AsNoTracking()
                    .FirstOrDefault()?.Vorgang;

                    if (allVorgaenge != null)
                    {
                        return allVorgaenge.ErgaenzendeVorlagen;
                    }
                }
                // Reached only when the fallback finds no Hauptvorlage link, so the caller gets an
                // empty list rather than null.
                return new List<Media>();
            }
        }

        /// <summary>
        /// Uses two queries: the first reads the message's IdParent, the second loads that parent.
        /// </summary>
        public Message GetParentMessage(int idMessage)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var idParent = context.Messages
                    .AsNoTracking()
                    .Where(m => m.Id == idMessage && m.IdParent != null)
                    .Select(m => m.IdParent)
                    .SingleOrDefault();

                // Null when the message does not exist or is top-level, because the filter drops
                // rows without a parent.
                if (!idParent.HasValue)
                {
                    return null;
                }

                return context.Messages
                    .AsNoTracking()
                    .SingleOrDefault(m => m.Id == idParent);
            }
        }
        /// <summary>
        /// Returns groups with IdFraktion zero or below that are linked to at least one
        /// Koerperschaft, sorted by name.
        /// </summary>
        public List<Gruppe> GetGruppen()
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                var gruppen = context.Gruppen
                    .Include(g => g.GruppeKoerperschaften)
                    .ThenInclude(gk => gk.Koerperschaft)
                    .Where(g => g.IdFraktion <= 0 && g.GruppeKoerperschaften.Count > 0)
                    .AsNoTracking()
                    .OrderBy(g => g.Name)
                    .ToList();

                return gruppen;
            }
        }

        /// <summary>
        /// Always leaves out the entry whose id is SC.ID, and includes inactive entries only when
        /// getInactiveEntities is true. Results are ordered by IdTypKoerperschaft, then Nachname,
        /// then Vorname.
        /// </summary>
        public List<Koerperschaft> GetKoerperschaften(bool getInactiveEntities = false)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Koerperschaften
                    .Where(k => k.Id != SC.ID && (getInactiveEntities || k.Active))
                    .OrderBy(k => k.IdTypKoerperschaft)
                    .ThenBy(k => k.Nachname)
                    .ThenBy(k => k.Vorname)
                    .AsNoTracking()
                    .ToList();
            }
        }

        /// <summary>
        /// Returns null when no entry has this id; unlike GetKoerperschaften, it does not exclude
        /// SC.ID or inactive entries.
        /// </summary>
        public Koerperschaft GetKoerperschaft(int id)
        {
            using (var context = RichDbContextProvider.CreateContext())
            {
                return context.Koerperschaften
                    .AsNoTracking()
                    .SingleOrDefault(k => k.Id == id);
            }
        }
    }
}
