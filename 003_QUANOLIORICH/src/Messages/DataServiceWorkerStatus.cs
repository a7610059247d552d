/*
 * Value message carrying a status string. The parameterless constructor stores an empty string,
 * not null.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class DataServiceWorkerStatus : ValueChangedMessage<string>
{
    public DataServiceWorkerStatus() : base("")
    {
        
    }
    
    public DataServiceWorkerStatus(string value) : base(value)
    {
    }
}
