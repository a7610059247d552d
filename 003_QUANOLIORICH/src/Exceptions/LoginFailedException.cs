/*
 * Subtype of UiException for login failures, built from a title plus either a message or a
 * RimException.
 */
using RimHttpClient.Exceptions;

namespace QUANOLIO_RICH.Exceptions;

public class LoginFailedException : UiException {
    public LoginFailedException(string title, string message) : base(title, message) { }
    public LoginFailedException(string title, RimException rimEx) : base(title, rimEx) {}
}
