// Stand-in for DevExpress.Xpf.Core (not the maker's code): a WPF TabControl that reports changes
// of its items and of the selected tab, and tab items with a close button bound to CloseCommand.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Utils;

namespace DevExpress.Xpf.Core;

public class TabControlSelectionChangedEventArgs : EventArgs
{
    public TabControlSelectionChangedEventArgs(object oldSelectedItem, object newSelectedItem)
    {
        OldSelectedItem = oldSelectedItem;
        NewSelectedItem = newSelectedItem;
    }

    public object OldSelectedItem { get; }

    public object NewSelectedItem { get; }
}

public class DXTabControl : TabControl
{
    /// <summary>Raised after the Items collection changed.</summary>
    public event NotifyCollectionChangedEventHandler ItemsChanged;

    /// <summary>Raised after the selected tab changed; either side may be null.</summary>
    public new event EventHandler<TabControlSelectionChangedEventArgs> SelectionChanged;

    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
        ItemsChanged?.Invoke(this, e);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
        object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
        // DevExpress's own selection arguments also carry the old and new selected indexes. This
        // stub passes only the first removed item and the first added item, each of which may be
        // null.
        SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(oldItem, newItem));
    }
}

public class DXTabItem : TabItem
{
    public static readonly DependencyProperty CloseCommandProperty =
        DependencyProperty.Register(nameof(CloseCommand), typeof(ICommand), typeof(DXTabItem), new PropertyMetadata(null));

    public static readonly DependencyProperty CloseCommandParameterProperty =
        DependencyProperty.Register(nameof(CloseCommandParameter), typeof(object), typeof(DXTabItem), new PropertyMetadata(null));

    public static readonly DependencyProperty AllowHideProperty =
        DependencyProperty.Register(nameof(AllowHide), typeof(DefaultBoolean), typeof(DXTabItem), new PropertyMetadata(DefaultBoolean.True));

    public DXTabItem()
    {
        HeaderTemplate = CreateHeaderTemplate();
    }

    /// <summary>Run by the header's close button.</summary>
    public ICommand CloseCommand
    {
        get => (ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public object CloseCommandParameter
    {
        get => GetValue(CloseCommandParameterProperty);
        set => SetValue(CloseCommandParameterProperty, value);
    }

    /// <summary>False hides the close button.</summary>
    public DefaultBoolean AllowHide
    {
        get => (DefaultBoolean)GetValue(AllowHideProperty);
        set => SetValue(AllowHideProperty, value);
    }

    // Header (which may itself be an element) followed by a close button.
    private static DataTemplate CreateHeaderTemplate()
    {
        RelativeSource item = new(RelativeSourceMode.FindAncestor, typeof(DXTabItem), 1);

        var panel = new FrameworkElementFactory(typeof(DockPanel));

        var button = new FrameworkElementFactory(typeof(Button));
        button.SetValue(DockPanel.DockProperty, Dock.Right);
        button.SetValue(ContentControl.ContentProperty, "\u00D7");
        button.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
        button.SetValue(Control.PaddingProperty, new Thickness(4, 0, 4, 0));
        button.SetValue(Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
        button.SetValue(Control.BorderThicknessProperty, new Thickness(0));
        button.SetBinding(Button.CommandProperty, new Binding(nameof(CloseCommand)) { RelativeSource = item });
        button.SetBinding(Button.CommandParameterProperty, new Binding(nameof(CloseCommandParameter)) { RelativeSource = item });
        button.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(AllowHide)) { RelativeSource = item, Converter = new AllowHideToVisibility() });
        panel.AppendChild(button);

        var header = new FrameworkElementFactory(typeof(ContentPresenter));
        header.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        header.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Header)) { RelativeSource = item });
        panel.AppendChild(header);

        return new DataTemplate { VisualTree = panel };
    }

    private sealed class AllowHideToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DefaultBoolean.False ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
