// Stand-in for DevExpress.Mvvm.UI.Interactivity (not the maker's code): behaviors that attach to
// one element. They are Freezables kept in a FreezableCollection so that bindings on their
// properties see the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity;

public abstract class Behavior : Freezable
{
    private DependencyObject associatedObject;

    /// <summary>The type of element this behavior can attach to.</summary>
    private readonly Type associatedType;

    private protected Behavior(Type associatedType)
    {
        this.associatedType = associatedType;
    }

    public DependencyObject AssociatedObject => associatedObject;

    internal void Attach(DependencyObject obj)
    {
        if (ReferenceEquals(obj, associatedObject))
            return;
        if (associatedObject != null)
            throw new InvalidOperationException("The behavior is already attached to another element.");
        ArgumentNullException.ThrowIfNull(obj);
        if (!associatedType.IsInstanceOfType(obj))
            throw new InvalidOperationException($"{GetType().Name} cannot attach to {obj.GetType().Name}; it needs {associatedType.Name}.");
        associatedObject = obj;
        OnAttached();
    }

    internal void Detach()
    {
        if (associatedObject == null)
            return;
        OnDetaching();
        associatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior() : base(typeof(T))
    {
    }

    public new T AssociatedObject => (T)base.AssociatedObject;
}

/// <summary>The behaviors of one element; attaches what is added, detaches what is removed.</summary>
public sealed class BehaviorCollection : FreezableCollection<Behavior>
{
    private DependencyObject owner;

    public BehaviorCollection()
    {
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    internal void Attach(DependencyObject element)
    {
        owner = element;
        foreach (Behavior behavior in this)
            behavior.Attach(element);
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (owner == null)
            return;
        if (e.Action == NotifyCollectionChangedAction.Reset)
            return; // items of a cleared collection are no longer reachable here
        if (e.OldItems != null)
            foreach (Behavior behavior in e.OldItems)
                behavior.Detach();
        if (e.NewItems != null)
            foreach (Behavior behavior in e.NewItems)
                behavior.Attach(owner);
    }

    protected override Freezable CreateInstanceCore() => new BehaviorCollection();
}
