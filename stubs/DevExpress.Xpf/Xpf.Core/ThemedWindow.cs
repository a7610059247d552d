// Stand-in for DevExpress.Xpf.Core (not the maker's code): the themed window and button are the
// plain WPF Window and Button; ThemeManager only records the theme name.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core;

public class ThemedWindow : Window
{
}

public class SimpleButton : Button
{
}

public static class ThemeManager
{
    public static readonly DependencyProperty ThemeNameProperty =
        DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static string GetThemeName(DependencyObject obj) => (string)obj.GetValue(ThemeNameProperty);

    public static void SetThemeName(DependencyObject obj, string value) => obj.SetValue(ThemeNameProperty, value);
}
