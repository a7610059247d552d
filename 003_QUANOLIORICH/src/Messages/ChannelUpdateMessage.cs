/*
 * Value message whose payload is an immutable ChannelUpdateMessageData holding a channel id,
 * TypHerkunft and IdHerkunft.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

/// <summary>
/// Nachricht, dass einem Kanal etwas neues hinzugefügt wurde
/// </summary>
public class ChannelUpdateMessage : ValueChangedMessage<ChannelUpdateMessageData>
{
    /// <summary>
    /// The arguments pass through in the same order: channel, TypHerkunft, IdHerkunft. Unlike
    /// AkteUpdateMessage, Typ comes before Id.
    /// </summary>
    public ChannelUpdateMessage(int idChannel, int typHerkunft, int idHerkunft) : base(new ChannelUpdateMessageData(idChannel, typHerkunft, idHerkunft))
    {
    }

}

/// <summary>
/// Getter-only properties, each set once in the constructor.
/// </summary>
public class ChannelUpdateMessageData
{
    public int IdChannel { get; }
    public int TypHerkunft { get; }
    public int IdHerkunft { get; }

    public ChannelUpdateMessageData(int idChannel, int typHerkunft, int idHerkunft)
    {
        IdChannel = idChannel;
        TypHerkunft = typHerkunft;
        IdHerkunft = idHerkunft;
    }
}
