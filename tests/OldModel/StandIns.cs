// Compile-only stand-ins for the WPF types the older model (001 DAO, AnnotationUtils) names; the
// old-database import never reaches them.
namespace System.Windows
{
    public enum FlowDirection { LeftToRight }
    public enum TextTrimming { None }
}

namespace System.Windows.Media
{
    public class ImageSource;
    public class Typeface;
    public class SolidColorBrush;
    public class NumberSubstitution;
    public static class Brushes;

    /// <summary>
    /// == and != fall back to ValueType's field-by-field equality, so two colors are equal exactly
    /// when ScR, ScG and ScB match.
    /// </summary>
    public struct Color
    {
        public float ScR, ScG, ScB;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override bool Equals(object obj) => base.Equals(obj);
        public override int GetHashCode() => base.GetHashCode();
    }

    public static class Colors
    {
        /// <summary>
        /// These fields are never assigned, so each holds the default all-zero Color and all of
        /// them compare equal to each other.
        /// </summary>
        public static Color Yellow, Red, Blue, Black, LawnGreen, Pink;
    }

    public class FormattedText(string text, Globalization.CultureInfo culture, FlowDirection flow, Typeface typeface, double size, SolidColorBrush brush, NumberSubstitution substitution, double dpi)
    {
        public TextTrimming Trimming { get; set; }
        /// <summary>
        /// Measurements are always 0 whatever text, font or size was passed in.
        /// </summary>
        public double Width => 0;
        public double Height => 0;
    }
}
