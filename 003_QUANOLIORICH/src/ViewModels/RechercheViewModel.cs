/*
 * Builds one case-insensitive regex for each space-separated word of the search term and joins
 * them with LinqKit into an AND predicate for each entity type, so a hit must match every word.
 * The committee ticks become a second predicate, which is passed only to the queries for
 * documents, attachments and meeting notes. Search clears the four result collections and then
 * awaits the provider queries group by group. It fills Dokumente, Anlagen, News and Notizen in
 * that order and wraps each hit in a container that gets the raw words and the exact flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LinqKit;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// Full-text search over documents, attachments, news downloads and notes. Every word of the
/// search term must occur; the ticked committees filter the hits that belong to a meeting.
/// </summary>
public partial class RechercheViewModel : ObservableObject
{
	/// <summary>
	/// Kept only to hand on to each result container.
	/// </summary>
	private readonly IServiceProvider services;

	private readonly IRechercheProvider rechercheProvider;

	[ObservableProperty]
	private string searchTerm = string.Empty;

	[ObservableProperty]
	private bool exact;

	[ObservableProperty]
	private bool favoritesOnly;

	public ObservableCollection<RechercheGremiumContainer> Gremien { get; } = [];

	public ObservableCollection<RechercheContainerMedia> Dokumente { get; } = [];

	public ObservableCollection<RechercheContainerMedia> Anlagen { get; } = [];

	public ObservableCollection<RechercheContainerNewsDownloads> News { get; } = [];

	public ObservableCollection<RechercheContainerBase> Notizen { get; } = [];

	public RechercheViewModel() : this(App.ServiceProvider) { }

	public RechercheViewModel(IServiceProvider services)
	{
		this.services = services;
		rechercheProvider = services.GetRequiredService<IRechercheProvider>();
		// The committee list is filled once, here; a later search on this instance uses the same
		// committees.
		foreach (Gremium gremium in services.GetRequiredService<IGremienProvider>().GetGremienWithTermine())
		{
			Gremien.Add(new RechercheGremiumContainer(gremium.Id, gremium.Bezeichnung));
		}
	}

	/// <summary>
	/// Exact matches the whole word; otherwise the term may go on ("Haus" finds "Hausordnung"), and
	/// a leading '*' lets letters precede it ("*haus" finds "Rathaus").
	/// </summary>
	public static Regex CreateRegex(string term, bool exact)
	{
		// Worked example: "*haus" with exact false gives \b\p{L}*haus\p{L}*, and with exact true
		// gives \bhaus\b. Every '*' in the term is removed, not only a leading one, and
		// Regex.Escape runs after that so the other characters match literally.
		string pattern = @"\b";
		if (term.StartsWith('*') && !exact)
			pattern += @"\p{L}*";
		pattern += Regex.Escape(term.Replace("*", ""));
		pattern += exact ? @"\b" : @"\p{L}*";
		return new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
	}

	private static ExpressionStarter<T> TermsExpression<T>(IEnumerable<Regex> regexes, Func<T, Regex, bool> isMatch)
	{
		// Starting from true means an empty regex list matches everything; each And narrows the
		// starter in place, so its return value need not be kept.
		ExpressionStarter<T> expression = PredicateBuilder.New<T>(true);
		foreach (Regex regex in regexes)
		{
			// foreach gives each iteration its own regex variable, so every clause captures a
			// different word.
			expression.And(x => isMatch(x, regex));
		}
		return expression;
	}

	[RelayCommand]
	private async Task Search()
	{
		// Cleared before the empty-term check, so searching for nothing empties all lists.
		Dokumente.Clear();
		Anlagen.Clear();
		News.Clear();
		Notizen.Clear();

		// Only spaces separate words, and repeated spaces give no empty words: "  rat  haus "
		// becomes ["rat", "haus"].
		List<string> terms = [.. SearchTerm.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)];
		if (terms.Count == 0)
			return;

		// Read once so every regex and container of this run uses the same setting, even if the
		// checkbox changes during the awaits.
		bool exact = Exact;
		List<Regex> regexes = [.. terms.Select(t => CreateRegex(t, exact))];

		// With every committee ticked no filter is set, so meetings without a committee stay in.
		ExpressionStarter<MediaTerminVolltext> mediaFilter = PredicateBuilder.New<MediaTerminVolltext>(true);
		ExpressionStarter<AnnotationTopTermin> annotationFilter = PredicateBuilder.New<AnnotationTopTermin>(true);
		// If no committee is ticked, the array below is empty and no meeting-bound document or
		// note can match; a meeting whose Idgremium is null is dropped whenever any committee is
		// unticked.
		if (Gremien.Any(g => !g.Selected))
		{
			int?[] idGremien = [.. Gremien.Where(g => g.Selected).Select(g => (int?)g.Id)];
			mediaFilter.And(mtv => idGremien.Contains(mtv.Termin.Idgremium));
			annotationFilter.And(att => idGremien.Contains(att.Termin.Idgremium));
		}

		var mediaTerms = TermsExpression<MediaTerminVolltext>(regexes, (mtv, r) => r.IsMatch(mtv.Volltextindex.Volltext));
		// Each word may match a different field: one word in the subject and another in the
		// attached full text still count as a hit.
		var newsTerms = TermsExpression<NewsVolltext>(regexes, (nv, r) => r.IsMatch(nv.News.Inhalt) || r.IsMatch(nv.News.Betreff) || (nv.Volltextindex != null && r.IsMatch(nv.Volltextindex.Volltext)));
		var annotationMediaTerms = TermsExpression<AnnotationMedia>(regexes, (am, r) => r.IsMatch(am.Annotation.Notiz ?? string.Empty));
		var annotationTerms = TermsExpression<AnnotationTopTermin>(regexes, (att, r) => r.IsMatch(att.Annotation.Notiz));
		var messageTerms = TermsExpression<MessageChannel>(regexes, (mc, r) => r.IsMatch(mc.Message.Text ?? string.Empty));
		bool favorites = FavoritesOnly;

		// The four document queries run concurrently; their results are merged and sorted newest
		// meeting first.
		var documents = await Task.WhenAll(
			rechercheProvider.GetDocumentsE(mediaTerms, mediaFilter),
			rechercheProvider.GetDocumentsN(mediaTerms, mediaFilter),
			rechercheProvider.GetDocumentsT(mediaTerms, mediaFilter, favorites),
			rechercheProvider.GetDocumentsB(mediaTerms, mediaFilter, favorites));
		foreach (MediaTerminVolltext mtv in documents.SelectMany(d => d).OrderByDescending(d => d.Termin.Beginn))
			Dokumente.Add(new RechercheContainerMedia(mtv.Media, mtv.Termin, mtv.Volltextindex.Volltext, exact, terms, services));

		var attachments = await Task.WhenAll(
			rechercheProvider.GetAttachmentsT(mediaTerms, mediaFilter, favorites),
			rechercheProvider.GetAttachmentsB(mediaTerms, mediaFilter, favorites),
			rechercheProvider.GetAttachmentsS(mediaTerms, mediaFilter));
		foreach (MediaTerminVolltext mtv in attachments.SelectMany(a => a).OrderByDescending(a => a.Termin.Beginn))
			Anlagen.Add(new RechercheContainerMedia(mtv.Media, mtv.Termin, mtv.Volltextindex.Volltext, exact, terms, services));

		// News, document notes and messages get a match-all filter, so the committee ticks do not
		// restrict them.
		foreach (NewsItem newsItem in await rechercheProvider.GetNewsDownloads(newsTerms, PredicateBuilder.New<NewsItem>(true), favorites))
			News.Add(new RechercheContainerNewsDownloads(newsItem, exact, terms, services));

		// Notes are not sorted: document notes come first, then private, shared and faction
		// meeting notes, then private and shared messages.
		foreach (AnnotationMedia am in await rechercheProvider.GetAnnotationsDokument(annotationMediaTerms, PredicateBuilder.New<AnnotationMedia>(true)))
			Notizen.Add(new RechercheContainerNotizenDokument(am.Annotation, am.Media, exact, terms, services));
		var annotations = await Task.WhenAll(
			rechercheProvider.GetAnnotationsPrivate(annotationTerms, annotationFilter),
			rechercheProvider.GetAnnotationsShared(annotationTerms, annotationFilter),
			rechercheProvider.GetAnnotationsFaction(annotationTerms, annotationFilter));
		foreach (AnnotationTopTermin att in annotations.SelectMany(a => a))
			Notizen.Add(new RechercheContainerNotiz(att, exact, terms, services));
		var messages = await Task.WhenAll(
			rechercheProvider.GetMessagesPrivate(messageTerms, PredicateBuilder.New<MessageChannel>(true)),
			rechercheProvider.GetMessagesShared(messageTerms, PredicateBuilder.New<MessageChannel>(true)));
		foreach (MessageChannel mc in messages.SelectMany(m => m))
			Notizen.Add(new RechercheContainerNotiz(mc, exact, terms, services));
	}
}
