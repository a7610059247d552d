/*
 * Value message holding TypHerkunft first and IdHerkunft second, the reverse of
 * AkteUpdateMessage's tuple order. The accessors hide this order.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class FavoriteChangeMessage : ValueChangedMessage<Tuple<int, int>>
{
    public FavoriteChangeMessage(int typHerkunft, int idHerkunft)
        : base(Tuple.Create(typHerkunft, idHerkunft))
    {
    }

    public int TypHerkunft => Value.Item1;
    public int IdHerkunft => Value.Item2;
}
