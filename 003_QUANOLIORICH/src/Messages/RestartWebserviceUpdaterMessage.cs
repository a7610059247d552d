/*
 * Value message whose payload is a System.Type object, passed unchanged to the base.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class RestartWebserviceUpdaterMessage : ValueChangedMessage<Type>
{
    public RestartWebserviceUpdaterMessage(Type value) : base(value)
    {
    }
}
