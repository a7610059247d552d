/*
 * Value message pairing a Media object with a Volltext flag. The parameterless constructor leaves
 * Value null, so reading Value.Item1 would throw there.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Messages;

public class DocsServiceWorkerStatus : ValueChangedMessage<Tuple<Media, bool>>
{
    public DocsServiceWorkerStatus(Media value, bool isVolltext) : base(new Tuple<Media, bool>(value, isVolltext))
    {
    }

    public DocsServiceWorkerStatus() : base(null)
    {
    }
}
