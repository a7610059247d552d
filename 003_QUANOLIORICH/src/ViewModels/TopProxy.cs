/*
 * TopProxy wraps one Top for display. It works out which record the Top stands for: the Top
 * itself, its Iditsitzung or its Idsitzung. From that it builds labels and a hint text, and sets a
 * note icon and a note text. The constructor resolves all services and the linked Termin, then
 * registers messenger handlers. Those handlers rerun LoadNotizen or refresh HintText when a
 * message matches this Top. LoadNotizen writes the shared Notiz and NotizIcon state on a
 * background task. Commands open a chat tab, an annotation dialog, a composed document or a
 * Vorgang tab. Dispose removes every messenger registration.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Controls;
using QUANOLIO_RICH.DocumentComposer;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;
using QUANOLIO_RICH.Views;
using QUANOLIO_RICH.Windows;
using Serilog;
using System;
using System.Linq;

namespace QUANOLIO_RICH.ViewModels;

public partial class TopProxy : ObservableObject, IDisposable
{
	/// <summary>
	/// Every service is resolved once in the constructor through GetRequiredService, which throws
	/// if one is not registered.
	/// </summary>
	private readonly IChatProvider chatProvider;
	private readonly IUserSettingsProvider userSettings;
	private readonly IAnnotationProvider annotationProvider;
	private readonly ITermineProvider termineProvider;
	private readonly IStringsProvider strings;
	private readonly IAkteProvider aktenProvider;
	private readonly ITopDocumentComposer topDocumentComposer;
	private readonly IVorgangDocumentComposer vorgangDocumentComposer;
	private readonly IMessenger messenger;
	private readonly ILogger logger;
	private readonly IMediaCommands mediaCommands;

	/// <summary>
	/// Holds the sum of the NotizIcon values added up in LoadNotizen; the generated property raises
	/// change notifications.
	/// </summary>
	[ObservableProperty]
	private NotizIcon notizIcon;

	public Top Top { get; }
	public Termin? RelationTermin { get; }

	/// <summary>
	/// Either the newest private chat note or the side annotation text, depending on HasChat; a
	/// non-empty value adds NotizIcon.Note.
	/// </summary>
	[ObservableProperty]
	private string notiz = string.Empty;

	public TopProxy(IServiceProvider services, Top top)
	{
		Top = top;

		chatProvider = services.GetRequiredService<IChatProvider>();
		userSettings = services.GetRequiredService<IUserSettingsProvider>();
		annotationProvider = services.GetRequiredService<IAnnotationProvider>();
		termineProvider = services.GetRequiredService<ITermineProvider>();
		strings = services.GetRequiredService<IStringsProvider>();
		aktenProvider = services.GetRequiredService<IAkteProvider>();
		topDocumentComposer = services.GetRequiredService<ITopDocumentComposer>();
		vorgangDocumentComposer = services.GetRequiredService<IVorgangDocumentComposer>();
		messenger = services.GetRequiredService<IMessenger>();
		logger = services.GetRequiredService<ILogger>();
		mediaCommands = services.GetRequiredService<IMediaCommands>();

		// Only the first relation whose origin type is a Termin is used; any further ones are
		// ignored.
		Relation? termin = top.Relations.FirstOrDefault(r => r.TypHerkunft == (int) DatabaseObjectType.DBO_TERMIN);
		if (termin != null)
		{
			// If loading fails, RelationTermin stays null: Bezeichnung then shows the
			// unknown-Termin string and OpenTermin does nothing.
			try
			{
				RelationTermin = termineProvider.GetTermin(termin.IdHerkunft);
			}
			catch
			{
				// Verknüpfter Termin wurde nicht gefunden
				logger.Warning("Verknüpfter Termin kann nicht geladen werden");
			}

		}

		// These registrations use this instance as recipient and stay until Dispose calls
		// UnregisterAll.
		messenger.Register<AnnotationChangedMessage>(this, OnAnnotationChanged);
		messenger.Register<AkteUpdateMessage>(this, OnAkteUpdateMessage);
		messenger.Register<ChannelUpdateMessage>(this, OnChannelUpdateMessage);
		messenger.Register<MessageUpdateMessage>(this, OnMessageUpdateMessage);
	}

	private async void OnAnnotationChanged(object reciever, AnnotationChangedMessage message)
	{
		// if we have a chat then loading annotations is obsolete
		// chat has its own message handler for annotation
		if (HasChat)
		{
			return;
		}

		// Only messages whose origin pair matches this Top's GetIdHerkunft and GetTypHerkunft
		// trigger a reload.
		if (message.IdHerkunft == GetIdHerkunft() && message.TypHerkunft == GetTypHerkunft())
		{
			await LoadNotizen();
		}
	}

	private async void OnChannelUpdateMessage(object reciever, ChannelUpdateMessage message)
	{
		if (message.Value.TypHerkunft == GetTypHerkunft() && message.Value.IdHerkunft == GetIdHerkunft())
		{
			// wenn ein kanal aktualisiert werden muss, dann müssen auch die icons aktualisiert werden
			await LoadNotizen();
		}
	}

	/// <summary>
	/// Unlike the channel handler, any exception here is swallowed, including one from a matching
	/// check on message.Value.
	/// </summary>
	private async void OnMessageUpdateMessage(object reciever, MessageUpdateMessage message)
	{
		try
		{
			if (message.Value.TypHerkunft == GetTypHerkunft() && message.Value.IdHerkunft == GetIdHerkunft())
			{
				// wenn ein kanal aktualisiert werden muss, dann müssen auch die icons aktualisiert werden
				await LoadNotizen();
			}
		}
		catch
		{
			// fehler beim laden
		}
	}

	/// <summary>
	/// Aktualisiert die Anzeige der Aktenanzahl, wenn eine oder mehrere Akten gelöscht wurden
	/// </summary>
	private void OnAkteUpdateMessage(object reciever, AkteUpdateMessage message)
	{
		// Three cases refresh the hint: -1/-1 means all Akten changed, or the message targets this
		// Top's Idtop, or it targets its Sitzung. Only HintText is notified because it is the
		// property that counts Akten.
		if (message.TypHerkunft == -1 && message.IdHerkunft == -1 // Allgmeine Aktualisierung aller Akten im Archiv
			|| Top is { Idtop: not null } && message.TypHerkunft == (int) DatabaseObjectType.DBO_TOP && message.IdHerkunft == Top.Idtop // Aktualisierung der Akten der Vorlage
			|| Top != null && message.TypHerkunft == (int) DatabaseObjectType.DBO_SITZUNG && message.IdHerkunft == Top.Idsitzung) // Aktualisierung der Akten der Sitzung
		{
			OnPropertyChanged(nameof(HintText));
		}
	}


	/// <summary>
	/// Priority is Idtop, then Iditsitzung, then Sitzung; a null Idtop compares as not greater than
	/// 0. Example: Idtop null and Iditsitzung 7 give DBO_ITSITZUNG.
	/// </summary>
	private int GetTypHerkunft()
	{
		return Top.Idtop > 0
			? (int) DatabaseObjectType.DBO_TOP
			: Top.Iditsitzung > 0
				? (int) DatabaseObjectType.DBO_ITSITZUNG
				: (int) DatabaseObjectType.DBO_SITZUNG;
	}


	/// <summary>
	/// Must follow the same priority as GetTypHerkunft so the pair matches; the example above
	/// yields 7.
	/// </summary>
	private int GetIdHerkunft()
	{
		return Top.Idtop > 0
			? Top.Idtop.Value
			: Top.Iditsitzung > 0
				? Top.Iditsitzung
				: Top.Idsitzung;
	}

	/// <summary>
	/// Runs on a pool thread via Task.Factory.StartNew, so Notiz and NotizIcon are set off the
	/// calling thread.
	/// </summary>
	[RelayCommand]
	private Task LoadNotizen()
	{
		return Task.Factory.StartNew(() =>
		{
			try
			{
				int icon = 0;

				if (HasChat)
				{
					// The system group for DBO_CHANNEL marks the private channel. Only the other
					// channels can add the Channel icon, and only if one of them has messages.
					Systemgroup? privateGroup = chatProvider.GetSystemGroupByTypHerkunft((int) DatabaseObjectType.DBO_CHANNEL);
					List<Channel> channels = chatProvider.GetChannels(GetTypHerkunft(), GetIdHerkunft());

					// We should have at least one not empty channel (except the private channel)
					if (channels.Where(c => c.IdSystemgroup != privateGroup?.Id).Any(c => chatProvider.ChannelHasMessages(c.Id)))
					{
						icon += ((int) NotizIcon.Channel);
					}

					// let's take the letest note. if that fails, fall back to emty string
					int? privateChannelId = channels.SingleOrDefault(c => c.IdSystemgroup == privateGroup?.Id)?.Id;
					if (privateChannelId != null)
					{
						// Newest by Erstellt, with Id as the tie-breaker; deleted messages are
						// skipped.
						Notiz = chatProvider.GetMessages(privateChannelId.Value)
							.OrderByDescending(m => m.Erstellt)
							.ThenByDescending(m => m.Id)
							.FirstOrDefault(m => !m.Geloescht.HasValue)?.Text ?? string.Empty;
					}
				}
				else
				{
					Notiz = annotationProvider.GetSideAnnotation(GetTypHerkunft(), GetIdHerkunft())?.Notiz ?? string.Empty;
					// Either a list of faction annotations or a single faction annotation is
					// enough to add the Channel icon.
					if (annotationProvider.GetFactionAnnotations(GetTypHerkunft(), GetIdHerkunft()).Count > 0 || annotationProvider.GetFactionAnnotation(GetTypHerkunft(), GetIdHerkunft()) != null)
					{
						icon += ((int) NotizIcon.Channel);
					}
				}

				if (Notiz != string.Empty)
				{
					icon += ((int) NotizIcon.Note);
				}

				// prepare medias for annotations
				List<Media> medias = [];
				if (Top.Vorlage != null)
				{
					medias.Add(Top.Vorlage);
					medias.AddRange(Top.Vorlage.Anlagen);
				}

				if (Top.Beschluss != null)
				{
					medias.Add(Top.Beschluss);
					medias.AddRange(Top.Beschluss.Anlagen);
				}

				if (annotationProvider.MediasHaveAnnotations(medias))
				{
					icon += ((int) NotizIcon.Annotation);
				}

				// Example: channel messages plus a note give NotizIcon.Channel + NotizIcon.Note,
				// cast back to the enum.
				NotizIcon = (NotizIcon) icon;
			}
			catch (Exception e)
			{
				logger.Error(e, "Fehler beim Laden der Notizen zum Top");
				// Any failure resets the icon to None but leaves Notiz as it was.
				NotizIcon = NotizIcon.None;
			}
		});
	}

	private bool HasChat
	{
		// Read from settings on each access, so a changed setting takes effect on the next call.
		get { return userSettings.ReadBool("Chat", false); }
	}

	private bool HasAkten
	{
		// Faction items never show Akten.
		get { return !IsFactionTop && userSettings.ReadBool("akte", false); }
	}

	public bool IsFactionTop
	{
		get { return Top.Iditsitzung > 0; }
	}

	public Media? Vorlage
	{
		get { return Top.Vorlage; }
	}

	public string Topnrtext
	{
		get
		{
			return Top.Topnrtext;
		}
	}

	public string Nummer
	{
		get { return Top.Nummer; }
	}

	public bool IsEbene0
	{
		get
		{
			return Top.Ebene1 == 0;
		}
	}

	/// <summary>
	/// Faction items with relations show the linked Termin's start and overview instead of the
	/// Top's own Bezeichnung. The date format depends on the current culture.
	/// </summary>
	public string Bezeichnung
	{
		get
		{
			if (Top.Iditsitzung > 0)
			{
				if (Top.Relations.Count > 0)
				{
					Termin? termin = RelationTermin;
					if (termin == null)
					{
						return strings.GetString("CommonTerminUnknown");
					}

					return $"{termin.Beginn:ddd, dd.MM.yyyy HH:mm} Uhr, {termin.GesamteUebersicht}";
				}
				else
				{
					return Top.Bezeichnung;
				}
			}
			else
			{
				return Top.Bezeichnung;
			}
		}
	}

	/// <summary>
	/// Builds a comma-separated list of parts, wrapped in parentheses when not empty; localizer
	/// handles singular and plural forms.
	/// </summary>
	public string HintText
	{
		get
		{
            LinguisticUtils localizer = new (strings);
			string hinweis = string.Empty;

			// Only a Beschluss with a positive Id counts as present; a null Beschluss gives false.
			bool hasBeschluss = Top.Beschluss?.Id > 0;

			int anlagenVorlage = 0;
			int anlagenBeschluss = 0;
			int allAnlagenBeschluss = 0;

			if (Top.Vorlage?.Anlagen.Count > 0)
			{
				anlagenVorlage = Top.Vorlage.Anlagen.Count;
			}

			// Beschluss Anlagen are counted only for a negative Beschluss Id. anlagenBeschluss
			// leaves out MediaIds the Vorlage already has. Example: Vorlage {1,2} and Beschluss
			// {2,3} give allAnlagenBeschluss 2 and anlagenBeschluss 1.
			if (Top.Beschluss?.Anlagen.Count > 0 && Top.Beschluss.Id < 0)
			{
				allAnlagenBeschluss = Top.Beschluss.Anlagen.Count;
				anlagenBeschluss = Top.Beschluss.Anlagen.Count(m => !(Top.Vorlage?.Anlagen.Select(a => a.MediaId) ?? new List<int>()).Contains(m.MediaId));
			}

			// The Niederschrift is mentioned only when a Genehmigungsvermerk exists as well.
			if (Top.Vorgang?.Genehmigungsvermerk != null)
			{
				if (Top.Vorgang?.Niederschrift != null)
				{
					hinweis += (hinweis.Length == 0 ? "" : ", ") + strings.GetString("Niederschrift");
				}
			}

			// Schreibe die Info zur Vorlage, wenn wir ein TOP sind
			if (Top.Idtop > 0 && Top.Vorlage != null)
			{
				hinweis += (hinweis.Length == 0 ? "" : ", ") + strings.GetString("Vorlage") + localizer.WithAttachmentsText(Top.Vorlage);

				// Wenn wir auch einen Beschluss haben, müssen wir an dieser Stelle die evtl. Anlagen zum Beschluss (hier nicht mehr angezeigt, weil ja schon in Vorlage gezählt) am Protokoll anhängen
				// wenn es Anlagen an der Vorlage gibt, dann wurde der Beschluss aus der Vorlage kopiert und steht somit im Zusammenhang, d.h. ist nicht zum Protokoll
				if (!hasBeschluss)
				{
					// Without a positive-Id Beschluss, its Anlagen are listed separately as
					// belonging to the protocol.
					if (Top.Beschluss?.Anlagen.Count > 0)
					{
						hinweis += ", " + localizer.FormatNumber(Top.Beschluss.Anlagen.Count, strings.GetString("Anlage"), strings.GetString("Anlagen"), Gender.FEMALE, LingCase.NOMINATIV) + " " + strings.GetString("zumProtokoll");
					}
				}
			}
			else if (anlagenVorlage + anlagenBeschluss > 0)
			{
				// sicherheitshalber bleibt die alte darstellung falls es die vorlage aus irgendwelchen gründen nicht gibt
				hinweis += (hinweis.Length == 0 ? "" : ", ") + localizer.FormatNumber(anlagenVorlage + anlagenBeschluss, strings.GetString("Anlage"), strings.GetString("Anlagen"), Gender.FEMALE, LingCase.NOMINATIV); // Alle Anlagen zusammen anzeigen

				// If all counted Anlagen come only from the Beschluss, the combined count is
				// marked as to the protocol. Otherwise the Beschluss share is added through the
				// davonXzumProtokoll template.
				if (anlagenVorlage == 0 && anlagenBeschluss > 0)
				{
					hinweis += " " + strings.GetString("zumProtokoll");
				}
				else if (allAnlagenBeschluss > 0)
				{
					// "%@" is replaced with the bare count; singular and plural words are passed
					// empty.
					Dictionary<string, string> args = new ()
					{
						{ "%@", localizer.FormatNumber(allAnlagenBeschluss, "", "", Gender.FEMALE, LingCase.NOMINATIV) },
					};

					hinweis += ", " + strings.GetString("davonXzumProtokoll", args);
				}
			}

			if (hasBeschluss) // Beschluss wird mit Bezeichnung unten am TOP ergänzt
			{
				if (Top.Beschluss != null)
				{
					hinweis += (hinweis.Length == 0 ? "" : ", ") + Top.Beschluss.Kurzname + localizer.WithAttachmentsText(Top.Beschluss);
				}
			}

			if (HasAkten)
			{
                // Akten are counted per Sitzung when there is no Idtop, otherwise per Idtop.
                int anzAkten = Top.Idtop == null
                    ? aktenProvider.GetTopAktenCount(Top.Idsitzung)
                    : aktenProvider.GetVorgangAktenCount(Top.Idtop ?? -1);

				if (anzAkten > 0)
				{
					string dateibezeichnung = localizer.FormatNumber(anzAkten, strings.GetString("File"), strings.GetString("Files"), Gender.FEMALE, LingCase.NOMINATIV);
					Dictionary<string, string> args = new ()
					{
						{ "%@", dateibezeichnung },
					};

					hinweis += (hinweis.Length == 0 ? "" : ", ") + strings.GetString("AkteInDerFormat", args);
				}
			}

			return (hinweis.Length > 0) ? "(" + hinweis + ")" : hinweis;
		}
	}

	public bool HasContent
	{
		// bestimmt ob der titel angezeigt wird
		// tops ohne inhalt wie titel zb werden nicht angezeigt
		get
		{
			// Faction items have content only with an Anlage. For the others, the conditions
			// short-circuit, so the Akten count is queried only when every earlier check fails.
			return IsFactionTop
				? Top.Anlage != null
				: Top.Idtop != null && Top.Vorgang != null
					|| (Top.Vorlage?.Anlagen.Any(m => m.Existiert) ?? false)
					|| (Top.Beschluss?.Anlagen.Any(m => m.Existiert) ?? false)
					|| (Top.Beschluss?.Existiert ?? false)
					|| Top.Vorgang?.Niederschrift != null
					|| (Top.Idtop == null ? aktenProvider.GetTopAktenCount(Top.Idsitzung) : aktenProvider.GetVorgangAktenCount(Top.Idtop ?? -1)) > 0;
		}
	}

	[RelayCommand]
	private void OpenNotizen()
	{
		if (HasChat)
		{
			// The tab title includes the origin pair.
			messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView), new Dictionary<string, object>
			{
				{ "typherkunft", GetTypHerkunft() },
				{ "idherkunft", GetIdHerkunft() },
			}, $"Chat, typherkunft={GetTypHerkunft()}, idherkunft={GetIdHerkunft()}")));
		}
		else
		{
			AnnotationDialog dialog = new (GetTypHerkunft(), GetIdHerkunft());

			// ShowDialog blocks until the annotation dialog closes.
			dialog.ShowDialog();
		}
	}


	[RelayCommand(CanExecute = nameof(CanOpenTopOrDocument))]
	private void OpenDocument()
	{
		if (IsFactionTop)
		{
			if (Top.Anlage != null)
			{
				// Faction items open their single Anlage directly, or fall back to the Vorgang
				// tab.
				mediaCommands.OpenSingleMediaCommand.Execute(Top.Anlage);
			}
			else
			{
				OpenTop();
			}

			return;
		}

		// A Top with an Idtop is composed from its Vorgang, using an empty Vorgang when none is
		// set. Otherwise it is composed from the Top itself.
		Media composedMedia = Top.Idtop != null
			? vorgangDocumentComposer.ComposeVorgangMedias(Top.Vorgang ?? new Vorgang(), Top.Idtermin)
			: topDocumentComposer.ComposeTopMedias(Top, Top.Vorgang);

		composedMedia.Name = $"{strings.GetString("TOP")} {Top.Topnrtext} {composedMedia.Name}";
		// A composed media without Anlagen is not opened; the Vorgang tab opens instead.
		if (composedMedia.Anlagen.Count == 0)
		{
			OpenTop();
		}
		else
		{
			mediaCommands.OpenComposedMediaCommand.Execute(composedMedia);
		}
	}

	[RelayCommand(CanExecute = nameof(CanOpenTopOrDocument))]
	private void OpenTop()
	{
		string title = string.Empty;
		Dictionary<string, int> parameters = [];
		// Here the choice tests Idtop for null rather than for > 0. The tab parameter key tells
		// the view which Id it receives.
		if (Top.Idtop != null)
		{
			title = $"vorgang idtop={Top.Idtop}";
			parameters.Add("idtop", Top.Idtop.Value);
		}
		else if (Top.Iditsitzung > 0)
		{
			title = $"top iditsitung={Top.Iditsitzung}";
			parameters.Add("iditsitzung", Top.Iditsitzung);
		}
		else
		{
			title = $"top idsitzung={Top.Idsitzung}";
			parameters.Add("idsitzung", Top.Idsitzung);
		}

		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView), parameters, title)));
	}

	[RelayCommand]
	private void OpenTermin()
	{
		if (RelationTermin != null)
		{
			messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), RelationTermin.Id, $"terminId={RelationTermin.Id}")));
		}
	}

	private bool CanOpenTopOrDocument()
	{
		// Returns false only for a non-faction Top that has an Idtop but no Vorgang.
		return IsFactionTop || Top.Idtop != null && Top.Vorgang != null || Top.Idtop == null;
	}

	public void Dispose()
	{
		messenger.UnregisterAll(this);
	}
}
