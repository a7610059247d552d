/*
 * Wraps one channel-and-message pair as a bindable row of the notes overview, deriving display
 * text, icon and tooltip from the channel, its optional system group and the message. All services
 * are resolved once in the constructor, and the channel's origin id and origin type then drive
 * both the tooltip and the object-opening command. Neither command opens anything itself; each
 * sends an OpenNewTabMessage through the shared messenger, and whatever receives that message
 * decides how the tab appears. Every property is computed on each read, and nothing here raises
 * change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using FontAwesome6;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views;
using System;
using System.Collections.Generic;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// ViewModel for a chat message item in the notes overview.
    /// </summary>
    public partial class NotizenUebersichtItem : ObservableObject
    {
        /// <summary>
        /// Item1 is the channel and Item2 the message; every property reads through this pair as
        /// given.
        /// </summary>
        private readonly Tuple<Channel, Message> channelMessage;
        private readonly IChatProvider chatProvider;
        private readonly IStringsProvider strings;
        private readonly ITermineProvider termineProvider;
        private readonly IVorgangProvider vorgangProvider;
        private readonly INewsProvider newsProvider;
        private readonly IMediaProvider mediaProvider;
        private readonly IMessenger messenger;

        /// <summary>
        /// GetRequiredService throws if a service is not registered, so construction fails unless
        /// all seven services are available.
        /// </summary>
        public NotizenUebersichtItem(IServiceProvider services, Tuple<Channel, Message> channelMessage)
        {
            strings = services.GetRequiredService<IStringsProvider>();
            chatProvider = services.GetRequiredService<IChatProvider>();
            termineProvider = services.GetRequiredService<ITermineProvider>();
            vorgangProvider = services.GetRequiredService<IVorgangProvider>();
            messenger = services.GetRequiredService<IMessenger>();
            newsProvider = services.GetRequiredService<INewsProvider>();
            mediaProvider = services.GetRequiredService<IMediaProvider>();
            this.channelMessage = channelMessage;
        }

        /// <summary>
        /// Origin id and type come from the channel, not the message, so every message in one
        /// channel points at the same object.
        /// </summary>
        private int idHerkunft => channelMessage.Item1.IdHerkunft;
        private int typHerkunft => channelMessage.Item1.TypHerkunft;

        // --- Display properties ---

        public string ObjectName => chatProvider.GetChannelsObjectName(idHerkunft, typHerkunft);

        /// <summary>
        /// A system group replaces the plain chat icon. Within groups, only origin type 102 gets
        /// the location icon; a group with type 205, for example, gets the people-group icon.
        /// </summary>
        public EFontAwesomeIcon ChannelIcon
        {
            get
            {
                if (channelMessage.Item1.Systemgroup != null)
                {
                    if (channelMessage.Item1.Systemgroup.TypHerkunft != 102)
                        return EFontAwesomeIcon.Solid_PeopleGroup;
                    return EFontAwesomeIcon.Solid_LocationDot;
                }
                return EFontAwesomeIcon.Solid_Comments;
            }
        }

        /// <summary>
        /// When a system group is attached, its name is shown instead of the channel's own name.
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (channelMessage.Item1.Systemgroup != null)
                    return channelMessage.Item1.Systemgroup.Name;
                return channelMessage.Item1.Name;
            }
        }

        public string ObjectButtonTooltip
        {
            get
            {
                // Origin types without a tooltip case return an empty string. The cases listed
                // here are the same ones that OpenChannelObject handles.
                switch (typHerkunft)
                {
                    case 100:
                        return strings.GetString("ChatMessagesOverviewTooltipShowMeeting");
                    case 200:
                    case 205:
                    case 505:
                        return strings.GetString("ChatMessagesOverviewTooltipShowVorgang");
                    case 900:
                        return strings.GetString("ChatMessagesOverviewTooltipShowNews");
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The edit time is used when present and the creation time otherwise, so an edited message
        /// shows when it last changed.
        /// </summary>
        public string Headline => chatProvider.GetMessageHeadline(channelMessage.Item2.IdKoerperschaft,
                                                                   channelMessage.Item2.Geaendert ?? channelMessage.Item2.Erstellt);

        public string Text => channelMessage.Item2.Text;

        // --- Commands ---

        [RelayCommand]
        private void OpenChannelObject()
        {
            // Each case first checks that its target exists. If the check fails or the origin type
            // has no case, no tab is opened.
            switch (typHerkunft)
            {
                case 100:
                    if (termineProvider.HasTermin(idHerkunft))
                        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), idHerkunft, $"terminId={idHerkunft}")));
                    break;

                case 200:
                    // Types 200 and 205 both open VorgangView, but under different dictionary keys
                    // (idsitzung and iditsitzung), so the view can tell which id it received.
                    if (vorgangProvider.HasTopByIdSitzung(idHerkunft))
                        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView),
                            new Dictionary<string, int> { { "idsitzung", idHerkunft } }, $"top idsitzung={idHerkunft}")));
                    break;

                case 205:
                    // The title keeps the spelling "iditsitung" that TopProxy uses for the same tab.
                    if (vorgangProvider.HasTopByIdItSitzung(idHerkunft))
                        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView),
                            new Dictionary<string, int> { { "iditsitzung", idHerkunft } }, $"top iditsitung={idHerkunft}")));
                    break;

                case 505:
                    // Type 505 passes the origin id under the key idtop.
                    if (vorgangProvider.HasVorgangByIdTop(idHerkunft))
                        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView),
                            new Dictionary<string, int> { { "idtop", idHerkunft } }, $"vorgang idtop={idHerkunft}")));
                    break;

                case 900:
                    // For type 900 the origin id selects a media record of kind "A". The news item
                    // is then looked up by that media record's own Idherkunft, not the channel's.
                    // For example, channel origin 42 with media Idherkunft 7 opens a tab titled
                    // "News id=7".
                    if (mediaProvider.HasMedia(idHerkunft, "A"))
                    {
                        Media media = mediaProvider.GetMedia(idHerkunft, "A");
                        if (newsProvider.HasNewsItem(media.Idherkunft))
                            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(NewsDetailView), media.Idherkunft, $"News id={media.Idherkunft}")));
                    }
                    break;
            }
        }

        [RelayCommand]
        private void OpenChannel()
        {
            Dictionary<string, object> parameter;
            // A reply, meaning a message with a parent, also passes its own id. A top-level
            // message opens only the channel.
            if (channelMessage.Item2.IdParent != null)
            {
                parameter = new Dictionary<string, object>
                {
                    { "idchannel", channelMessage.Item1.Id },
                    { "idmessage", channelMessage.Item2.Id }
                };
            }
            else
            {
                parameter = new Dictionary<string, object>
                {
                    { "idchannel", channelMessage.Item1.Id }
                };
            }
            // The tab title combines origin type and id, for example "Chat, typherkunft=200,
            // idherkunft=42".
            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView), parameter, $"Chat, typherkunft={typHerkunft}, idherkunft={idHerkunft}")));
        }
    }
}
