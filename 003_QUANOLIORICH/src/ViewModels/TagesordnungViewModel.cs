/*
 * Shows the meeting idTermin. The constructor loads the Termin and calls Load, which rebuilds the
 * header rows, videoconference rows, document lists, agenda items, files and last private chat
 * message, then raises change notices for the computed properties that depend on them. Messenger
 * handlers reload everything when this meeting is reported updated, and reload only the files when
 * a file update concerns this meeting or carries type -1. The commands open documents through the
 * composers, refresh the meeting, open links, chats, submissions and proceedings, or lock the
 * agenda. Dispose must be called to unregister from the messenger and release the TopProxy
 * objects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.DocumentComposer;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Proxies;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Utils;
using QUANOLIO_RICH.Views;
using Serilog;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// A meeting with its header, documents and agenda (taken over from the older TerminViewModel).
/// </summary>
public partial class TagesordnungViewModel : ObservableObject, IDisposable
{
	private readonly IServiceProvider services;
	private readonly ITermineProvider termineProvider;
	private readonly IVorgangProvider vorgangProvider;
	private readonly IAkteProvider akteProvider;
	private readonly IStringsProvider strings;
	private readonly IUserSettingsProvider userSettings;
	private readonly IChatProvider chatProvider;
	private readonly IMediaCommands mediaCommands;
	private readonly ITODocumentsComposer toComposer;
	private readonly IProtokollComposer protokollComposer;
	private readonly IBeschlussComposer beschlussComposer;
	private readonly IVorgangDocumentComposer vorgangComposer;
	private readonly ZendeNoSettingsProvider richSettings;
	private readonly IMessageBoxService messageBoxService;
	private readonly IOnlineStatusService onlineStatusService;
	private readonly ZendeNoTaskProvider taskProvider;
	private readonly IDocumentsProvider documentsProvider;
	private readonly IMessenger messenger;
	private readonly ILogger logger;
	/// <summary>
	/// Fixed for the object's lifetime; every reload and command uses it.
	/// </summary>
	private readonly int idTermin;

	public TagesordnungViewModel(int idTermin) : this(App.ServiceProvider, idTermin) { }

	public TagesordnungViewModel(IServiceProvider services, int idTermin)
	{
		this.services = services;
		this.idTermin = idTermin;
		termineProvider = services.GetRequiredService<ITermineProvider>();
		vorgangProvider = services.GetRequiredService<IVorgangProvider>();
		akteProvider = services.GetRequiredService<IAkteProvider>();
		strings = services.GetRequiredService<IStringsProvider>();
		userSettings = services.GetRequiredService<IUserSettingsProvider>();
		chatProvider = services.GetRequiredService<IChatProvider>();
		mediaCommands = services.GetRequiredService<IMediaCommands>();
		toComposer = services.GetRequiredService<ITODocumentsComposer>();
		protokollComposer = services.GetRequiredService<IProtokollComposer>();
		beschlussComposer = services.GetRequiredService<IBeschlussComposer>();
		vorgangComposer = services.GetRequiredService<IVorgangDocumentComposer>();
		richSettings = services.GetRequiredService<ZendeNoSettingsProvider>();
		messageBoxService = services.GetRequiredService<IMessageBoxService>();
		onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
		taskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
		documentsProvider = services.GetRequiredService<IDocumentsProvider>();
		messenger = services.GetRequiredService<IMessenger>();
		logger = services.GetRequiredService<ILogger>();

		// Must be set before Load, which reads Termin throughout.
		Termin = termineProvider.GetTermin(idTermin);
		Load();

		// Clears the lock before reloading, so an agenda hidden by LockTo shows again once the
		// server reports this meeting changed.
		messenger.Register<TerminUpdatedMessage>(this, (r, m) =>
		{
			if (m.Value == idTermin)
			{
				IsToLocked = false;
				Termin = termineProvider.GetTermin(idTermin);
				Load();
			}
		});
		messenger.Register<AkteUpdateMessage>(this, (r, m) =>
		{
			// && binds tighter than ||, so type -1 reloads the files for any origin, while other
			// types must name this meeting.
			if (m.TypHerkunft == -1 || m.TypHerkunft == (int)DatabaseObjectType.DBO_TERMIN && m.IdHerkunft == idTermin)
			{
				LoadAkten();
			}
		});
	}

	[ObservableProperty]
	private Termin termin;

	[ObservableProperty]
	private List<InformationModel> informations = [];

	[ObservableProperty]
	private List<InformationModel> videoconferenceInformations = [];

	/// <summary>Invitations before minutes, each in its own order.</summary>
	[ObservableProperty]
	private List<Media> dokumente = [];

	[ObservableProperty]
	private List<Media> anlagen = [];

	[ObservableProperty]
	private List<VorlageProxy> tischvorlagen = [];

	[ObservableProperty]
	private List<Media> genehmigungsvermerke = [];

	[ObservableProperty]
	private List<Media> akten = [];

	[ObservableProperty]
	private List<TopProxy> tops = [];

	[ObservableProperty]
	private string lastPrivateMessageText = string.Empty;

	/// <summary>True while the agenda is locked for the faction's editing; the agenda list hides.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(TopsVisible))]
	private bool isToLocked;

	/// <summary>
	/// The date is formatted as day.month.year after the committee name.
	/// </summary>
	public string Title => $"{Termin.Gremium} {Termin.Beginn:dd.MM.yyyy}";

	/// <summary>
	/// A meeting whose Idstatusel is below 5 gets the plain submissions caption instead of the
	/// table-submissions one.
	/// </summary>
	public string TischvorlagenTitle => Termin.Idstatusel >= 5
		? strings.GetRimString("top.tischvorlagen.table.caption")
		: strings.GetRimString("top.vorlagen.table.caption");

	public bool HasChat => userSettings.ReadBool("Chat", false);

	/// <summary>
	/// Meeting types 8 and 9 never show files, even with the setting on.
	/// </summary>
	public bool AktenVisible => userSettings.ReadBool("akte", false) && Termin.Idtermintyp is not (8 or 9) && Akten.Count > 0;

	/// <summary>Approval notes show from status 5 on, when the server allows it.</summary>
	public bool GenehmigungsvermerkeVisible => strings.GetRimBool("tops.genehmigungsvermerk.show") && Termin.Idstatusns >= 5 && Genehmigungsvermerke.Count > 0;

	public bool TopsVisible => !IsToLocked && Tops.Count > 0;

	/// <summary>Only an admin of the meeting's own faction may lock and edit its agenda.</summary>
	public bool CanLockTo => Termin.Idfraktion > 0 && Termin.Idfraktion == userSettings.ReadInt("idfraktion", 0) && userSettings.ReadBool("fraktionsadmin", false);

	private void Load()
	{
		// The meeting and date rows are always present; place and remark follow only when they are
		// non-empty.
		var infos = new List<InformationModel>
		{
			new(strings.GetString("Sitzung"), Termin.GesamteUebersicht),
			new(strings.GetString("Termin"), Termin.Beginn.ToString("dddd, d. MMMM yyyy, HH:mm 'Uhr'")),
		};
		if (Termin.Ort.Length > 0)
		{
			infos.Add(new(strings.GetString("Ort"), Termin.Ort));
		}
		if (Termin.Bemerkung.Length > 0)
		{
			infos.Add(new(strings.GetString("Bemerkung"), Termin.Bemerkung));
		}
		Informations = infos;

		// The format lists placeholders separated by spaces; their order is the row order.
		var video = new List<InformationModel>();
		// Worked example: a format of "$L $S" gives the link row and then the system row. Unknown
		// tokens and placeholders with an empty value add nothing, and a missing format yields one
		// empty token and so no rows.
		foreach (var str in (strings.GetRimString("format.termine.videoconference") ?? string.Empty).Split(' '))
		{
			switch (str)
			{
				case "$S" when Termin.VideoconferenceSystem.Length > 0:
					video.Add(new(strings.GetRimString("termine.table.videoconference.system.title"), Termin.VideoconferenceSystem));
					break;
				case "$L" when Termin.VideoconferenceLink.Length > 0:
					// The row shows the link description when there is one, otherwise the raw
					// link; the link itself is always passed as the target.
					video.Add(new(strings.GetRimString("termine.table.videoconference.link.title"),
						Termin.VideoconferenceLinkDescription.Length > 0 ? Termin.VideoconferenceLinkDescription : Termin.VideoconferenceLink,
						Termin.VideoconferenceLink, Termin.VideoconferenceTiptext));
					break;
				case "$C" when Termin.VideoconferenceCode.Length > 0:
					video.Add(new(strings.GetRimString("termine.table.videoconference.code.title"), Termin.VideoconferenceCode, true));
					break;
				case "$I" when Termin.VideoconferenceId.Length > 0:
					video.Add(new(strings.GetRimString("termine.table.videoconference.id.title"), Termin.VideoconferenceId, true));
					break;
				case "$N" when Termin.VideoconferenceNotice.Length > 0:
					video.Add(new(strings.GetRimString("termine.table.videoconference.notice.title"), Termin.VideoconferenceNotice));
					break;
			}
		}
		VideoconferenceInformations = video;

		var dokumente = Termin.Einladungen.OrderBy(m => m.Sortierung).Concat(Termin.Niederschriften.OrderBy(m => m.Sortierung)).ToList();
		// Replaces name parts with the labels the server configures ("key=value" pairs joined by '#').
		var bezeichnungen = strings.GetRimString("rich.unterlagen.bezeichnungen");
		if (!string.IsNullOrEmpty(bezeichnungen))
		{
			// Worked example: "Einladung=Ladung#Entwurf=Vorschlag" gives two pairs, applied in
			// order. Split('=', 2) keeps any later '=' in the value, and entries without '=' are
			// dropped.
			foreach (var pair in bezeichnungen.Split('#').Select(p => p.Split('=', 2)).Where(p => p.Length == 2))
			{
				dokumente.ForEach(m => m.Name = m.Name.Replace(pair[0], pair[1]));
			}
		}
		Dokumente = dokumente;
		Anlagen = [.. Termin.Anlagen];
		Tischvorlagen = [.. Termin.Vorlagen.Select(m => new VorlageProxy(services, m))];
		// Only approval notes that carry a resolution are listed.
		Genehmigungsvermerke = [.. Termin.Genehmigungsvermerke.Where(g => g.Beschluss != null).Select(g => g.Beschluss!)];
		// These computed properties depend on Termin and on the lists just set, so they are
		// notified explicitly.
		OnPropertyChanged(nameof(TischvorlagenTitle));
		OnPropertyChanged(nameof(GenehmigungsvermerkeVisible));
		OnPropertyChanged(nameof(CanLockTo));

		// The old proxies are disposed before they are replaced, so a reload does not leave them
		// behind.
		Tops.ForEach(t => t.Dispose());
		Tops = [.. vorgangProvider.GetTopsForTermin(idTermin).Select(t => new TopProxy(services, t))];
		OnPropertyChanged(nameof(TopsVisible));
		foreach (var top in Tops)
		{
			// Each agenda item loads its own notes through its command.
			top.LoadNotizenCommand.Execute(null);
		}

		LoadAkten();
		LoadPrivateMessage();
	}

	/// <summary>
	/// Also called alone from the file-update handler, so only the files and their visibility
	/// change; files in the trash are left out.
	/// </summary>
	private void LoadAkten()
	{
		// Files not yet exported sort first.
		Akten = [.. akteProvider.GetTerminAkten(idTermin).Where(m => !m.Papierkorb).OrderBy(m => m.Exportiert)];
		OnPropertyChanged(nameof(AktenVisible));
	}

	/// <summary>The newest undeleted message of the meeting's private channel.</summary>
	private void LoadPrivateMessage()
	{
		if (!HasChat)
		{
			return;
		}

		// The meeting's channels are searched for the one that belongs to the private system
		// group.
		int? privateGroup = chatProvider.GetSystemGroupByTypHerkunft((int)DatabaseObjectType.DBO_CHANNEL)?.Id;
		var privateChannel = chatProvider.GetChannels((int)DatabaseObjectType.DBO_TERMIN, idTermin).FirstOrDefault(c => c.IdSystemgroup == privateGroup);
		// The newest message is chosen by creation time with the higher id breaking ties; deleted
		// messages are skipped, and with no channel, no message or a null text the result is
		// empty.
		LastPrivateMessageText = privateChannel == null
			? string.Empty
			: chatProvider.GetMessages(privateChannel.Id)
				.Where(m => !m.Geloescht.HasValue)
				.OrderByDescending(m => m.Erstellt)
				.ThenByDescending(m => m.Id)
				.FirstOrDefault()?.Text ?? string.Empty;
	}

	/// <summary>
	/// An invitation opens with the agenda's documents, minutes with the items' resolutions; every
	/// other document opens alone.
	/// </summary>
	[RelayCommand]
	private void OpenDokument(Media media)
	{
		var tops = Tops.Select(t => t.Top).ToList();
		// Matched by MediaId, so any Media object with an invitation's id opens as an invitation.
		if (Termin.Einladungen.Any(m => m.MediaId == media.MediaId))
		{
			mediaCommands.OpenComposedMediaCommand.Execute(toComposer.ComposeToMedias(media, Termin, tops));
		}
		else if (Termin.Niederschriften.Any(m => m.MediaId == media.MediaId))
		{
			mediaCommands.OpenComposedMediaCommand.Execute(protokollComposer.ComposeProtokoll(media, tops));
		}
		else
		{
			mediaCommands.OpenSingleMediaCommand.Execute(media);
		}
	}

	[RelayCommand]
	private void OpenBeschluss(Media beschluss)
	{
		mediaCommands.OpenComposedMediaCommand.Execute(beschlussComposer.ComposeBeschluss(beschluss));
	}

	[RelayCommand]
	private void OpenVorlage(VorlageProxy vorlage)
	{
		// The setting decides whether attachments are included in the composed submission.
		mediaCommands.OpenComposedMediaCommand.Execute(vorgangComposer.ComposeVorgangMediasByVorlage(vorlage.Vorlage, richSettings.GetBoolean(RichSettingKey.AttachmentsInVorlage)));
	}

	/// <summary>A Vorlage's Idherkunft is the Idtop of its Vorgang.</summary>
	[RelayCommand]
	private void OpenVorgang(VorlageProxy vorlage)
	{
		// If no proceeding exists for that agenda item, nothing opens and no message is shown.
		if (vorgangProvider.HasVorgangByIdTop(vorlage.Vorlage.Idherkunft))
		{
			messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView),
				new Dictionary<string, int> { { "idtop", vorlage.Vorlage.Idherkunft } }, $"vorgang idtop={vorlage.Vorlage.Idherkunft}")));
		}
	}

	/// <summary>
	/// Fetches the meeting anew: every document of it is flagged for download, files no longer
	/// referenced are removed and the agenda is queued. Refused offline and while other updates
	/// are queued, so two refreshes never flag and delete files at the same time.
	/// </summary>
	[RelayCommand]
	private void Aktualisieren()
	{
		if (!onlineStatusService.IsOnline)
		{
			messageBoxService.ShowMessage(strings.GetString("AlertNoConnectionToServerConnectionDisabled"), strings.GetString("Aktualisierung"));
			return;
		}
		if (taskProvider.HasRichTasks())
		{
			messageBoxService.ShowMessage(strings.GetString("AlertWaitForUpdateRunning"), strings.GetString("Aktualisierung"));
			return;
		}

		// Order of steps: reset the meeting, delete unreferenced files for the three type and
		// folder pairs, queue the agenda task, then restart the data worker so it picks up the
		// queue.
		termineProvider.ResetTermin(idTermin);
		documentsProvider.DeleteUnrefFilesOfType("D", "docs");
		documentsProvider.DeleteUnrefFilesOfType("A", "atts");
		documentsProvider.DeleteUnrefFilesOfType("RIM", "files");
		taskProvider.AddTask(GetTopsTask.CreateRichTask(idTermin));
		messenger.Send(new RestartDataServiceWorkerMessage());
	}

	/// <summary>Only absolute http or https links are started.</summary>
	[RelayCommand]
	private void OpenLink(string? link)
	{
		// Other schemes such as file or mailto and relative links are ignored; UseShellExecute
		// hands the URL to the system's default handler.
		if (Uri.TryCreate(link, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
		}
	}

	[RelayCommand]
	private void OpenNotizen()
	{
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(ChatView), new Dictionary<string, object>
		{
			{ "typherkunft", (int)DatabaseObjectType.DBO_TERMIN },
			{ "idherkunft", idTermin },
		}, $"Chat, typherkunft={(int)DatabaseObjectType.DBO_TERMIN}, idherkunft={idTermin}")));
	}

	/// <summary>
	/// Locks the agenda for the faction and opens it for editing on the server; the agenda list
	/// hides until the meeting is reloaded.
	/// </summary>
	[RelayCommand]
	private async Task LockTo()
	{
		try
		{
			// Only ToLockFailedException is caught: its message is shown and the agenda stays
			// visible, while other exceptions propagate.
			await termineProvider.LockFactionTo(idTermin, true);
		}
		catch (ToLockFailedException e)
		{
			logger.Warning(e, "Tagesordnung konnte nicht gesperrt werden");
			messageBoxService.ShowMessage(e.Message);
			return;
		}

		// The endpoint carries a query, so RimViewModel adds no closing slash to it; the tab opens
		// only after the lock succeeded.
		messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(RimView), $"tops?id={idTermin}&edit=1&typ=2", $"tops id={idTermin}")));
		// Only a TerminUpdatedMessage for this meeting clears the lock again.
		IsToLocked = true;
	}

	public void Dispose()
	{
		// Unregistering stops the handlers from reloading this object after it is disposed.
		messenger.UnregisterAll(this);
		Tops.ForEach(t => t.Dispose());
	}
}
