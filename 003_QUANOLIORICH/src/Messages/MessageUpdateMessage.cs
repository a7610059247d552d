/*
 * Value message whose payload is an immutable MessageUpdateMessageData. It adds a message id to
 * the fields of ChannelUpdateMessageData.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

/// <summary>
/// Nachricht, dass einem Kanal etwas neues hinzugefügt wurde
/// </summary>
public class MessageUpdateMessage : ValueChangedMessage<MessageUpdateMessageData>
{
    /// <summary>
    /// The arguments keep the data constructor's order: message, channel, TypHerkunft, IdHerkunft.
    /// None of them is checked.
    /// </summary>
    public MessageUpdateMessage(int idMessage, int idchannel, int typHerkunft, int idHerkunft) : base(new MessageUpdateMessageData(idMessage, idchannel, typHerkunft, idHerkunft))
    {
    }
}

/// <summary>
/// Getter-only properties are set once, so a received payload cannot change.
/// </summary>
public class MessageUpdateMessageData
{
    public int IdMessage { get; }
    public int IdChannel { get; }
    public int TypHerkunft { get; }
    public int IdHerkunft { get; }

    public MessageUpdateMessageData(int idMessage, int idchannel, int typHerkunft, int idHerkunft)
    {
        IdMessage = idMessage;
        IdChannel = idchannel;
        TypHerkunft = typHerkunft;
        IdHerkunft = idHerkunft;
    }
}
