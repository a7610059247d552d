/*
 * Outcome of LoginMiddleware.CheckLogin, fixed at construction: the LoginResult, a message for the
 * user that may be null, and whether a second factor was involved.
 */
namespace QUANOLIO_RICH.classes.middleware.login;

public class LoginResultContainer
{
    public LoginResult Result { get; private set; }
    public string Message { get; private set; }
    public bool HasSecondFactor { get; private set; }

    public LoginResultContainer(LoginResult result, string message, bool hasSecondFactor)
    {
        Result = result;
        Message = message;
        HasSecondFactor = hasSecondFactor;
    }
}
