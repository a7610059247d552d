/*
 * Turns a search result's ambient text into a wrapping TextBlock, with each regex match of the
 * search terms shown as a bold red run and the text between matches added as plain inlines. The
 * terms are joined into one case-insensitive alternation whose word boundaries depend on the
 * highlight mode.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Converters;


public class HighlightTextConverter : IValueConverter
{
    #region Methods

    public object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is not ISearchResultInfo res)
            return value!;

        // When every term is empty, the plain ambient string is returned instead of a TextBlock.
        if (res.Terms.All(t => t.Length <= 0))
            return res.Ambient!;

        string text = res.Ambient!;

        string pattern = string.Join("|", res.Terms.Select(t =>
        {
            string s = string.Empty;
            // Partially mode adds no leading \b, so "ell" can match inside "hello".
            if (res.HighlightMode != HighlightMode.Partially)
                s += @"\b";
            // In WholeWord mode, a leading asterisk lets letters come before the term, and the
            // trailing \p{L}* runs on to the end of the word.
            if (t.StartsWith('*') && res.HighlightMode == HighlightMode.WholeWord)
                s += @"\p{L}*";
            s += Regex.Escape(t.Replace("*", ""));
            if (res.HighlightMode == HighlightMode.WholeWord)
                s += @"\p{L}*";
            else if (res.HighlightMode == HighlightMode.Exact)
                s += @"\b";

            return s;
        }));

        TextBlock tb = new TextBlock();
        int lastIdx = 0;
        for (Match match = Regex.Match(text, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline); match.Success; match = match.NextMatch())
        {
            // lastIdx is where the previous match ended, so any gap before this match is added as
            // unhighlighted text.
            if (match.Index > lastIdx)
                tb.Inlines.Add(text.Substring(lastIdx, match.Index - lastIdx));
            Run match_run = new(text.Substring(match.Index, match.Length))
            {
                Foreground = Brushes.Red,
                FontWeight = FontWeights.Bold
            };
            tb.Inlines.Add(match_run);
            lastIdx = match.Index + match.Length;
        }

        // Adds the text after the final match, or all of it when nothing matched.
        if (lastIdx < text.Length)
            tb.Inlines.Add(text.Substring(lastIdx));

        tb.TextWrapping = TextWrapping.Wrap;
        return tb;
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        => value!;

    #endregion
}
