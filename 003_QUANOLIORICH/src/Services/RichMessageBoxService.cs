/*
 * Replaces how DXMessageBoxService shows messages: boxes are drawn with ThemedMessageBox and owned
 * by the window that IMainWindowService holds.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace QUANOLIO_RICH.Services
{
    public class RichMessageBoxService : DXMessageBoxService, IMessageBoxService
    {
        public RichMessageBoxService(IServiceProvider services)
        {
            mainWindowService = services.GetRequiredService<IMainWindowService>();
        }

        private readonly IMainWindowService mainWindowService;

        // This is a workaround for the custom themed messagebox, which would not show the logo and text.
        MessageResult IMessageBoxService.Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
        {
            // Only this explicit IMessageBoxService.Show is overridden. ThemedMessageBox takes the
            // caption before the text, so the arguments are swapped, and the owner is null if no
            // main window has been set.
            return ThemedMessageBox.Show(mainWindowService.GetMainWindow(), caption, messageBoxText, button.ToMessageBoxButton(), defaultResult.ToMessageBoxResult()).ToMessageResult();
        }
    }
}
