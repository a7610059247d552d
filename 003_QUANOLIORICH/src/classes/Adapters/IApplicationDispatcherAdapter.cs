/*
 * Contract for handing an action to the UI thread; the WPF-backed implementation waits for the
 * action to finish.
 */
using System;

namespace QUANOLIO_RICH.classes.Adapters;

public interface IApplicationDispatcherAdapter
{
    void RunAsync(Action action);
}
