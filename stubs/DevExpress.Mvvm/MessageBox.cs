// Stand-in for DevExpress.Mvvm (not the maker's code): the message-box service contract,
// its enums and the ShowMessage helpers the project calls.
namespace DevExpress.Mvvm;

public enum MessageResult { None, OK, Cancel, Yes, No, Abort }

public enum MessageButton { OK, OKCancel, YesNo, YesNoCancel }

public enum MessageIcon { None }

public interface IMessageBoxService
{
    MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult);
}

public static class MessageBoxServiceExtensions
{
    /// <summary>Shows an OK box; true for OK/Yes, false for Cancel/No, null otherwise.</summary>
    public static bool? ShowMessage(this IMessageBoxService service, string messageBoxText)
        => service.ShowMessage(messageBoxText, string.Empty);

    public static bool? ShowMessage(this IMessageBoxService service, string messageBoxText, string caption)
    {
        MessageResult result = service.ShowMessage(messageBoxText, caption, MessageButton.OK);
        return result switch
        {
            MessageResult.OK or MessageResult.Yes => true,
            MessageResult.Cancel or MessageResult.No => false,
            _ => null,
        };
    }

    public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button)
        => service.Show(messageBoxText, caption, button, MessageIcon.None, MessageResult.None);

    public static MessageResult ShowMessage(this IMessageBoxService service, string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        => service.Show(messageBoxText, caption, button, icon, defaultResult);
}
