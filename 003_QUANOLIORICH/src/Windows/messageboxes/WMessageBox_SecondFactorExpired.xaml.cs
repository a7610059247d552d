/*
 * The two choices when a second factor expires, Logout and Retry, with Logout as value 0.
 */
namespace QUANOLIO_RICH.windows.messageboxes
{
    public enum SecondFactorExpiredResult
    {
        Logout,
        Retry
    }
}
