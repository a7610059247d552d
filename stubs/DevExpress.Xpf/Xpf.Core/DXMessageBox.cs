// Stand-in for DevExpress.Xpf.Core (not the maker's code): message boxes shown with the WPF
// MessageBox. DXMessageBoxService is only the base class of the project's RichMessageBoxService,
// which implements IMessageBoxService itself.
using System.Windows;

namespace DevExpress.Xpf.Core;

public static class DXMessageBox
{
    public static MessageBoxResult Show(string messageBoxText)
        => MessageBox.Show(messageBoxText);
}

public static class ThemedMessageBox
{
    /// <summary>Shows the box over <paramref name="owner"/>, or ownerless when it is null.</summary>
    public static MessageBoxResult Show(Window owner, string title, string text, MessageBoxButton messageBoxButtons, MessageBoxResult defaultButton)
        => owner == null
            ? MessageBox.Show(text, title, messageBoxButtons, MessageBoxImage.None, defaultButton)
            : MessageBox.Show(owner, text, title, messageBoxButtons, MessageBoxImage.None, defaultButton);
}

public class DXMessageBoxService
{
}
