/*
 * Value message carrying a TabInfo, which is a Type plus an optional parameter and tag, all fixed
 * at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace QUANOLIO_RICH.Messages;

public class OpenNewTabMessage : ValueChangedMessage<TabInfo>
{
    public OpenNewTabMessage(TabInfo value) : base(value)
    {
    }
}

public class TabInfo
{
    public Type Type { get; }
    public object? Parameter { get; }
    public object? Tag { get; }

    /// <summary>
    /// Parameter and tag may be null, and the Type is not checked.
    /// </summary>
    public TabInfo(Type type, object? parameter, object? tag)
    {
        Type = type;
        Parameter = parameter;
        Tag = tag;
    }
}
