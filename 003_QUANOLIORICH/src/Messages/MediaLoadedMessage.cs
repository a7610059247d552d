/*
 * Value message carrying a single int passed unchanged to the base.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class MediaLoadedMessage : ValueChangedMessage<int>
{
    public MediaLoadedMessage(int value) : base(value)
    {
    }
}
