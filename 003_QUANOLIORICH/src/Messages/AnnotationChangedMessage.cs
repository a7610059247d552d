/*
 * Value message holding IdHerkunft first and TypHerkunft second in a tuple, like AkteUpdateMessage
 * but with no parameterless constructor.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class AnnotationChangedMessage : ValueChangedMessage<Tuple<int, int>>
{
    public AnnotationChangedMessage(int idHerkunft, int typHerkunft)
        : base(Tuple.Create(idHerkunft, typHerkunft))
    {
    }

    public int IdHerkunft => Value.Item1;
    public int TypHerkunft => Value.Item2;
}
