/*
 * Turns a search result container into a TextBlock in which each match of its search terms inside
 * VolltextAuszug is shown in bold dark red. All terms are joined into one case-insensitive regex.
 * Matches are then walked in order, and the text between them is added as plain inlines.
 */
using LibData.Tools;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace QUANOLIO_RICH.Converters
{
    public class HiliteTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {   
            // Any other value gives null, so the binding shows nothing.
            if (!(value is UserControl_Recherche.RechercheContainer))
            {
                return null;
            }
            UserControl_Recherche.RechercheContainer rc = (UserControl_Recherche.RechercheContainer)value;
            // With no terms, or an empty first term, the raw string is returned instead of a
            // TextBlock.
            if (!rc.Terms.Any() || rc.Terms[0].Length == 0)
            {
                return rc.VolltextAuszug;
            }
            var str = rc.VolltextAuszug;
            string expresstion = string.Join("|", rc.Terms.Select(t =>
            {
                // Example: with Exact false, "*haus" becomes \b\p{L}*haus\p{L}*, which matches
                // "Rathaus" or "Hausbau". With Exact true, "haus" becomes \bhaus\b and matches
                // only the whole word.
                string res = @"\b";
                if (t.StartsWith("*") && !rc.Exact)
                {
                    res += @"\p{L}*";
                }

                // All asterisks are stripped before escaping, so only a leading one widens the
                // match and any others are simply dropped.
                res += Regex.Escape(t.Replace("*", ""));
                if (!rc.Exact)
                {
                    res += @"\p{L}*";
                }
                else
                {
                    res += @"\b";
                }

                return res;
            }));
            var r = new Regex(expresstion, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var match = r.Match(str);
            var txtblock = new TextBlock();
            // from marks the end of the previous match, so the unmatched gap before each match
            // stays plain text.
            var from = 0;
            while (match.Success)
            {
                if (match.Index > from)
                {
                    txtblock.Inlines.Add(str.Substring(from, match.Index - from));
                }
                var run = new Run(str.Substring(match.Index, match.Length));
                run.Foreground = Utils.GetBrush("#FFBB0000");
                run.FontWeight = System.Windows.FontWeights.Bold;
                txtblock.Inlines.Add(run);

                from = match.Index + match.Length;
                match = match.NextMatch();
            }
            // Adds the text after the last match, or the whole string when nothing matched.
            if (from < str.Length)
            {
                txtblock.Inlines.Add(str.Substring(from));
            }

            txtblock.TextWrapping = System.Windows.TextWrapping.Wrap;
            return txtblock;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
