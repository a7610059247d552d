/*
 * Runs an action on the WPF UI thread through Application.Current.Dispatcher.Invoke, which waits
 * until the action has finished before returning.
 */
using System;
using System.Windows;

namespace QUANOLIO_RICH.classes.Adapters;

public class ApplicationDispatcherAdapter : IApplicationDispatcherAdapter
{
    public void RunAsync(Action action)
    {
        Application.Current.Dispatcher.Invoke(action);
    }
}
