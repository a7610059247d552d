/*
 * Converts annotation colours between their text form and PDFTron ColorPt values, writes ink
 * strokes as text and measures text with WPF. FormatColorPt writes the "{r g b a}" form that
 * ParseStringToColor reads, so a formatted colour parses back to the same three channels. The
 * other two methods stand alone, and no state is shared.
 */
using LibData.Tools;
using pdftron.PDF;
using pdftron.PDF.Annots;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;

namespace LibData.classes.tools
{
    public class AnnotationUtils
    {
        public static ColorPt ParseStringToColor(string c)
        {
            // The default Color has every channel and alpha at zero, which no listed colour has,
            // so an unchanged value marks an unknown name.
            Color color = new Color();
            switch (c)
            {
                case "yellow":
                    color = System.Windows.Media.Colors.Yellow;
                    break;

                case "red":
                    color = System.Windows.Media.Colors.Red;
                    break;

                case "blue":
                    color = System.Windows.Media.Colors.Blue;
                    break;

                case "black":
                    color = System.Windows.Media.Colors.Black;
                    break;

                case "green":
                    color = System.Windows.Media.Colors.LawnGreen;
                    break;

                case "pink":
                    color = System.Windows.Media.Colors.Pink;
                    break;
            }

            // wird die Farbe gefunden?
            if (color != new Color())
                return new ColorPt(color.ScR, color.ScG, color.ScB);

            // The alpha group must be present but is ignored, and numbers are read with the
            // invariant culture. Anything that does not match gives dark grey.
            Match m = Regex.Match(c, @"{([\d.]+) ([\d.]+) ([\d.]+) ([\d.]+)}");
            if (m.Success)
                return new ColorPt(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture.NumberFormat)
                                 , double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture.NumberFormat)
                                 , double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture.NumberFormat));

            // fals nichts gefunden wird ein dunkles grau zurück gegeben
            return new ColorPt(0.2, 0.2, 0.2);
        }

        public static string FormatColorPt(ColorPt colorPt)
        {
            // Alpha is always written as 1, and the channels get six decimals. A decimal comma
            // from the current culture becomes a dot, so red gives "{1.000000 0.000000 0.000000
            // 1}".
            return string.Format("{{{0:F6} {1:F6} {2:F6} {3}}}", colorPt.Get(0), colorPt.Get(1), colorPt.Get(2), 1).Replace(',', '.');
        }

        /// <summary>
        /// Each path becomes a brace group of two-decimal "{x y}" pairs, so points (10, 20) and
        /// (30.5, 40) give "{{10.00 20.00}{30.50 40.00}}". An ink with no paths gives an empty
        /// string, and an empty path gives "{}".
        /// </summary>
        public static string ParsePointsToString(Ink ia)
        {
            var newPoints = new List<List<Point>>();

            for (var a = 0; a <= ia.GetPathCount() - 1; a++)
            {
                newPoints.Add(new List<Point>());

                for (var i = 0; i <= ia.GetPointCount(a) - 1; i++)
                {
                    newPoints[a].Add(ia.GetPoint(a, i));
                }
            }

            // Umbauen in einen String
            string points = "";

            foreach (List<Point> subPoints in newPoints)
            {
                string tmpPoints = "";
                foreach (Point subPoint in subPoints)
                {
                    tmpPoints += "{";
                    tmpPoints += string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:f} {1:f}", subPoint.x, subPoint.y);
                    tmpPoints += "}";
                }
                points += "{" + tmpPoints + "}";
            }

            return points;
        }

        /// <summary>
        /// Measures the untrimmed text with FormattedText and returns its width and height in
        /// device-independent units. dpi is passed as the pixels-per-DIP argument.
        /// </summary>
        public static Tuple<double, double> CalcAnnotSize(string text, System.Windows.FlowDirection flow, Typeface typeface, double fontsize, SolidColorBrush brush, double dpi)
        {
            var ft = new FormattedText(text, CultureInfo.CurrentCulture, flow, typeface, fontsize, brush, new NumberSubstitution(), dpi)
            {
                Trimming = System.Windows.TextTrimming.None
            };

            return new Tuple<double, double>(ft.Width, ft.Height);
        }
    }
}
