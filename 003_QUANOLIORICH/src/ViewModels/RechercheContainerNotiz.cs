/*
 * Search hit for either a chat MessageChannel or an AnnotationTopTermin, depending on which
 * constructor runs; only that one field is set. Both constructors read userid and idfraktion from
 * the settings and fix Description and Betreff once. Open dispatches on the field that is set: a
 * chat message opens as a ChatView tab, a note opens in a modal AnnotationDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Windows;
using QUANOLIO_RICH.Views;
using System.Windows;

namespace QUANOLIO_RICH.ViewModels;

public partial class RechercheContainerNotiz : RechercheContainerBase
{
	private readonly int idUser, idFraktion;

	private readonly MessageChannel messageChannel;

	private readonly AnnotationTopTermin annotationTop;

	private readonly string description = string.Empty;

	private readonly string betreff = string.Empty;

	/// <summary>
	/// -1 when this hit was not built from a MessageChannel.
	/// </summary>
	private int IdHerkunftChat => messageChannel?.Channel.IdHerkunft ?? -1;

	private int TypHerkunftChat => messageChannel?.Channel.TypHerkunft ?? -1;

	/// <summary>
	/// Idtop if present, otherwise Idsitzung, otherwise -1. TypHerkunftNotiz picks 505 when Idtop
	/// is set and 200 otherwise.
	/// </summary>
	private int IdHerkunftNotiz => annotationTop?.Top.Idtop ?? (annotationTop?.Top.Idsitzung ?? -1);

	private int TypHerkunftNotiz => annotationTop?.Top.Idtop == null ? 200 : 505;

	public override string Description => description;

	public override string Betreff => betreff;

	public RechercheContainerNotiz(MessageChannel messageChannel, bool exact, System.Collections.Generic.List<string> terms, IServiceProvider services) : base(messageChannel.Message.Text, exact, terms, services)
	{
		var chatProvider = services.GetRequiredService<IChatProvider>();
		idUser = userSettings.ReadInt("userid", 0);
		idFraktion = userSettings.ReadInt("idfraktion", 0);
		this.messageChannel = messageChannel;
		// Geaendert must have a value, because .Value throws on an empty nullable.
		description = chatProvider.GetMessageHeadline(messageChannel.Message.IdKoerperschaft, messageChannel.Message.Geaendert.Value);
		betreff = chatProvider.GetChannelsObjectName(IdHerkunftChat, TypHerkunftChat);
	}

	public RechercheContainerNotiz(AnnotationTopTermin annotationTop, bool exact, System.Collections.Generic.List<string> terms, IServiceProvider services) : base(annotationTop.Annotation.Notiz, exact, terms, services)
	{
		idUser = userSettings.ReadInt("userid", 0);
		idFraktion = userSettings.ReadInt("idfraktion", 0);
		this.annotationTop = annotationTop;
		description = annotationTop.Top.Bezeichnung;
		// idUser, idFraktion and annotationTop are set above because GetAnnotTypeDescription reads
		// them here. The result joins note type and date, Gremium and Beginn, and the public or
		// non-public part, where an Idblocknummer of 100 or more counts as non-public.
		betreff = string.Concat(
			string.Format(strings.GetString("RechercheAnnotationTypDatumFormat"), GetAnnotTypeDescription(), (this.annotationTop.Annotation.Geaendertam ?? this.annotationTop.Annotation.Erstelltam).ToString("g")),
			" - ",
			string.Format(strings.GetString("RechercheAnnotationTypDatumFormat"), this.annotationTop.Termin.Gremium, this.annotationTop.Termin.Beginn.ToString("g")),
			" - ",
			annotationTop.Top.Idblocknummer >= 100 ? strings.GetString("NichtoeffentlicherTeil") : strings.GetString("OeffentlicherTeil"));
	}

	/// <summary>
	/// The user's own note with Idfraktion null or at most 0 is private. The user's own note with
	/// the user's Idfraktion is shared. Another user's note with the user's Idfraktion is a
	/// fraction note. Anything else gives an empty label.
	/// </summary>
	private string GetAnnotTypeDescription()
	{
		if (annotationTop?.Annotation.Erstelltvonid == idUser && annotationTop.Annotation.Idfraktion is null or <= 0)
		{
			return strings.GetString("AnnotationPrivate");
		}
		if (annotationTop?.Annotation.Erstelltvonid == idUser && annotationTop.Annotation.Idfraktion == idFraktion)
		{
			return strings.GetString("AnnotationShared");
		}
		if (annotationTop?.Annotation.Erstelltvonid != idUser && annotationTop?.Annotation.Idfraktion == idFraktion)
		{
			return strings.GetString("AnnotationFraction");
		}
		return string.Empty;
	}

	[RelayCommand]
	private void Open()
	{
		// The annotation case goes first; with neither field set nothing happens.
		if (annotationTop != null)
		{
			OpenNotiz();
			return;
		}
		if (messageChannel != null)
		{
			OpenMessage();
		}
	}

	private void OpenMessage()
	{
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView), new Dictionary<string, object> { 
			{ "idchannel", messageChannel.Channel.Id },
			{ "idmessage", messageChannel.Message.Id } 			
		}, $"Chat, typherkunft={TypHerkunftChat}, idherkunft={IdHerkunftChat}")));
	}

	private void OpenNotiz()
	{
		var a = new AnnotationDialog(TypHerkunftNotiz, IdHerkunftNotiz);
		// ShowDialog blocks until the dialog closes.
		a.ShowDialog();
	}
}
