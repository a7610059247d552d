// Stand-in for the FontAwesome6 WPF icon library (not the maker's code): ImageAwesome is a
// plain WPF control holding the Icon and PrimaryColor dependency properties so XAML and
// bindings work; it draws nothing (no icon glyphs are available here).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FontAwesome6.Fonts
{
    public class ImageAwesome : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(EFontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(EFontAwesomeIcon.None));

        public static readonly DependencyProperty PrimaryColorProperty = DependencyProperty.Register(
            nameof(PrimaryColor), typeof(Brush), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(Brushes.Black));

        public EFontAwesomeIcon Icon
        {
            get => (EFontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Brush PrimaryColor
        {
            get => (Brush)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }
    }
}
