/*
 * Value message carrying one RichSettingKey from QUANOLIO_RICH.Providers, stored as the message
 * Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.Messages;

public class RichSettingChangedMessage : ValueChangedMessage<RichSettingKey>
{
    public RichSettingChangedMessage(RichSettingKey value) : base(value)
    {
    }
}
