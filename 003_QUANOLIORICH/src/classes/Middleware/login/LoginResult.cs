/*
 * Lists four outcomes a login can have: Success, OfferOffline, Failure and LockUser.
 */
namespace QUANOLIO_RICH.classes.middleware.login;

public enum LoginResult
{
    Success,
    OfferOffline,
    Failure,
    LockUser
}
