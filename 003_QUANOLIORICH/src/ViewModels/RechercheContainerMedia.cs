/*
 * Search hit for a Media item linked to a Termin. Its caption combines document type and number,
 * the Gremium and the Termin start. Its commands send an OpenNewTabMessage through the messenger
 * to open the document, the TagesordnungView for the Termin, or a VorgangView in a new tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Views;

namespace QUANOLIO_RICH.ViewModels;

public partial class RechercheContainerMedia : RechercheContainerBase
{
	private readonly Media media;

	private readonly Termin termin;

	private readonly IMediaCommands mediaCommands;

	/// <summary>
	/// Doktyp "S" shows the localized anlagen header in place of Kurzname and Nummer.
	/// </summary>
	private string MediaDescription => media.Doktyp != "S"
		? media.Kurzname + " " + media.Nummer 
		: strings.GetString("tops.header.anlagen");

	/// <summary>
	/// Beginn is written as dd.MM.yyyy HH:mm followed by the literal word Uhr.
	/// </summary>
	public override string Description => $"{MediaDescription} - {termin.Gremium} - {termin.Beginn:dd.MM.yyyy HH:mm 'Uhr'}";

	public override string Betreff => media.Betreff;

	public bool HasVorgang => media.Doktyp is "T" or "B" or "T";

	public RechercheContainerMedia(Media media, Termin termin, string volltext, bool exact, List<string> terms, IServiceProvider services) : base(volltext, exact, terms, services)
	{
		this.media = media;
		this.termin = termin;
		mediaCommands = services.GetRequiredService<IMediaCommands>();
	}

	/// <summary>
	/// Sends the Media together with a materialized copy of the terms to the opened DokumentView.
	/// </summary>
	[RelayCommand]
	private void OpenDokument() => 
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(DokumentView), new Tuple<Media, List<string>>(media, Terms.ToList()), $"Media id={media.Id} typ={media.Typ}")));

	[RelayCommand]
	private void OpenTermin() => 
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), termin.Id, $"terminId={termin.Id}")));

	[RelayCommand]
	private void OpenVorgang()
	{
		string title;
		Dictionary<string, int> param = [];

		// Doktyp "T" opens the view by idtop and "B" by idsitzung, both taken from Idherkunft. Any
		// other type returns without sending anything.
		if (media.Doktyp == "T")
		{
			title = $"vorgang idtop={media.Idherkunft}";
			param.Add("idtop", media.Idherkunft);
		}
		else if (media.Doktyp is "B" or "T")
		{
			title = $"top idsitzung={media.Idherkunft}";
			param.Add("idsitzung", media.Idherkunft);
		}
		else
		{
			return;
		}

		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView), param, title)));
	}
}
