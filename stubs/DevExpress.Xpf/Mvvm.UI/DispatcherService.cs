// Stand-in for DevExpress.Mvvm.UI (not the maker's code): IDispatcherService over the WPF
// Dispatcher of the application's UI thread.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.Mvvm.UI;

public class DispatcherService : IDispatcherService
{
    // Read on each call: the service may be created on a worker thread before the UI exists.
    private static Dispatcher Dispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

    public Task BeginInvoke(Action action)
        => Dispatcher.BeginInvoke(action).Task;

    public void Invoke(Action action)
    {
        Dispatcher dispatcher = Dispatcher;
        if (dispatcher.CheckAccess())
            action();
        else
            dispatcher.Invoke(action);
    }
}
