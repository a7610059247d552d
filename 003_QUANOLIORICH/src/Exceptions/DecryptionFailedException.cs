/*
 * Subtype of UiException that forwards a title and message unchanged to its base constructor.
 */
namespace QUANOLIO_RICH.Exceptions;

public class DecryptionFailedException : UiException {
    public DecryptionFailedException(string title, string message) : base(title, message) { }
}
