/*
 * Lookups for system groups, channels, messages, Gruppe and Koerperschaft records, mostly by int
 * id. A channel list is selected by typHerkunft, and messages are read per channel or through
 * parent and child links.
 */
using System.Collections.Generic;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers;

public interface IChatProvider
{
    List<Systemgroup> GetSystemGroups();

    /// <summary>
    /// existingsSystemChannels is optional and is null when omitted.
    /// </summary>
    List<Systemgroup> GetCustomSystemGroups(int[] existingsSystemChannels = null);
    Systemgroup GetSystemGroupByTypHerkunft(int typHerkunft);

    Systemgroup GetSystemGroupById(int id);

    /// <summary>
    /// idHerkunft is nullable and defaults to null, so a caller can pass typHerkunft alone.
    /// </summary>
    List<Channel> GetChannels(int typHerkunft, int? idHerkunft = null);
    Channel GetChannel(int idChannel);

    List<Message> GetMessages(int idChannel);

    /// <summary>
    /// GetChildrenMessages and GetParentMessage walk a message thread in opposite directions:
    /// children are fetched by the parent's id, and the parent by the child's id.
    /// </summary>
    List<Message> GetChildrenMessages(int idParent);

    Message GetMessage(int idMessage);

    Message GetParentMessage(int idMessage);
    string GetChannelsObjectName(int idHerkunft, int typHerkunft);
    List<Media> GetErgaenzendeVorlagen(int idHerkunft);

    List<Gruppe> GetGruppen();
    /// <summary>
    /// getInactiveEntities defaults to false when the caller omits it.
    /// </summary>
    List<Koerperschaft> GetKoerperschaften(bool getInactiveEntities = false);

    Koerperschaft GetKoerperschaft(int id);
}
