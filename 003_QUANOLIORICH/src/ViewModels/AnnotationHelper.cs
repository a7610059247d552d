/*
 * Converts between DevExpress PDF annotation types and the compact brace-delimited strings that
 * store them. The Create methods parse strings into quadrilaterals, colors, rectangles and ink
 * strokes. The Format methods write quads, inks and colors back in the shapes the matching regexes
 * accept. The methods share no state, and each GeneratedRegex is used only by its own parse
 * method.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Pdf;

namespace QUANOLIO_RICH.ViewModels;

public static partial class AnnotationHelper
{
    /// <summary>
    /// Parses every {{x:y}{width:height}} group in rects into an axis-aligned quadrilateral,
    /// skipping any text between groups; no match gives an empty list. Example: {{10:20}{30:5}}
    /// yields corners (10,20), (40,20), (10,25) and (40,25).
    /// </summary>
    public static List<PdfQuadrilateral> CreatePdfQuadrilateral(string rects)
    {
        List<PdfQuadrilateral> quads = [];
        for (var match = RectRegex().Match(rects); match.Success; match = match.NextMatch())
        {
            double x = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture.NumberFormat);
            double y = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture.NumberFormat);
            double width = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture.NumberFormat);
            double height = double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture.NumberFormat);
            
            var p1 = new PdfPoint(x, y); // Bottom-left
            var p2 = new PdfPoint(x + width, y); // Bottom-right
            var p3 = new PdfPoint(x, y + height); // Top-left
            var p4 = new PdfPoint(x + width, y + height); // Top-right
            // Points go in top-left, top-right, bottom-left, bottom-right order; FormatPdfQuads
            // reads back corners by X+Y, not by position.
            quads.Add(new PdfQuadrilateral(p3, p4, p1, p2));
        }
        
        return quads;
    }
    
    /// <summary>
    /// Each group allows digits, dots and minus signs, so negative coordinates match; a group the
    /// regex accepts but double.Parse rejects, like 1-2, throws FormatException.
    /// </summary>
    [GeneratedRegex(@"\{\{([\d-.]+):([\d-.]+)\}\{([\d-.]+):([\d-.]+)\}\}")]
    private static partial Regex RectRegex();

    /// <summary>
    /// A string containing {r g b a} anywhere is read as RGB, and the fourth number is matched but
    /// ignored; otherwise exact lowercase names map to WPF colors, and anything else becomes dark
    /// gray 0.2.
    /// </summary>
    public static PdfRGBColor CreatePdfRGBColor(string color)
    {
        var colorRegexMatch = ColorRegex().Match(color);
        if (colorRegexMatch.Success)
        {
            return new PdfRGBColor(
                double.Parse(colorRegexMatch.Groups[1].Value, CultureInfo.InvariantCulture.NumberFormat),
                double.Parse(colorRegexMatch.Groups[2].Value, CultureInfo.InvariantCulture.NumberFormat),
                double.Parse(colorRegexMatch.Groups[3].Value, CultureInfo.InvariantCulture.NumberFormat));
        }
        
        // ScR, ScG and ScB are the scRGB float components of each WPF color; green uses LawnGreen.
        return color switch
        {
            "yellow" => new PdfRGBColor(System.Windows.Media.Colors.Yellow.ScR, System.Windows.Media.Colors.Yellow.ScG, System.Windows.Media.Colors.Yellow.ScB),
            "red" => new PdfRGBColor(System.Windows.Media.Colors.Red.ScR, System.Windows.Media.Colors.Red.ScG, System.Windows.Media.Colors.Red.ScB),
            "blue" => new PdfRGBColor(System.Windows.Media.Colors.Blue.ScR, System.Windows.Media.Colors.Blue.ScG, System.Windows.Media.Colors.Blue.ScB),
            "black" => new PdfRGBColor(System.Windows.Media.Colors.Black.ScR, System.Windows.Media.Colors.Black.ScG, System.Windows.Media.Colors.Black.ScB),
            "green" => new PdfRGBColor(System.Windows.Media.Colors.LawnGreen.ScR, System.Windows.Media.Colors.LawnGreen.ScG, System.Windows.Media.Colors.LawnGreen.ScB),
            "pink" => new PdfRGBColor(System.Windows.Media.Colors.Pink.ScR, System.Windows.Media.Colors.Pink.ScG, System.Windows.Media.Colors.Pink.ScB),
            _ => new PdfRGBColor(0.2, 0.2, 0.2),
        };
    }

    /// <summary>
    /// Four space-separated numbers without minus signs, the shape FormatColorPt writes; a negative
    /// value fails the match and falls through to the name lookup.
    /// </summary>
    [GeneratedRegex(@"\{([\d.]+) ([\d.]+) ([\d.]+) ([\d.]+)\}")]
    private static partial Regex ColorRegex();

    public static PdfRectangle CreatePdfRectangle(string llxString, string llyString, string urxString, string uryString)
    {
        double llx = double.Parse(llxString, CultureInfo.InvariantCulture.NumberFormat);
        double lly = double.Parse(llyString, CultureInfo.InvariantCulture.NumberFormat);
        double urx = double.Parse(urxString, CultureInfo.InvariantCulture.NumberFormat);
        double ury = double.Parse(uryString, CultureInfo.InvariantCulture.NumberFormat);
        
        // Each coordinate pair is ordered so lower-left holds the minimums whatever order the
        // corners came in, e.g. (50, 80, 10, 20) becomes (10, 20, 50, 80).
        return new PdfRectangle(llx < urx? llx : urx, lly < ury? lly : ury, llx > urx? llx : urx, lly > ury? lly : ury);
    }

    /// <summary>
    /// Each outer group of {x y} pairs becomes one stroke, with its points in order; PointsRegex
    /// runs on only that stroke's matched text, so points never leak between strokes.
    /// </summary>
    public static IList<IList<PdfPoint>> CreatePdfInks(string lines)
    {
        List<IList<PdfPoint>> inkList = [];
        for (var match = InksRegex().Match(lines); match.Success; match = match.NextMatch())
        {
            var match2 = PointsRegex().Match(match.Value);
            List<PdfPoint> inkListInside = [];
            for (; match2.Success; match2 = match2.NextMatch())
            {
                double x = double.Parse(match2.Groups[1].Value, CultureInfo.InvariantCulture.NumberFormat);
                double y = double.Parse(match2.Groups[2].Value, CultureInfo.InvariantCulture.NumberFormat);
                inkListInside.Add(new PdfPoint(x, y));
            }
            inkList.Add(inkListInside);
        }
        
        return inkList;
    }

    #region Format
    /// <summary>
    /// Writes {{x:y}{dx:dy}} per quad, concatenated, which is the shape RectRegex parses;
    /// {{10:20}{30:5}} round-trips as {{10.000000:20.000000}{30.000000:5.000000}}, and an empty
    /// list gives {}.
    /// </summary>
    public static string FormatPdfQuads(IList<PdfQuadrilateral> quads)
    {
        return $"{{{string.Join("}{", quads.Select(q =>
                {
                    // Find the lowest and the highest points in the quadrilateral
                    PdfPoint[] vertices = [q.P1, q.P2, q.P3, q.P4];
                    var lowest = vertices.MinBy(p => p.X + p.Y);
                    var highest = vertices.MaxBy(p => p.X + p.Y);

                    // Format as {x:y}{dx:dy}
                    var x = lowest.X.ToString("F6", CultureInfo.InvariantCulture.NumberFormat);
                    var y = lowest.Y.ToString("F6", CultureInfo.InvariantCulture.NumberFormat);
                    var dx = (highest.X - lowest.X).ToString("F6", CultureInfo.InvariantCulture.NumberFormat);
                    var dy = (highest.Y - lowest.Y).ToString("F6", CultureInfo.InvariantCulture.NumberFormat);
                    return $"{{{x}:{y}}}{{{dx}:{dy}}}";
                }))}}}";
    }
    
    /// <summary>
    /// Each ink's {x y} points are concatenated inside one pair of braces, e.g. (1,2),(3,4) gives
    /// {{1.000000 2.000000}{3.000000 4.000000}}, which InksRegex matches.
    /// </summary>
    public static string FormatInks(IList<PdfPoint[]> inks)
    {
        return $"{{{string.Join("}{", inks.Select(i => string.Join("",
        i.Select(ink => $"{{{ink.X.ToString("F6", CultureInfo.InvariantCulture.NumberFormat)} {ink.Y.ToString("F6", CultureInfo.InvariantCulture.NumberFormat)}}}"))))}}}";
    }
    
    public static string FormatColorPt(PdfRGBColor rgbColor)
    {
        // F6 follows the current culture, so commas are replaced with dots to keep the {r g b 1}
        // form ColorRegex reads; alpha is always written as 1.
        return $"{{{rgbColor.R:F6} {rgbColor.G:F6} {rgbColor.B:F6} {1}}}".Replace(',', '.');
    }

    [GeneratedRegex(@"\{([\d.]+) ([\d.]+)\}")]
    private static partial Regex PointsRegex();

    /// <summary>
    /// The pairs allow no minus sign, so one negative coordinate keeps its whole stroke from being
    /// read.
    /// </summary>
    [GeneratedRegex(@"\{(\{[\d.]+ [\d.]+\})+\}")]
    private static partial Regex InksRegex();
    #endregion
}
