using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

/// <summary>
/// Nachricht, dass einem Vorgang etwas neues hinzugefügt wurde
/// </summary>
public class VorgangUpdatedMessage : ValueChangedMessage<Tuple<int?, int?>>
{
    /// <summary>
    /// The tuple stores the Sitzung first and the Top second, so IdTop reads Item2.
    /// </summary>
    public int? IdTop => Value.Item2;
    public int? IdSitzung => Value.Item1;

    /// <summary>
    /// Either id may be null when only one of them applies.
    /// </summary>
    public VorgangUpdatedMessage(int? idSitzung, int? idTop) : base(Tuple.Create(idSitzung, idTop))
    {
    }
}
