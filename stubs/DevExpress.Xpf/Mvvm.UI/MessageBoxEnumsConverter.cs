// Stand-in for DevExpress MVVM (not the maker's code): conversions between the MVVM message-box
// enums and the WPF ones. In namespace DevExpress.Mvvm so that files importing only it (and
// DevExpress.Xpf.Core) see the extensions.
using System.Windows;

namespace DevExpress.Mvvm;

public static class MessageBoxEnumsConverter
{
    public static MessageBoxButton ToMessageBoxButton(this MessageButton button) => button switch
    {
        MessageButton.OKCancel => MessageBoxButton.OKCancel,
        MessageButton.YesNo => MessageBoxButton.YesNo,
        MessageButton.YesNoCancel => MessageBoxButton.YesNoCancel,
        _ => MessageBoxButton.OK,
    };

    /// <summary>Abort and Retry have no WPF counterpart and become None.</summary>
    public static MessageBoxResult ToMessageBoxResult(this MessageResult result) => result switch
    {
        MessageResult.OK => MessageBoxResult.OK,
        MessageResult.Cancel => MessageBoxResult.Cancel,
        MessageResult.Yes => MessageBoxResult.Yes,
        MessageResult.No => MessageBoxResult.No,
        _ => MessageBoxResult.None,
    };

    public static MessageResult ToMessageResult(this MessageBoxResult result) => result switch
    {
        MessageBoxResult.OK => MessageResult.OK,
        MessageBoxResult.Cancel => MessageResult.Cancel,
        MessageBoxResult.Yes => MessageResult.Yes,
        MessageBoxResult.No => MessageResult.No,
        _ => MessageResult.None,
    };
}
