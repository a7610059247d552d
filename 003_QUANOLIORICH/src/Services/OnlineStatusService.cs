/*
 * Tracks whether the app counts as online: IsOnline follows OnlineStatusChanged messages from the
 * messenger, while EnableForceOfflineMode and Reset set both flags directly.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;

namespace QUANOLIO_RICH.Services
{
    public sealed class OnlineStatusService : IOnlineStatusService, IDisposable
    {
        private readonly IMessenger messenger;

        public OnlineStatusService(IServiceProvider services)
        {
            messenger = services.GetRequiredService<IMessenger>();

            // IsOnline stays false until a message or Reset arrives; the handler does not look at
            // ForceOfflineMode, so a message received afterwards still changes IsOnline.
            messenger.Register<OnlineStatusChanged>(this, (r, s) =>
            {
                IsOnline = s.Value;
            });
        }

        public bool ForceOfflineMode { get; private set; }

        public bool IsOnline { get; private set; }

        public void EnableForceOfflineMode()
        {
            ForceOfflineMode = true;
            IsOnline = false;
        }

        public void Reset()
        {
            ForceOfflineMode = false;
            IsOnline = true;
        }

        /// <summary>
        /// Removes this instance's registrations so the messenger stops calling the handler.
        /// </summary>
        public void Dispose() => messenger.UnregisterAll(this);
    }
}
