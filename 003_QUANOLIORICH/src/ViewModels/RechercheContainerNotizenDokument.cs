/*
 * Search hit for an Annotation in a Media document, with the note text as the searched text.
 * Description is the document Betreff. Betreff combines a localized annotation type with its date
 * and the document name. OpenDokument hands the Media to the shared OpenSingleMediaCommand.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.ViewModels;

public partial class RechercheContainerNotizenDokument : RechercheContainerBase
{
	private readonly Annotation annotation;

	private readonly Media media;

	private readonly IMediaCommands mediaCommands;

	public override string Description => media.Betreff;

	public override string Betreff
	{
		get { 
			string aTypDateFormat = strings.GetString("RechercheAnnotationTypDatumFormat");
			string annotType = GetAnnotTypeDescription();
			// The date and the document name go in as one argument, so the format gets two values.
			string s = string.Format(aTypDateFormat, annotType, (annotation.Geaendertam ?? annotation.Erstelltam).ToString("g") + " - " + media.Name);
			return s;
		}
	}
	public RechercheContainerNotizenDokument(Annotation annotation, Media media, bool exact, List<string> terms, IServiceProvider services) : base(annotation.Notiz, exact, terms, services)
	{
		this.annotation = annotation;
		this.media = media;
		mediaCommands = services.GetRequiredService<IMediaCommands>();
	}

	private string GetAnnotTypeDescription()
	{
		// Reads the "type" parameter. A missing or unknown type throws ArgumentException, which
		// then comes out of the Betreff getter.
		annotation.Parameters.TryGetValue("type", out var h);
		string t = h ?? string.Empty;
		// "text" maps to the sticky-note label, while "sticky" and "freetext" share the free-text
		// label.
		return t switch
		{
			"highlight" => strings.GetString("AnnotationHighlight"),
			"underline" => strings.GetString("AnnotationUnderline"),
			"strikeout" => strings.GetString("AnnotationStrikeout"),
			"text" => strings.GetString("AnnotationStickyNote"),
			"ink" => strings.GetString("AnnotationInk"),
			"sticky" or "freetext" => strings.GetString("AnnotationFreetext"),
			_ => throw new ArgumentException("Parameter Typ der Annotation ist nicht gesetzt")
		};
	}

	[RelayCommand]
	private void OpenDokument()
	{
		mediaCommands.OpenSingleMediaCommand.Execute(media);
	}
}
