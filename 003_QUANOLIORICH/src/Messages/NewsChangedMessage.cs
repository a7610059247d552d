/*
 * Signal-only message with a null Value, so only its type carries information.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class NewsChangedMessage : ValueChangedMessage<object>
{
    public NewsChangedMessage() : base(null)
    {
    }
}
