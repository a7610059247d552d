/*
 * Holds a single WPF Window reference, set through SetMainWindow and returned by GetMainWindow,
 * null until set.
 */
using System.Windows;

namespace QUANOLIO_RICH.Services
{
    public class MainWindowService : IMainWindowService
    {
        private Window window;

        public Window GetMainWindow() => window;

        public void SetMainWindow(Window window) => this.window = window;
    }
}
