/*
 * Plain class with no payload and no base type, so only its type carries meaning.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class RestartDataServiceWorkerMessage
{
    public RestartDataServiceWorkerMessage()
    {
    }
}
