/*
 * Signal-only message whose Value is always null, so only the message type carries meaning.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class NeueInformationenChangedMessage : ValueChangedMessage<object>
{
    public NeueInformationenChangedMessage() : base(null)
    {
    }
}
