/*
 * Checks for an application update at most once per instance, and only when automatic updates are
 * enabled (default true). It queries the release feed and asks the user on the dispatcher thread.
 * Only on Yes does it download the new version and restart into it. Exceptions along this path are
 * swallowed.
 */
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System;
using System.Threading.Tasks;
using Velopack;

namespace QUANOLIO_RICH.Services
{
    public class UpdateService : IUpdateService
    {
        private readonly IMessageBoxService messageBoxService;
        private readonly IGlobalSettingsProvider globalSettingsProvider;
        private readonly IDispatcherService dispatcher;
        private readonly IStringsProvider strings;

        private bool appUpdatesChecked = false;

        public UpdateService(IServiceProvider services)
        {
            this.messageBoxService = services.GetRequiredService<IMessageBoxService>();
            this.globalSettingsProvider = services.GetRequiredService<IGlobalSettingsProvider>();
            this.dispatcher = services.GetRequiredService<IDispatcherService>();
            this.strings = services.GetRequiredService<IStringsProvider>();
        }

        public async Task UpdateApp()
        {
            // This returns before the try, so a disabled setting leaves appUpdatesChecked false,
            // and a later call reads the setting again.
            if (appUpdatesChecked || !globalSettingsProvider.GetGlobalSetting(GlobalSetting.AUTOMATIC_UPDATE, true))
                return;

            try
            {
                UpdateManager mgr = new("https://www.updates.example/releases/");

                var newVersion = await mgr.CheckForUpdatesAsync();
                if (newVersion == null)
                    return;

                // Abort holds until the dialog sets a result, so anything but an explicit Yes
                // skips the download.
                MessageResult result = MessageResult.Abort;

                await dispatcher.BeginInvoke(() =>
                {
                    result = messageBoxService.ShowMessage(
                        strings.GetString("ProgrammUpdateMessage"),
                        strings.GetString("CommonApplicationUpdateTitle"),
                        MessageButton.YesNoCancel
                    );
                });

                if (result != MessageResult.Yes) return;
                await mgr.DownloadUpdatesAsync(newVersion);
                mgr.ApplyUpdatesAndRestart(newVersion);
            }
            catch
            {
            }
            finally
            {
                // This runs after no new version, a declined prompt or an exception alike, so
                // every later call returns at once.
                appUpdatesChecked = true;
            }
        }
    }
}
