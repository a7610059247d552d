/*
 * Declares a holder for a WPF Window that is set as the main window and read back.
 */
using System.Windows;

namespace QUANOLIO_RICH.Services
{
    public interface IMainWindowService
    {
        void SetMainWindow(Window window);
        Window GetMainWindow();
    }
}
