/*
 * CommunityToolkit value message holding an IdHerkunft/TypHerkunft pair as a tuple, read through
 * two accessors.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class AkteUpdateMessage : ValueChangedMessage<Tuple<int, int>>
{
    public AkteUpdateMessage(int idHerkunft, int typHerkunft)
        : base(Tuple.Create(idHerkunft, typHerkunft))
    {
    }

    /// <summary>
    /// With no arguments, both IdHerkunft and TypHerkunft read -1.
    /// </summary>
    public AkteUpdateMessage()
        : base(Tuple.Create(-1, -1))
    {
    }

    public int IdHerkunft => Value.Item1;
    public int TypHerkunft => Value.Item2;
}
