/*
 * Search hit for a NewsItem whose Inhalt is the searched text. The caption shows the date, the
 * category names and an archive marker. OpenNews asks for a NewsDetailView tab through the
 * messenger.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Views;

namespace QUANOLIO_RICH.ViewModels;

public partial class RechercheContainerNewsDownloads : RechercheContainerBase   
{
	private readonly NewsItem newsItem;

	private const int MAX_DESCRIPTION_LENGTH = 200;

	public override string Description
	{
		get
		{
			// Uses Geaendertam, or Erstelltam when that is missing. IdStatus 9 appends the
			// localized Archiv label in brackets.
			string date = (newsItem.Geaendertam ?? newsItem.Erstelltam).ToString("dd.MM.yyyy");
			var grey = newsItem.IdStatus == 9 ? "(" + strings.GetString("Archiv") + ")" : string.Empty;
			var s = $"{date} - {string.Join(", ", newsItem.Kategorien.Select(k => k.Bezeichnung))} {grey}";
			// Longer captions are cut to 200 characters, trimmed, and end with "...".
			if (s.Length > MAX_DESCRIPTION_LENGTH)
			{
				s = s.Substring(0, MAX_DESCRIPTION_LENGTH).Trim() + "...";
			}
			return s;
		}
	}

	public override string Betreff => newsItem.Betreff;

	/// <summary>
	/// Matches any escaped term as plain text, ignoring case and without looking at the exact flag.
	/// With no terms the pattern is "()", which matches any text.
	/// </summary>
	public bool TermsMatchInhalt => new Regex("(" + string.Join("|", Terms.Select(t => Regex.Escape(t))) + ")", RegexOptions.IgnoreCase | RegexOptions.Multiline).IsMatch(Volltext);

	public RechercheContainerNewsDownloads(NewsItem newsItem, bool exact, System.Collections.Generic.List<string> terms, IServiceProvider services) : base(newsItem.Inhalt, exact, terms, services)
	{
		this.newsItem = newsItem;
	}

	[RelayCommand]
	public void OpenNews()
	{
		// Fuege neue News Seite als Tab hinzu
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(NewsDetailView), newsItem.Id, $"News id={newsItem.Id}")));
	}
}
