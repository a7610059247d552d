/*
 * Value message carrying a Type, built the same way as RestartWebserviceUpdaterMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class StopWebserviceUpdaterMessage : ValueChangedMessage<Type>
{
    public StopWebserviceUpdaterMessage(Type value) : base(value)
    {
    }
}
