// Stand-in for DevExpress.Mvvm.UI (not the maker's code): a service is a behavior on a view; while
// attached it is registered for the view's DataContext, which is what POCO GetService<T> reads.
using System.Windows;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI;

public abstract class ServiceBase : Behavior<FrameworkElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.DataContextChanged += OnAssociatedObjectDataContextChanged;
        ViewModelServiceRegistry.Register(this, AssociatedObject.DataContext);
    }

    protected override void OnDetaching()
    {
        AssociatedObject.DataContextChanged -= OnAssociatedObjectDataContextChanged;
        ViewModelServiceRegistry.Unregister(this);
        base.OnDetaching();
    }

    private void OnAssociatedObjectDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        => ViewModelServiceRegistry.Register(this, e.NewValue);
}
