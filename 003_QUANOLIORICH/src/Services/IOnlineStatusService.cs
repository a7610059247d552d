/*
 * Declares an online state, a forced offline flag that can be switched on, and Reset.
 */
namespace QUANOLIO_RICH.Services
{
    public interface IOnlineStatusService
    {
        bool ForceOfflineMode { get; }
        bool IsOnline { get; }

        void Reset();

        void EnableForceOfflineMode();
    }
}
