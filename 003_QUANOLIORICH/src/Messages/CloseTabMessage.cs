/*
 * Value message wrapping an untyped object that is passed unchanged to the base.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class CloseTabMessage : ValueChangedMessage<object>
{
    public CloseTabMessage(object value) : base(value)
    {
    }
}
