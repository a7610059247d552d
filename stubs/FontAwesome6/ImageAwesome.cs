// Stand-in for the FontAwesome6 WPF icon library (not the maker's code): ImageAwesome is a
// plain WPF control holding the Icon dependency property so XAML and bindings work; it draws
// nothing (no icon glyphs are available here).
using System.Windows;
using System.Windows.Controls;

namespace FontAwesome6.Fonts
{
    public class ImageAwesome : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(EFontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(EFontAwesomeIcon.None));

        public EFontAwesomeIcon Icon
        {
            get => (EFontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
