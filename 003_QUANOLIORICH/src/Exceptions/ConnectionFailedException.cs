/*
 * Subtype of UiException for connection failures, built from a title plus either a message or a
 * RimException.
 */
using RimHttpClient.Exceptions;

namespace QUANOLIO_RICH.Exceptions;

public class ConnectionFailedException : UiException {
    public ConnectionFailedException(string title, string message) : base(title, message) { }
    public ConnectionFailedException(string title, RimException rimEx) : base(title, rimEx) {}
}
