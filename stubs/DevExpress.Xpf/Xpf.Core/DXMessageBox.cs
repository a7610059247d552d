// Stand-in for DevExpress.Xpf.Core (not the maker's code): message boxes shown with the WPF
// MessageBox, and the IMessageBoxService built on it.
using System.Windows;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core;

public static class DXMessageBox
{
    public static MessageBoxResult Show(string messageBoxText)
        => MessageBox.Show(messageBoxText);

    public static MessageBoxResult Show(string messageBoxText, string caption)
        => MessageBox.Show(messageBoxText, caption);

    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        => MessageBox.Show(messageBoxText, caption, button);
}

public static class ThemedMessageBox
{
    /// <summary>Shows the box over <paramref name="owner"/>, or ownerless when it is null.</summary>
    public static MessageBoxResult Show(Window owner, string title, string text, MessageBoxButton messageBoxButtons, MessageBoxResult defaultButton)
        => owner == null
            ? MessageBox.Show(text, title, messageBoxButtons, MessageBoxImage.None, defaultButton)
            : MessageBox.Show(owner, text, title, messageBoxButtons, MessageBoxImage.None, defaultButton);
}

public class DXMessageBoxService : IMessageBoxService
{
    public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        => MessageBox.Show(messageBoxText, caption, button.ToMessageBoxButton(), icon.ToMessageBoxImage(), defaultResult.ToMessageBoxResult())
            .ToMessageResult();
}
