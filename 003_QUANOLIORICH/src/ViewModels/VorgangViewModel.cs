/*
 * Shows one proceeding, or one agenda item without a proceeding, chosen by whichever constructor
 * id is set. Load reads everything at construction and fills the bound lists: Vorlagen,
 * Beratungsfolge sorted by date, and documents. Messenger handlers reload everything, or just the
 * notes, when a matching change message arrives. Commands pass composed or single media to the
 * shared media commands, or send tab messages. Dispose must be called to unregister the handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.DocumentComposer;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Proxies;
using QUANOLIO_RICH.Utils;
using QUANOLIO_RICH.Views;
using QUANOLIO_RICH.Windows;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// A proceeding (by idtop) or a single agenda item without one (by idsitzung or, for a faction
/// item, iditsitzung): its Vorlagen, Beratungsfolge with resolutions, minutes, files and notes.
/// </summary>
public partial class VorgangViewModel : ObservableObject, IDisposable
{
	private readonly IServiceProvider services;
	private readonly IVorgangProvider vorgangProvider;
	private readonly ITermineProvider termineProvider;
	private readonly IAkteProvider akteProvider;
	private readonly IAnnotationProvider annotationProvider;
	private readonly IStringsProvider strings;
	private readonly IUserSettingsProvider userSettings;
	private readonly IMediaCommands mediaCommands;
	private readonly IVorgangDocumentComposer vorgangComposer;
	private readonly ITopDocumentComposer topComposer;
	private readonly IBeschlussComposer beschlussComposer;
	private readonly ZendeNoSettingsProvider richSettings;
	private readonly IMessenger messenger;
	/// <summary>
	/// At least one of the three ids must be set. With idTop null, Load needs idItSitzung or
	/// idSitzung.
	/// </summary>
	private readonly int? idTop;
	private readonly int? idSitzung;
	private readonly int? idItSitzung;

	public VorgangViewModel(int? idTop, int? idSitzung, int? idItSitzung)
		: this(App.ServiceProvider, idTop, idSitzung, idItSitzung) { }

	public VorgangViewModel(IServiceProvider services, int? idTop, int? idSitzung, int? idItSitzung)
	{
		this.services = services;
		this.idTop = idTop;
		this.idSitzung = idSitzung;
		this.idItSitzung = idItSitzung;
		vorgangProvider = services.GetRequiredService<IVorgangProvider>();
		termineProvider = services.GetRequiredService<ITermineProvider>();
		akteProvider = services.GetRequiredService<IAkteProvider>();
		annotationProvider = services.GetRequiredService<IAnnotationProvider>();
		strings = services.GetRequiredService<IStringsProvider>();
		userSettings = services.GetRequiredService<IUserSettingsProvider>();
		mediaCommands = services.GetRequiredService<IMediaCommands>();
		vorgangComposer = services.GetRequiredService<IVorgangDocumentComposer>();
		topComposer = services.GetRequiredService<ITopDocumentComposer>();
		beschlussComposer = services.GetRequiredService<IBeschlussComposer>();
		richSettings = services.GetRequiredService<ZendeNoSettingsProvider>();
		messenger = services.GetRequiredService<IMessenger>();

		// Runs before the handlers are registered, so the view starts filled without waiting for a
		// message.
		Load();

		// Only idTop and idSitzung are compared, so a view opened by iditsitzung alone is not
		// reloaded by this message.
		messenger.Register<VorgangUpdatedMessage>(this, (r, m) =>
		{
			if (idTop != null && m.IdTop == idTop || idSitzung != null && m.IdSitzung == idSitzung)
			{
				Load();
			}
		});
		// A note change reloads only the note, not the lists.
		messenger.Register<AnnotationChangedMessage>(this, (r, m) =>
		{
			if (m.TypHerkunft == TypHerkunft && m.IdHerkunft == IdHerkunft)
			{
				LoadNotiz();
			}
		});
	}

	/// <summary>Null when opened for an agenda item without a proceeding.</summary>
	[ObservableProperty]
	private Vorgang? vorgang;

	/// <summary>Null when opened for a proceeding (idtop).</summary>
	[ObservableProperty]
	private Top? top;

	[ObservableProperty]
	private string titel = string.Empty;

	[ObservableProperty]
	private string nummer = string.Empty;

	/// <summary>The proceeding's Vorlage, then the supplementary and corresponding ones.</summary>
	[ObservableProperty]
	private List<VorlageProxy> vorlagen = [];

	[ObservableProperty]
	private List<BeratungUI> beratungsfolge = [];

	/// <summary>Minutes, the item's own attachment and resolution, and its files.</summary>
	[ObservableProperty]
	private List<Media> dokumente = [];

	[ObservableProperty]
	private string notiz = string.Empty;

	public string Federfuehrung => Vorgang?.Federfuehrung ?? string.Empty;

	/// <summary>
	/// Precedence is idTop, then idItSitzung, then idSitzung. Example: idTop null, idItSitzung 7
	/// and idSitzung 3 gives DBO_ITSITZUNG with IdHerkunft 7.
	/// </summary>
	private int TypHerkunft => idTop != null
		? (int)DatabaseObjectType.DBO_TOP
		: idItSitzung != null ? (int)DatabaseObjectType.DBO_ITSITZUNG : (int)DatabaseObjectType.DBO_SITZUNG;

	/// <summary>
	/// Same precedence as TypHerkunft; 0 when every id is null.
	/// </summary>
	private int IdHerkunft => idTop ?? idItSitzung ?? idSitzung ?? 0;

	private void Load()
	{
		if (idTop != null)
		{
			Vorgang = vorgangProvider.GetVorgangByIdTop(idTop.Value);
			Top = null;
		}
		else
		{
			// A faction item is looked up by idItSitzung; otherwise idSitzung must be set.
			Top = idItSitzung != null
				? vorgangProvider.GetTopByIdItSitzung(idItSitzung.Value)
				: vorgangProvider.GetTopByIdSitzung(idSitzung!.Value);
			// May be null when the agenda item has no proceeding.
			Vorgang = Top.Vorgang;
		}

		// Uses the proceeding's subject when it is non-empty, otherwise the item's label.
		Titel = Vorgang?.Betreff is { Length: > 0 } betreff ? betreff : Top?.Bezeichnung ?? string.Empty;
		Nummer = Vorgang?.GetName(strings.GetRimString("dokumente.status.oeff"), strings.GetRimString("dokumente.status.noeff")) ?? Top?.Topnrtext ?? string.Empty;
		// Federfuehrung is derived from Vorgang and has no backing field, so its change is raised
		// by hand.
		OnPropertyChanged(nameof(Federfuehrung));

		var vorlagen = new List<Media>();
		// The proceeding's own Vorlage is preferred; the item's Vorlage is used only when that is
		// missing.
		if (Vorgang?.Vorlage != null)
		{
			vorlagen.Add(Vorgang.Vorlage);
		}
		else if (Top?.Vorlage != null)
		{
			vorlagen.Add(Top.Vorlage);
		}
		vorlagen.AddRange(Vorgang?.ErgaenzendeVorlagen ?? []);
		vorlagen.AddRange(Vorgang?.KorrespondierendeVorlagen ?? []);
		Vorlagen = [.. vorlagen.Select(m => new VorlageProxy(services, m))];

		// An item without a proceeding shows an empty Beratungsfolge.
		Beratungsfolge = [.. (Vorgang?.Beratungsfolge ?? []).OrderBy(b => b.Termin).Select(b => new BeratungUI(b, strings))];

		var dokumente = new List<Media>();
		if (Vorgang?.Niederschrift != null)
		{
			dokumente.Add(Vorgang.Niederschrift);
		}
		if (Top?.Anlage != null)
		{
			dokumente.Add(Top.Anlage);
		}
		// The item's resolution and its attachments are listed only when there is no proceeding.
		if (Vorgang == null && Top?.Beschluss != null)
		{
			dokumente.Add(Top.Beschluss);
			dokumente.AddRange(Top.Beschluss.Anlagen);
		}
		// Files are added only when the "akte" setting is on and the view was not opened for a
		// faction item; items in the wastebasket are left out.
		if (userSettings.ReadBool("akte", false) && idItSitzung == null)
		{
			dokumente.AddRange((idTop != null ? akteProvider.GetVorgangAkten(idTop.Value) : akteProvider.GetTopAkten(idSitzung!.Value))
				.Where(m => !m.Papierkorb));
		}
		Dokumente = dokumente;

		LoadNotiz();
	}

	private void LoadNotiz()
	{
		Notiz = annotationProvider.GetSideAnnotation(TypHerkunft, IdHerkunft)?.Notiz ?? string.Empty;
	}

	/// <summary>All documents of the proceeding (or of the item) in one.</summary>
	[RelayCommand]
	private void OpenAll()
	{
		// A proceeding with an Idtop uses the proceeding composer; otherwise the item composer
		// gets Top and Top.Vorgang.
		Media composed = Vorgang is { Idtop: not null }
			? vorgangComposer.ComposeVorgangMedias(Vorgang)
			: topComposer.ComposeTopMedias(Top!, Top!.Vorgang!);
		mediaCommands.OpenComposedMediaCommand.Execute(composed);
	}

	[RelayCommand]
	private void OpenVorlage(VorlageProxy vorlage)
	{
		// The AttachmentsInVorlage setting decides whether the composed document includes the
		// Vorlage's attachments.
		mediaCommands.OpenComposedMediaCommand.Execute(vorgangComposer.ComposeVorgangMediasByVorlage(vorlage.Vorlage, richSettings.GetBoolean(RichSettingKey.AttachmentsInVorlage)));
	}

	[RelayCommand]
	private void OpenBeschluss(BeratungUI beratung)
	{
		if (beratung.Beschluss != null)
		{
			mediaCommands.OpenComposedMediaCommand.Execute(beschlussComposer.ComposeBeschluss(beratung.Beschluss));
		}
	}

	[RelayCommand]
	private void OpenDokument(Media media)
	{
		mediaCommands.OpenSingleMediaCommand.Execute(media);
	}

	[RelayCommand]
	private void OpenTermin(BeratungUI beratung)
	{
		// Opens the agenda tab only when the Beratung has an appointment id and that appointment
		// exists locally.
		if (beratung.Idtermin is int id && termineProvider.HasTermin(id))
		{
			messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), id, $"terminId={id}")));
		}
	}

	/// <summary>With chat on the notes open as the item's chat, otherwise in the notes dialog.</summary>
	[RelayCommand]
	private void OpenNotizen()
	{
		// The "Chat" user setting, false when unset, picks a chat tab or the modal notes dialog.
		if (userSettings.ReadBool("Chat", false))
		{
			messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView), new Dictionary<string, object>
			{
				{ "typherkunft", TypHerkunft },
				{ "idherkunft", IdHerkunft },
			}, $"Chat, typherkunft={TypHerkunft}, idherkunft={IdHerkunft}")));
		}
		else
		{
			new AnnotationDialog(TypHerkunft, IdHerkunft).ShowDialog();
		}
	}

	public void Dispose()
	{
		// Without this call the messenger keeps calling Load and LoadNotiz on this instance.
		messenger.UnregisterAll(this);
	}
}
