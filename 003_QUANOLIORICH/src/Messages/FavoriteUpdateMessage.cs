/*
 * Value message carrying an optional collection id, where null is allowed.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class FavoriteUpdateMessage : ValueChangedMessage<int?>
{
    public FavoriteUpdateMessage(int? idCollection) : base(idCollection)
    {
    }
}
