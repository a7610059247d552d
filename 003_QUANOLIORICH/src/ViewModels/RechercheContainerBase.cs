/*
 * Base for one search hit: it holds the searched text, the search terms with '*' stripped and the
 * exact flag, and from them builds the HighlightMode and a one-line excerpt around the earliest
 * term match. Subclasses supply Description and Betreff, and use the strings, settings and
 * messenger services that the constructor resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels;

public abstract partial class RechercheContainerBase : ObservableObject, ISearchResultInfo
{
	protected readonly IStringsProvider strings;

	protected readonly IUserSettingsProvider userSettings;

	protected readonly IMessenger messenger;

	public string Volltext { get; private set; }

	public abstract string Description { get; }

	public abstract string Betreff { get; }

	public IEnumerable<string> Terms { get; }

	/// <summary>
	/// Cache for Ambient: it is built on the first read and rebuilt only while it is still empty.
	/// </summary>
	private string excerpt = string.Empty;
	public string Ambient
	{
		get
		{
			const int ExcerptLength = 500;
			if (excerpt == string.Empty && Volltext != null)
			{
				var foundPos = -1;
				int termPos = 0;
				// Keeps the smallest match index over all terms. A term with no match leaves
				// foundPos as it is, and if no term matches, foundPos stays -1.
				foreach (string term in Terms)
				{
					Match match = RechercheViewModel.CreateRegex(term, exact).Match(Volltext);
					termPos = match.Success ? match.Index : -1;
					if (foundPos == -1 || termPos < foundPos)
					{
						if (termPos > -1)
							foundPos = termPos;
					}
				}

				// Start vor dem ersten Suchbegriff 250 Zeichen zurück, spätestens aber am Anfang vom Text
				termPos = Math.Max(Volltext[..Math.Max(foundPos - Convert.ToInt32(ExcerptLength * 0.5), 0)].LastIndexOf(' '), 0);
				// Example: a first match at 1000 keeps the text up to 750, and the last space
				// there, say at 742, becomes the start. No match, or a match before 250, gives 0
				// and the whole text.
				if (termPos > 0)
				{
					excerpt = "[...] " + Volltext[termPos..];
				}
				else
				{
					excerpt = Volltext;
				}

				// Snippet nach Länge schneiden
				if (excerpt.Length > ExcerptLength)
				{
					// Cuts at the first space found from character 500 of the excerpt onward.
					var s = excerpt.Substring(ExcerptLength);
					var k = s.IndexOf(' ');
					excerpt = excerpt[..(k + 500)] + " [...]";
				}

				// Line breaks become spaces and lone carriage returns are dropped, so the excerpt
				// fits on one line.
				excerpt = excerpt.Replace("\r\n", " ");
				excerpt = excerpt.Replace("\r", "");
				excerpt = excerpt.Replace("\n", " ");
			}
			return excerpt;
		}
	}

	public HighlightMode HighlightMode
	{
		get
		{
			if (exact)
				return HighlightMode.Exact;
			else
				return HighlightMode.WholeWord;
		}
	}

	private readonly bool exact;

	protected RechercheContainerBase(string volltext, bool exact, List<string> terms, IServiceProvider services)
	{
		strings = services.GetRequiredService<IStringsProvider>();
		userSettings = services.GetRequiredService<IUserSettingsProvider>();
		messenger = services.GetRequiredService<IMessenger>();
		Volltext = volltext;
		this.exact = exact;
		// This is deferred LINQ, so the trimming runs over the caller's list each time Terms is
		// enumerated.
		Terms = terms.Select(s => s.Trim('*'));
	}

}
