// Stand-in for DevExpress.Mvvm (not the maker's code): the registry behind POCO GetService<T>.
// Services attached to a view (ServiceBase in the WPF stand-in) register here under the view's
// DataContext; lookups go first to the view model's own services, then to every registered one.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native;

public static class ViewModelServiceRegistry
{
    private sealed class Entry
    {
        public WeakReference<object> Service;
        public WeakReference<object> ViewModel; // null when the view has no DataContext yet
    }

    private static readonly object Gate = new();
    private static readonly List<Entry> Entries = new();

    /// <summary>Registers the service for the view model, or moves it there if already registered.</summary>
    public static void Register(object service, object viewModel)
    {
        ArgumentNullException.ThrowIfNull(service);
        lock (Gate)
        {
            RemoveCore(service);
            Entries.Add(new Entry
            {
                Service = new WeakReference<object>(service),
                ViewModel = viewModel == null ? null : new WeakReference<object>(viewModel),
            });
        }
    }

    public static void Unregister(object service)
    {
        lock (Gate)
        {
            RemoveCore(service);
        }
    }

    /// <summary>
    /// The first service of type T registered for the view model; else the first registered for
    /// any view model; else null.
    /// </summary>
    public static T Find<T>(object viewModel) where T : class
    {
        lock (Gate)
        {
            T fallback = null;
            foreach (Entry entry in Entries)
            {
                if (!entry.Service.TryGetTarget(out object service) || service is not T typed)
                    continue;
                if (viewModel != null && entry.ViewModel != null
                    && entry.ViewModel.TryGetTarget(out object owner) && ReferenceEquals(owner, viewModel))
                    return typed;
                fallback ??= typed;
            }
            return fallback;
        }
    }

    private static void RemoveCore(object service)
        => Entries.RemoveAll(e => !e.Service.TryGetTarget(out object s) || ReferenceEquals(s, service));
}
