using System;
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;
using RimHttpClient.Models.Chat;
using QUANOLIO_RICH.Models;

namespace QUANOLIO_RICH.Providers
{
    /// <summary>
    /// Chat data is keyed by an origin pair: a type of origin (typHerkunft) plus an optional origin
    /// id (idHerkunft). Channels hang off that pair, and messages belong to a channel.
    /// </summary>
    public interface IChatProvider
    {
        List<Systemgroup> GetSystemGroups();
        /// <summary>
        /// The parameter is optional and defaults to null, so callers can leave out the list of
        /// existing system channel ids.
        /// </summary>
        List<Systemgroup> GetCustomSystemGroups(int[] existingsSystemChannelIds = null);
        Systemgroup GetSystemGroupByTypHerkunft(int typHerkunft);
        Systemgroup GetSystemGroupById(int id);
        /// <summary>
        /// When idHerkunft is null, the lookup uses the origin type alone.
        /// </summary>
        List<Channel> GetChannels(int typHerkunft, int? idHerkunft = null);
        Channel GetChannel(int idChannel);
        List<Message> GetMessages(int idChannel);
        List<Message> GetChildrenMessages(int idParent);
        bool ChannelHasMessages(int idChannel);
        Message GetMessage(int idMessage);
        /// <summary>
        /// Messages form a tree through their parent id, and GetChildrenMessages walks the same
        /// link downwards.
        /// </summary>
        Message GetParentMessage(int idMessage);
        string GetChannelsObjectName(int idHerkunft, int typHerkunft);
        string GetMessageHeadline(int idKoerperschaft, DateTime dateTime);
        List<Media> GetErgaenzendeVorlagen(int idHerkunft);
        bool IsPrivateChannel(Channel channel);
        bool IsGeneralChannel(Channel channel);
        DateTime LastModifiedMessageDate(Channel channel);
        /// <summary>
        /// Each tuple pairs a message with its channel, so callers need no second lookup. count
        /// sets how many entries are requested.
        /// </summary>
        List<Tuple<Channel, Message>> GetRecentMessages(int count);
        int GetTypHerkunft(Media media);
        int GetIdHerkunft(Media media);
        /// <summary>
        /// Both methods take the API models from RimHttpClient rather than the local dao types, and
        /// either create or update.
        /// </summary>
        void CreateOrUpdateChannel(ChannelModel channelModel);
        void CreateOrUpdateMessage(MessageModel messageModel);
        /// <summary>
        /// Offline writes: stored under the next negative id until the queued task sends them.
        /// </summary>
        Channel CreateLocalChannel(int typHerkunft, int idHerkunft, int idSystemgroup);
        Message CreateLocalMessage(int idChannel, string text, int? idParent);
        /// <summary>
        /// Marks a message (and its replies) deleted locally.
        /// </summary>
        void SetMessageDeleted(int idMessage);
        /// <summary>
        /// Removes a channel (deleted or left on the server) with its messages.
        /// </summary>
        void DeleteChannel(int idChannel);
    }
}
