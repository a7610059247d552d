/*
 * Value message carrying a bool, declared internal so it is visible only inside this assembly.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

internal class OnlineStatusChanged : ValueChangedMessage<bool>
{
    public OnlineStatusChanged(bool value) : base(value)
    {
    }
}
