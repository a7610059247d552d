/*
 * Defines an attached boolean property that calls Focus on a UI element when it becomes true.
 * Setting it to false does nothing. WPF runs the callback only when the value changes, so the
 * value must return to false before a new true can focus again.
 */
using System.Windows;

namespace QUANOLIO_RICH.classes.utils {
    public static class FocusExtension {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj) {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value) {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // The cast throws InvalidCastException if the property is set on a DependencyObject
            // that is not a UIElement.
            UIElement uie = (UIElement)d;
            if ((bool)e.NewValue) {
                uie.Focus();
            }
        }
    }
}
