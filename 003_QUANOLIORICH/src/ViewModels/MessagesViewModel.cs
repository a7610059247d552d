/*
 * Drives a WPF chat view for one origin, given by a TypHerkunft value and an IdHerkunft.
 * LoadChannels sorts that origin's channels into three channel areas, OpenChannel fills the
 * message list, and SelectMessage fills the reply list. Commands create, edit, delete and leave
 * channels and send, edit and delete messages. Server calls go through IRimHttpClient and each
 * result is mirrored into a local EF Core context. When offline, messages in channels whose
 * systemgroup has TypHerkunft 102 are stored with negative ids and TasksManager tasks are queued
 * for them. The private Mode property decides which panels are visible, and Broadcaster events
 * rebuild the lists after any change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Core;
using FontAwesome6;
using LibData.classes.Adapters;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.Service;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models.Chat;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;


namespace QUANOLIO_RICH.ViewModels
{
	/// <summary>
	/// Every list shown by the view is an ObservableCollection bound to the UI. Async command
	/// handlers and broadcaster handlers change these lists under the lock objects declared below,
	/// or through the dispatcher.
	/// </summary>
	public class MessagesViewModel : BaseViewModel
	{
		/// <summary>
		/// Headline returns this value when no ErgChannels entry matches the channel of the
		/// selected message.
		/// </summary>
		private readonly string _Headline;

		/// <summary>
		/// The three areas are always addressed by index: 0 holds channels of the systemgroup with
		/// TypHerkunft 102, 1 holds the other systemgroup channels, and 2 holds channels without a
		/// systemgroup. Reordering these entries would break LoadChannels, DeleteChannelAsync and
		/// LeaveChannelAsync.
		/// </summary>
		public ObservableCollection<ChannelArea> ChannelAreas { get; private set; } = new ObservableCollection<ChannelArea>()
		{
			new ChannelArea(EFontAwesomeIcon.Solid_UsersSlash, ChannelArea.Type.PRIVATE, Visibility.Collapsed),
			new ChannelArea(EFontAwesomeIcon.Solid_Building, ChannelArea.Type.SYSTEM, Visibility.Visible),
			new ChannelArea(EFontAwesomeIcon.Solid_Users, ChannelArea.Type.CUSTOM, Visibility.Visible)
		};

		/// <summary>
		/// Holds only top-level messages (IdParent is null) of the open channel. Header entries
		/// built from a plain string are mixed in when IncludeErgaezende is set.
		/// </summary>
		public ObservableCollection<UIMessage> Messages { get; private set; } = new ObservableCollection<UIMessage>();

		/// <summary>
		/// Holds the replies of SelectedMessage and is rebuilt whenever a message is selected or a
		/// message update is broadcast.
		/// </summary>
		public ObservableCollection<UIMessage> ChildrenMessages { get; private set; } = new ObservableCollection<UIMessage>();

		/// <summary>
		/// The selectable systemgroups, groups and Koerperschaften shown in the channel creation,
		/// edit and information panels. SelectedKoerperschaften and EditedChannelName read from it.
		/// </summary>
		public ObservableCollection<UIShareEntity> ShareEntities { get; private set; } = new ObservableCollection<UIShareEntity>();

		/// <summary>
		/// Composer text. Send accepts it only when it holds between 1 and 4000 characters, and
		/// clears it after a successful send.
		/// </summary>
		private string _MessageText = string.Empty;

		/// <summary>
		/// A name the user typed or that a command set. When this is empty, EditedChannelName
		/// builds a name from the current selection.
		/// </summary>
		private string _EditedChannelName;

		private bool _FocusTextBox;

		private readonly IChatProvider Chat;

		private readonly IStringsAdapter Strings;

		private readonly ISCAdapter Settings;

		private readonly IRimHttpClient RimClient;

		/// <summary>
		/// These three locks are registered with BindingOperations.EnableCollectionSynchronization
		/// in the constructor. WPF then takes the same lock when it reads the matching collection,
		/// so code that changes a collection must hold its lock.
		/// </summary>
		private readonly object ChildrenMessagesLock = new object();

		private readonly object MessagesLock = new object();

		private readonly object ChannelsLock = new object();

		/// <summary>
		/// Channels of other origins, each paired with a display name. Filled only when
		/// IncludeErgaezende is true; their messages are shown read-only above the open channel's
		/// own messages.
		/// </summary>
		private readonly List<ChannelOriginName> ErgChannels = new List<ChannelOriginName>();

		/// <summary>
		/// A flat list of every channel LoadChannels fetched, plus the channels in ErgChannels.
		/// Both broadcaster handlers check it to decide whether an event concerns this view.
		/// </summary>
		private readonly List<LibData.zendeNo.DAO.Channel> Channels = new List<LibData.zendeNo.DAO.Channel>();

		/// <summary>
		/// True only for origins of type NOTIZEN when the Rim setting
		/// notizen.channels.relations.show is enabled. It is fixed at construction.
		/// </summary>
		private readonly bool IncludeErgaezende;

		private MessagesViewModel.DisplayMode _Mode;

		private readonly LibData.zendeNo.DAO.Channel.TypHerkunftValue TypHerkunft;

		private readonly int IdHerkunft;

		private UIMessage _SelectedMessage;

		private LibData.zendeNo.DAO.Channel _SelectedChannel;

		private LibData.zendeNo.DAO.Channel _EditChannel;

		/// <summary>
		/// Set by AddChannel. ChannelCreateDescription, ChannelCreateVisibility,
		/// EditChannelNameVisbility and SaveChannel choose their behaviour from it.
		/// </summary>
		private ChannelArea.Type CurrentChannelCreationType;

		/// <summary>
		/// Each command field backs a public property whose setter raises change notification. All
		/// of them are created once in the constructor.
		/// </summary>
		private RelayCommand<ChannelArea.Type?> _AddChannelCommand;

		private RelayCommand<LibData.zendeNo.DAO.Channel> _OpenChannelCommand;

		private RelayCommand<LibData.zendeNo.DAO.Channel> _ChannelInformationCommand;

		private RelayCommand<LibData.zendeNo.DAO.Channel> _ChannelEditCommand;

		private RelayCommand<LibData.zendeNo.DAO.Channel> _ChannelDeleteCommand;

		private RelayCommand<LibData.zendeNo.DAO.Channel> _ChannelLeaveCommand;

		private RelayCommand<LibData.zendeNo.DAO.Message> _MessageEditCommand;

		private RelayCommand<LibData.zendeNo.DAO.Message> _MessageDeleteCommand;

		private RelayCommand<UIMessage> _SelectMessageCommand;

		private RelayCommand _SendCommand;

		private RelayCommand _BackCommand;

		private RelayCommand _SaveChannelCommand;

		private RelayCommand _SelectionChangedCommand;

		/// <summary>
		/// Flattens the selected share entities into one list. First come Koerperschaften selected
		/// directly, then the members of selected groups, then the members of selected
		/// systemgroups. Duplicates are kept: a person picked directly and also through a selected
		/// group of two appears twice, so the list has three entries for two distinct people.
		/// </summary>
		private List<LibData.zendeNo.DAO.Koerperschaft> SelectedKoerperschaften
		{
			get
			{
				if (ShareEntities == null)
				{
					return null;
				}
				// Only entries of the Koerperschaft type are taken here; group and systemgroup
				// entries are expanded below through their link collections.
				List<LibData.zendeNo.DAO.Koerperschaft> list = (from s in ShareEntities
															  where s.Koerperschaft != null && s.Selected
															  select s.Koerperschaft).ToList<LibData.zendeNo.DAO.Koerperschaft>();
				foreach (List<LibData.zendeNo.DAO.GruppeKoerperschaft> list2 in from s in ShareEntities
																			 where s.Gruppe != null && s.Selected
																			 select s.Gruppe.GruppeKoerperschaften)
				{
					list.AddRange(from gk in list2
								  select gk.Koerperschaft);
				}
				foreach (List<LibData.zendeNo.DAO.SystemgroupKoerperschaft> list3 in from s in ShareEntities
																				   where s.Systemgroup != null && s.Selected
																				   select s.Systemgroup.SystemgroupKoerperschaften)
				{
					list.AddRange(from sk in list3
								  select sk.Koerperschaft);
				}
				return list;
			}
		}

		public string Headline
		{
			get
			{
				// Looks for the ErgChannels entry whose channel id equals the IdChannel of the
				// selected message, using -1 when nothing is selected. SingleOrDefault throws if
				// two entries share that id.
				return this.ErgChannels.SingleOrDefault((ChannelOriginName cn) => cn.Channel.Id == (this.SelectedMessage?.Message?.IdChannel ?? -1))?.Name ?? this._Headline;
			}
		}

		public string ChannelName
		{
			get
			{
				// Without a selected message the systemgroup name wins over the channel's own
				// name. With a selected message the localized ChatDiscussion text is placed in
				// front, giving for example "Discussion > General".
				if (this.SelectedMessage == null)
				{
					return this.SelectedChannel?.Systemgroup?.Name ?? this.SelectedChannel?.Name;
				}
				string text = this.Strings.GetString("ChatDiscussion");
				string str = " > ";
				string text2 = this.SelectedChannel?.Systemgroup?.Name ?? this.SelectedChannel?.Name ?? string.Empty;
				return text + str + text2;
			}
		}

		public string ChannelInformationHeader
		{
			get
			{
				// Creation and edit share one header; the information panel has its own. Every
				// other mode yields an empty string.
				if (this.Mode == MessagesViewModel.DisplayMode.ChannelCreation || this.Mode == MessagesViewModel.DisplayMode.ChannelEdit)
				{
					return this.Strings.GetString("ChatChannelCreateHeader");
				}
				if (this.Mode == MessagesViewModel.DisplayMode.ChannelInformation)
				{
					return this.Strings.GetString("ChatChannelInformationHeader");
				}
				return string.Empty;
			}
		}

		public string ChannelCreateDescription
		{
			get
			{
				// SYSTEM is checked before the edit mode, so a leftover SYSTEM creation type shows
				// the system description even while a channel is being edited.
				if (this.CurrentChannelCreationType == ChannelArea.Type.SYSTEM)
				{
					return this.Strings.GetString("ChatChannelCreateSystemDescription");
				}
				if (this.CurrentChannelCreationType == ChannelArea.Type.CUSTOM || this.Mode == MessagesViewModel.DisplayMode.ChannelEdit)
				{
					return this.Strings.GetString("ChatChannelCreateCustomDescription");
				}
				return string.Empty;
			}
		}

		public string MessageText
		{
			get
			{
				return this._MessageText;
			}
			set
			{
				base.SetProperty<string>(ref this._MessageText, value, "MessageText", null);
			}
		}

		public string MessageNullText
		{
			get
			{
				bool? flag;
				// The reply placeholder is chosen only when a message is selected and its IsChild
				// flag is set. With no selection the flag defaults to false and the normal
				// placeholder is returned.
				if (this.SelectedMessage == null)
				{
					flag = null;
				}
				else
				{
					UIMessage selectedMessage = this.SelectedMessage;
					flag = ((selectedMessage != null) ? new bool?(selectedMessage.IsChild) : null);
				}
				bool valueOrDefault = flag.GetValueOrDefault();
				if (valueOrDefault)
				{
					return this.Strings.GetString("ChatMessageInputPlaceholderResponse");
				}
				return this.Strings.GetString("ChatMessageInputPlaceholder");
			}
		}

		public string EditedChannelName
		{
			get
			{
				// An explicit name always wins. Otherwise a name is derived from the selected
				// share entities.
				if (!string.IsNullOrEmpty(this._EditedChannelName))
				{
					return this._EditedChannelName;
				}
				UIShareEntity[] array = (from s in this.ShareEntities
										 where s.Selected
										 select s).ToArray<UIShareEntity>();
				string text = string.Empty;
				UIShareEntity uishareEntity;
				// With exactly one selected entity, its group name, systemgroup name or Nachname
				// is returned. An entity of any other type yields an empty string.
				if (array.Length == 1)
				{
					uishareEntity = array[0];
					switch (uishareEntity.EntityType)
					{
						case UIShareEntity.Type.GROUP:
							text = uishareEntity.Gruppe.Name;
							break;
						case UIShareEntity.Type.SYSTEMGROUP:
							text = uishareEntity.Systemgroup.Name;
							break;
						case UIShareEntity.Type.KOERPERSCHAFT:
							text = uishareEntity.Koerperschaft.Nachname;
							break;
					}
					return text;
				}
				// With zero or several selected entities, the non-empty Nachname values of all
				// resolved Koerperschaften are joined. For example "Meier, Schulz" results from
				// two selected people, and no selection gives an empty string.
				text = string.Join(", ",
					from k in this.SelectedKoerperschaften
					where !string.IsNullOrEmpty(k.Nachname)
					select k.Nachname);
				// Results longer than 255 characters are cut to 252 characters plus "...", so the
				// returned name never exceeds 255 characters.
				if (text.Length > 255)
				{
					return text.Substring(0, 252) + "...";
				}
				return text;
			}
			set
			{
				base.SetProperty<string>(ref this._EditedChannelName, value, "EditedChannelName", null);
			}
		}

		public bool EditChannelReadonly
		{
			get
			{
				// Name and member fields are editable only while a channel is being created or
				// edited.
				return this.Mode != MessagesViewModel.DisplayMode.ChannelEdit && this.Mode != MessagesViewModel.DisplayMode.ChannelCreation;
			}
		}

		public Visibility OverviewVisibility
		{
			get
			{
				if (this.Mode != MessagesViewModel.DisplayMode.Overview)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility ChannelVisibility
		{
			get
			{
				// The channel panel stays visible while replies are shown. MessagesVisibility and
				// ChildMessagesVisibility then switch between the two lists inside it.
				if (this.Mode != MessagesViewModel.DisplayMode.Channel && this.Mode != MessagesViewModel.DisplayMode.Responses)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility ChannelInformationVisibility
		{
			get
			{
				if (this.Mode != MessagesViewModel.DisplayMode.ChannelInformation && this.Mode != MessagesViewModel.DisplayMode.ChannelEdit && this.Mode != MessagesViewModel.DisplayMode.ChannelCreation)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility MessagesVisibility
		{
			get
			{
				if (this.Mode != MessagesViewModel.DisplayMode.Channel)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility ChildMessagesVisibility
		{
			get
			{
				if (this.Mode != MessagesViewModel.DisplayMode.Responses)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility NoMessagesPlaceholderVisibility
		{
			get
			{
				// Re-evaluated through the CollectionChanged handler that the constructor attaches
				// to Messages.
				if (this.Messages.Count != 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility NoRepliesPlaceholderVisibility
		{
			get
			{
				// Re-evaluated through the CollectionChanged handler on ChildrenMessages.
				if (this.ChildrenMessages.Count != 0)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility EditButtonVisibility
		{
			get
			{
				// Only custom channels can be edited, and only from the information panel.
				// SelectedChannel is dereferenced whenever Mode is ChannelInformation.
				if (this.Mode != MessagesViewModel.DisplayMode.ChannelInformation || !this.SelectedChannel.IsCustomChannel)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility SaveButtonVisibility
		{
			get
			{
				if (this.Mode != MessagesViewModel.DisplayMode.ChannelEdit && this.Mode != MessagesViewModel.DisplayMode.ChannelCreation)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility ChannelCreateVisibility
		{
			get
			{
				// Visible during SYSTEM or CUSTOM creation and during editing. The creation type
				// stays set after AddChannel, so it keeps this visible until the type changes.
				if (this.CurrentChannelCreationType != ChannelArea.Type.SYSTEM && this.CurrentChannelCreationType != ChannelArea.Type.CUSTOM && this.Mode != MessagesViewModel.DisplayMode.ChannelEdit)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility EditChannelNameVisbility
		{
			get
			{
				// The name field is shown for CUSTOM creation and in the information and edit
				// modes. SYSTEM creation takes its name from the chosen systemgroup.
				if (this.CurrentChannelCreationType != ChannelArea.Type.CUSTOM && this.Mode != MessagesViewModel.DisplayMode.ChannelInformation && this.Mode != MessagesViewModel.DisplayMode.ChannelEdit)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public Visibility EditGridVisibility
		{
			get
			{
				// Messages taken from ErgChannels carry IsReadonly, and SelectMessage passes that
				// flag to their replies. The input grid is then hidden, so no reply can be typed
				// to another origin's thread.
				if (this.SelectedMessage?.IsReadonly ?? false)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public bool ClosePopupMenu
		{
			get
			{
				// Always false. The channel commands raise a change notification for this property
				// before doing their work, which makes the view read false again.
				return false;
			}
		}

		public bool FocusTextBox
		{
			get
			{
				return this._FocusTextBox;
			}
			set
			{
				base.SetProperty<bool>(ref this._FocusTextBox, value, "FocusTextBox", null);
			}
		}

		/// <summary>
		/// Private, so the view never sets Mode directly; it only reacts to the notifications
		/// raised here. The setter writes the field without an equality check, resets FocusTextBox
		/// to false and then notifies every property derived from the mode.
		/// </summary>
		private MessagesViewModel.DisplayMode Mode
		{
			get
			{
				return this._Mode;
			}
			set
			{
				this._Mode = value;
				// OpenChannel sets FocusTextBox back to true only after assigning Mode, because
				// this line would otherwise undo it.
				this.FocusTextBox = false;
				base.OnPropertyChanged("Headline");
				base.OnPropertyChanged("OverviewVisibility");
				base.OnPropertyChanged("ChannelVisibility");
				base.OnPropertyChanged("ChannelInformationVisibility");
				base.OnPropertyChanged("ChannelCreateDescription");
				base.OnPropertyChanged("ChannelCreateVisibility");
				base.OnPropertyChanged("EditButtonVisibility");
				base.OnPropertyChanged("SaveButtonVisibility");
				base.OnPropertyChanged("MessagesVisibility");
				base.OnPropertyChanged("ChildMessagesVisibility");
				base.OnPropertyChanged("ChannelInformationHeader");
				base.OnPropertyChanged("EditChannelReadonly");
				base.OnPropertyChanged("EditedChannelName");
				base.OnPropertyChanged("EditChannelNameVisbility");
				base.OnPropertyChanged("EditGridVisibility");
			}
		}

		public UIMessage SelectedMessage
		{
			get
			{
				return this._SelectedMessage;
			}
			set
			{
				// Besides the property itself, the two list visibilities, the input placeholder
				// and the channel title depend on the selected message, so they are notified as
				// well.
				base.SetProperty<UIMessage>(ref this._SelectedMessage, value, "SelectedMessage", null);
				base.OnPropertyChanged("MessagesVisibility");
				base.OnPropertyChanged("ChildMessagesVisibility");
				base.OnPropertyChanged("MessageNullText");
				base.OnPropertyChanged("ChannelName");
			}
		}

		public LibData.zendeNo.DAO.Channel SelectedChannel
		{
			get
			{
				return this._SelectedChannel;
			}
			set
			{
				// The overview, title and message placeholders depend on the open channel. Setting
				// the channel to null is how Back returns to the overview.
				base.SetProperty<LibData.zendeNo.DAO.Channel>(ref this._SelectedChannel, value, "SelectedChannel", null);
				base.OnPropertyChanged("OverviewVisibility");
				base.OnPropertyChanged("ChannelsVisibility");
				base.OnPropertyChanged("ChannelName");
				base.OnPropertyChanged("MessagesVisibility");
				base.OnPropertyChanged("NoMessagesPlaceholderVisibility");
			}
		}

		/// <summary>
		/// Non-null only while a channel is being edited. Back and SaveChannel use it to tell
		/// editing apart from creation, and it is cleared after a successful save or on leaving the
		/// editor.
		/// </summary>
		private LibData.zendeNo.DAO.Channel EditChannel
		{
			get
			{
				return this._EditChannel;
			}
			set
			{
				this._EditChannel = value;
				base.OnPropertyChanged("ChannelInformationVisibility");
				base.OnPropertyChanged("EditButtonVisibility");
			}
		}

		public RelayCommand<ChannelArea.Type?> AddChannelCommand
		{
			get
			{
				return this._AddChannelCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<ChannelArea.Type?>>(ref this._AddChannelCommand, value, "AddChannelCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Channel> OpenChannelCommand
		{
			get
			{
				return this._OpenChannelCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Channel>>(ref this._OpenChannelCommand, value, "OpenChannelCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Channel> ChannelInformationCommand
		{
			get
			{
				return this._ChannelInformationCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Channel>>(ref this._ChannelInformationCommand, value, "ChannelInformationCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Channel> ChannelEditCommand
		{
			get
			{
				return this._ChannelEditCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Channel>>(ref this._ChannelEditCommand, value, "ChannelEditCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Channel> ChannelDeleteCommand
		{
			get
			{
				return this._ChannelDeleteCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Channel>>(ref this._ChannelDeleteCommand, value, "ChannelDeleteCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Channel> ChannelLeaveCommand
		{
			get
			{
				return this._ChannelLeaveCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Channel>>(ref this._ChannelLeaveCommand, value, "ChannelLeaveCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Message> MessageEditCommand
		{
			get
			{
				return this._MessageEditCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Message>>(ref this._MessageEditCommand, value, "MessageEditCommand", null);
			}
		}

		public RelayCommand<LibData.zendeNo.DAO.Message> MessageDeleteCommand
		{
			get
			{
				return this._MessageDeleteCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<LibData.zendeNo.DAO.Message>>(ref this._MessageDeleteCommand, value, "MessageDeleteCommand", null);
			}
		}

		public RelayCommand<UIMessage> SelectMessageCommand
		{
			get
			{
				return this._SelectMessageCommand;
			}
			set
			{
				base.SetProperty<RelayCommand<UIMessage>>(ref this._SelectMessageCommand, value, "SelectMessageCommand", null);
			}
		}

		public RelayCommand SendCommand
		{
			get
			{
				return this._SendCommand;
			}
			set
			{
				base.SetProperty<RelayCommand>(ref this._SendCommand, value, "SendCommand", null);
			}
		}

		public RelayCommand BackCommand
		{
			get
			{
				return this._BackCommand;
			}
			set
			{
				base.SetProperty<RelayCommand>(ref this._BackCommand, value, "BackCommand", null);
			}
		}

		public RelayCommand SaveChannelCommand
		{
			get
			{
				return this._SaveChannelCommand;
			}
			set
			{
				base.SetProperty<RelayCommand>(ref this._SaveChannelCommand, value, "SaveChannelCommand", null);
			}
		}

		public RelayCommand SelectionChangedCommand
		{
			get
			{
				return this._SelectionChangedCommand;
			}
			set
			{
				base.SetProperty<RelayCommand>(ref this._SelectionChangedCommand, value, "SelectionChangedCommand", null);
			}
		}

		/// <summary>
		/// Resolves the dependencies from the shared DependencyContainerRich.Providers and hands
		/// all arguments to the main constructor.
		/// </summary>
		public MessagesViewModel(LibData.zendeNo.DAO.Channel.TypHerkunftValue typHerkunft, int idHerkunft, int idChannel = -1, int idMessage = -1, string headline = "")
			: this(DependencyContainerRich.Providers, typHerkunft, idHerkunft, idChannel, idMessage, headline)
		{
		}

		/// <summary>
		/// Passing idChannel and idMessage of -1 opens the overview. A valid idChannel opens that
		/// channel, and a valid idMessage additionally opens the reply thread that contains that
		/// message.
		/// </summary>
		public MessagesViewModel(IDependencyContainerRich dependencies, LibData.zendeNo.DAO.Channel.TypHerkunftValue typHerkunft, int idHerkunft, int idChannel = -1, int idMessage = -1, string headline = "") : base(dependencies)
		{
			this.RimClient = dependencies.RimHttpClient;
			this.Chat = dependencies.ChatProvider;
			this.Strings = dependencies.StringsAdapter;
			this.Settings = dependencies.SCAdapter;
			// Strings is assigned on the line before, and this check needs it.
			this.IncludeErgaezende = typHerkunft == LibData.zendeNo.DAO.Channel.TypHerkunftValue.NOTIZEN && this.Strings.GetRimBool("notizen.channels.relations.show");
			// Registered before any collection is filled, so background updates made under these
			// locks are already synchronized with WPF.
			BindingOperations.EnableCollectionSynchronization(this.ChildrenMessages, this.ChildrenMessagesLock);
			BindingOperations.EnableCollectionSynchronization(this.Messages, this.MessagesLock);
			BindingOperations.EnableCollectionSynchronization(this.ChannelAreas, this.ChannelsLock);
			// Messages and ChildrenMessages keep their instances for the lifetime of the view
			// model, because their setters are private and never called. These handlers therefore
			// stay attached and keep the placeholder visibility current.
			this.Messages.CollectionChanged += delegate (object e, NotifyCollectionChangedEventArgs sender)
			{
				base.OnPropertyChanged("NoMessagesPlaceholderVisibility");
			};
			this.ChildrenMessages.CollectionChanged += delegate (object e, NotifyCollectionChangedEventArgs sender)
			{
				base.OnPropertyChanged("NoRepliesPlaceholderVisibility");
			};
			this.AddChannelCommand = new RelayCommand<ChannelArea.Type?>(new Action<ChannelArea.Type?>(this.AddChannel));
			this.OpenChannelCommand = new RelayCommand<LibData.zendeNo.DAO.Channel>(new Action<LibData.zendeNo.DAO.Channel>(this.OpenChannel));
			this.ChannelInformationCommand = new RelayCommand<LibData.zendeNo.DAO.Channel>(new Action<LibData.zendeNo.DAO.Channel>(this.ChannelInformation));
			this.ChannelEditCommand = new RelayCommand<LibData.zendeNo.DAO.Channel>(new Action<LibData.zendeNo.DAO.Channel>(this.ChannelEdit));
			this.ChannelDeleteCommand = new RelayCommand<LibData.zendeNo.DAO.Channel>(new Action<LibData.zendeNo.DAO.Channel>(this.ChannelDelete));
			this.ChannelLeaveCommand = new RelayCommand<LibData.zendeNo.DAO.Channel>(new Action<LibData.zendeNo.DAO.Channel>(this.ChannelLeave));
			this.MessageEditCommand = new RelayCommand<LibData.zendeNo.DAO.Message>(new Action<LibData.zendeNo.DAO.Message>(this.MessageEdit));
			this.MessageDeleteCommand = new RelayCommand<LibData.zendeNo.DAO.Message>(new Action<LibData.zendeNo.DAO.Message>(this.MessageDelete));
			this.SelectMessageCommand = new RelayCommand<UIMessage>(new Action<UIMessage>(this.SelectMessage));
			this.SendCommand = new RelayCommand(new Action(this.Send));
			this.BackCommand = new RelayCommand(new Action(this.Back));
			this.SaveChannelCommand = new RelayCommand(new Action(this.SaveChannel));
			this.SelectionChangedCommand = new RelayCommand(new Action(this.SelectionChanged));
			// The handlers are subscribed here right away. SubscribeBroadcaster unsubscribes
			// before it subscribes, so a later call does not add a second handler.
			global::LibData.Service.Broadcaster.UpdatedMessage += new global::LibData.Service.Broadcaster.UpdatedMessageEventHandler(this.Broadcaster_UpdatedMessage);
			global::LibData.Service.Broadcaster.UpdatedChannel += new global::LibData.Service.Broadcaster.UpdatedChannelEventHandler(this.Broadcaster_UpdatedChannel);
			this._Headline = headline;
			this.TypHerkunft = typHerkunft;
			this.IdHerkunft = idHerkunft;
			// Channels are loaded before the optional channel is opened. Channels and ErgChannels
			// must be filled for OpenChannel and the broadcaster filter to work.
			this.LoadChannels();
			if (idChannel > -1)
			{
				LibData.zendeNo.DAO.Channel channel = this.Chat.GetChannel(idChannel);
				if (channel == null)
				{
					// A requested channel that the provider cannot find aborts construction with
					// the localized refresh error.
					throw new Exception(this.Strings.GetString("ChatErrorMessageOverviewRefresh"));
				}
				this.OpenChannel(channel);
				if (idMessage > -1)
				{
					// GetParentMessage yields the top of the thread the requested message belongs
					// to. Selecting it shows the whole thread, and nothing happens if no parent is
					// found.
					LibData.zendeNo.DAO.Message parentMessage = this.Chat.GetParentMessage(idMessage);
					if (parentMessage != null)
					{
						this.SelectMessage(new UIMessage(parentMessage, this.Strings, this.Chat, this.Settings));
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds all three channel areas and the flat Channels list from the provider, then adds
		/// placeholder channels and, for NOTIZEN origins, the related channels of other origins. It
		/// clears everything first, so calling it again replaces rather than appends.
		/// </summary>
		private void LoadChannels()
		{
			List<LibData.zendeNo.DAO.Systemgroup> systemGroups = this.Chat.GetSystemGroups();
			List<LibData.zendeNo.DAO.Channel> channels = this.Chat.GetChannels((int)this.TypHerkunft, new int?(this.IdHerkunft));
			this.ChannelAreas[0].Channels.Clear();
			this.ChannelAreas[1].Channels.Clear();
			this.ChannelAreas[2].Channels.Clear();
			this.Channels.Clear();
			// Systemgroup channels are sorted by newest message first and renamed after their
			// systemgroup. The systemgroup's TypHerkunft decides between area 0 (value 102) and
			// area 1 (any other value).
			foreach (LibData.zendeNo.DAO.Channel channel in from c in channels
														  where c.Systemgroup != null
														  orderby c.LastModifiedMessageDate descending
														  select c)
			{
				channel.Name = channel.Systemgroup.Name;
				if (channel.Systemgroup.TypHerkunft == 102)
				{
					this.ChannelAreas[0].Channels.Add(channel);
				}
				else
				{
					this.ChannelAreas[1].Channels.Add(channel);
				}
			}
			// When the origin has no channel yet for the systemgroup with TypHerkunft 102, an
			// unsaved channel object built from that systemgroup is shown instead. Send treats a
			// channel with Id 0 as not yet created and creates it on first use.
			if (this.ChannelAreas[0].Channels.Count == 0)
			{
				LibData.zendeNo.DAO.Systemgroup systemgroup = systemGroups.FirstOrDefault((LibData.zendeNo.DAO.Systemgroup g) => g.TypHerkunft == 102);
				if (systemgroup != null)
				{
					this.ChannelAreas[0].Channels.Add(new LibData.zendeNo.DAO.Channel(this.Strings.GetString("ChatChannelPrivate"), (int)this.TypHerkunft, this.IdHerkunft, this.Settings.ID, systemgroup.Id)
					{
						Systemgroup = systemgroup
					});
				}
			}
			// In the same way, an unsaved channel for the systemgroup with TypHerkunft 101 is put
			// at the top of area 1 unless a channel of that systemgroup is already listed.
			LibData.zendeNo.DAO.Systemgroup systemgroup2 = systemGroups.FirstOrDefault((LibData.zendeNo.DAO.Systemgroup g) => g.TypHerkunft == 101);
			if (systemgroup2 != null && this.ChannelAreas[1].Channels.FirstOrDefault((LibData.zendeNo.DAO.Channel c) => c.IdSystemgroup == systemgroup2.Id) == null)
			{
				this.ChannelAreas[1].Channels.Insert(0, new LibData.zendeNo.DAO.Channel(this.Strings.GetString("ChatChannelGeneral"), (int)this.TypHerkunft, this.IdHerkunft, this.Settings.ID, systemgroup2.Id)
				{
					Systemgroup = systemgroup2
				});
			}
			// Channels without a systemgroup go to area 2, newest message first.
			this.AddRangeToObservableCollection<LibData.zendeNo.DAO.Channel>(this.ChannelAreas[2].Channels, from c in channels
																										  where c.IdSystemgroup == null
																										  orderby c.LastModifiedMessageDate descending
																										  select c);
			this.Channels.AddRange(channels);
			// Loads the Vorlagen related to this origin and labels each one "Nummer - Betreff",
			// ordered by Nummer. It then takes every channel of the same TypHerkunft, from any
			// origin, whose systemgroup also occurs among this origin's channels, and joins each
			// channel to a Vorlage whose Idherkunft equals the channel's IdHerkunft. Custom
			// channels are dropped from the result.
			if (this.IncludeErgaezende)
			{
				this.ErgChannels.Clear();
				try
				{
					List<LibData.zendeNo.DAO.Media> ergaenzendeVorlagen = this.Chat.GetErgaenzendeVorlagen(this.IdHerkunft);
					var erVorlagenData = from m in ergaenzendeVorlagen
										 orderby m.Nummer
										 select new { IdTop = m.Idherkunft, Name = m.Nummer + " - " + m.Betreff };
					int[] idSysteGroups = (from c in channels
										   where c.IdSystemgroup != null
										   select c.IdSystemgroup.Value).ToArray<int>();
					// Single throws when two Vorlagen share an Idherkunft. That exception, like
					// any failure of the provider calls, ends in the catch below, which logs it
					// and continues with the channel lists built so far.
					this.ErgChannels.AddRange(from c in erVorlagenData.Join(from c in this.Chat.GetChannels((int)this.TypHerkunft, null)
																			where c.IdSystemgroup != null && idSysteGroups.Contains(c.IdSystemgroup.Value)
																			select c, e => e.IdTop, (LibData.zendeNo.DAO.Channel c) => c.IdHerkunft, (e, c) => c)
											  where !c.IsCustomChannel
											  select new ChannelOriginName(c, erVorlagenData.Single(e => e.IdTop == c.IdHerkunft).Name));
					this.Channels.AddRange((from e in this.ErgChannels
											select e.Channel).ToList<LibData.zendeNo.DAO.Channel>());
				}
				catch (Exception ex)
				{
					global::LibData.Tools.Logging.LogException(string.Format("Vorgang zu Notizen 2.0 mit IdTop {0} kann nicht gefunden werden.", this.IdHerkunft), global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				}
				// Every systemgroup used by non-private related channels must appear in area 1 so
				// it can be opened. Where a systemgroup is missing, an unsaved channel is added,
				// named after the systemgroup and dated with the newest message date of the group.
				using (IEnumerator<IGrouping<int?, ChannelOriginName>> enumerator = (from cn in this.ErgChannels
																					 where !cn.Channel.IsPrivateChannel
																					 select cn).GroupBy((ChannelOriginName c) => c.Channel.IdSystemgroup).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IGrouping<int?, ChannelOriginName> group = enumerator.Current;
						if (!this.ChannelAreas[1].Channels.Any(delegate (LibData.zendeNo.DAO.Channel c)
						{
							int? idSystemgroup = c.IdSystemgroup;
							int? key = group.Key;
							// Nullable equality: a channel matches when both ids are null or both
							// hold the same value.
							return (idSystemgroup.GetValueOrDefault() == key.GetValueOrDefault()) & (idSystemgroup != null == (key != null));
						}))
						{
							this.ChannelAreas[1].Channels.Add(new LibData.zendeNo.DAO.Channel
							{
								Name = group.First<ChannelOriginName>().Channel.Systemgroup.Name,
								IdSystemgroup = group.Key,
								LastModifiedMessageDate = group.OrderByDescending((ChannelOriginName g) => g.Channel.LastModifiedMessageDate).First<ChannelOriginName>().Channel.LastModifiedMessageDate
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes a message that exists only locally, meaning it has a negative id and was never
		/// sent. The row is removed together with pending tasks whose Action is 51, 52, 53 or 54
		/// and whose Parameters equal "id=&lt;message id&gt;".
		/// </summary>
		private MessageModel DeleteLocalMessage(LibData.zendeNo.DAO.Message message)
		{
			using (RichDbContextBase richDbContextBase = RichDbContextProvider.CreateContext())
			{
				List<int> taskActionList = new List<int> { 51, 52, 53, 54 };
				richDbContextBase.Messages.Remove(richDbContextBase.Messages.SingleOrDefault((LibData.zendeNo.DAO.Message m) => m.Id == message.Id));
				richDbContextBase.RemoveRange(from t in richDbContextBase.RichTasks
											  where taskActionList.Contains(t.Action) && t.Parameters == string.Format("id={0}", message.Id)
											  select t);
				// A model marked as deleted at the current time is returned only when the context
				// wrote at least one change. Otherwise null is returned, and MessageDelete shows
				// its error.
				if (0 < richDbContextBase.SaveChanges())
				{
					message.Geloescht = new DateTime?(DateTime.Now);
					return message.ToMessageModel();
				}
			}
			return null;
		}

		/// <summary>
		/// Handles deleting a server message while offline. The local copy is marked with
		/// Geloescht, pending tasks of actions 51 to 54 for that id are dropped, and a
		/// DELETE_MESSAGE_1 task is queued so the deletion is sent later.
		/// </summary>
		private MessageModel AddDeleteMessageTask(LibData.zendeNo.DAO.Message message)
		{
			using (RichDbContextBase richDbContextBase = RichDbContextProvider.CreateContext())
			{
				List<int> taskActionList = new List<int> { 51, 52, 53, 54 };
				LibData.zendeNo.DAO.Message message2 = richDbContextBase.Messages.SingleOrDefault((LibData.zendeNo.DAO.Message m) => m.Id == message.Id);
				message2.Geloescht = new DateTime?(DateTime.Now);
				richDbContextBase.Messages.Update(message2);
				richDbContextBase.RemoveRange(from t in richDbContextBase.RichTasks
											  where taskActionList.Contains(t.Action) && t.Parameters == string.Format("id={0}", message.Id)
											  select t);
				richDbContextBase.SaveChanges();
			}
			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{
					"id",
					message.Id.ToString()
				}
			};
			TasksManager.AddTask(TasksManager.TaskType.DELETE_MESSAGE_1, string.Format("DELETE Message {0}", message.Id), parameters);
			// The returned model is marked deleted whether or not SaveChanges above wrote
			// anything.
			message.Geloescht = new DateTime?(DateTime.Now);
			return message.ToMessageModel();
		}

		/// <summary>
		/// Deletes a message on the server. A null response and any exception, which is logged,
		/// both give null, and MessageDelete reports null as a failure.
		/// </summary>
		private async Task<MessageModel> DeleteMessageAsync(int id)
		{
			MessageModel result;
			try
			{
				MessageModel messageModel = await this.RimClient.DeleteMessage(id);
				if (messageModel == null)
				{
					result = null;
				}
				else
				{
					result = messageModel;
				}
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Löschen einer Nachricht", global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Creates a channel row locally with a negative id, for use while offline. A counter of 0
		/// gives id -1, and 1 gives -2; a counter that is already negative is used as it is.
		/// </summary>
		private LibData.zendeNo.DAO.Channel CreateLocalChannel(int idHerkunft, int typHerkunft, int idSystemgroup)
		{
			int num = UserSettings.ReadInt("chat.offline.channels.counter", 0);
			// The counter is advanced before the insert, so a failed insert still uses up its
			// number and the next channel gets a fresh id.
			UserSettings.Write("chat.offline.channels.counter", num + 1);
			LibData.zendeNo.DAO.Channel channel = new LibData.zendeNo.DAO.Channel
			{
				Id = num < 0 ? num : -(num + 1),
				TypHerkunft = typHerkunft,
				IdHerkunft = idHerkunft,
				IdSystemgroup = new int?(idSystemgroup),
				IdBesitzer = new int?(this.Settings.ID),
				Erstellt = DateTime.Now,
				Geaendert = new DateTime?(DateTime.Now)
			};
			// The stored channel is read back through the provider. Any exception here is
			// swallowed, and the method returns null, which Send reports as an error.
			try
			{
				using (RichDbContextBase richDbContextBase = RichDbContextProvider.CreateContext())
				{
					richDbContextBase.Channels.Add(channel);
					richDbContextBase.SaveChanges();
				}
				return this.Chat.GetChannel(channel.Id);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// A system channel is created on the server from the origin and a systemgroup id alone;
		/// name and members are not sent.
		/// </summary>
		private Task<LibData.zendeNo.DAO.Channel> PostSystemChannel(int idHerkunft, int typHerkunft, int idSystemgroup)
		{
			return this.PostChannelAsync(new
			{
				IdHerkunft = idHerkunft,
				TypHerkunft = typHerkunft,
				SystemgroupId = idSystemgroup
			});
		}

		/// <summary>
		/// Posts the given parameter object and stores the returned channel locally, with one
		/// ChannelKoerperschaft link per member id. It returns the provider's copy of the channel.
		/// A null response, a save that wrote nothing, or any logged exception all yield null.
		/// </summary>
		private async Task<LibData.zendeNo.DAO.Channel> PostChannelAsync(object parameter)
		{
			LibData.zendeNo.DAO.Channel result;
			try
			{
				ChannelModel postResponse = await this.RimClient.PostChannel(parameter);
				if (postResponse == null)
				{
					result = null;
				}
				else
				{
					using (RichDbContextBase context = RichDbContextProvider.CreateContext())
					{
						LibData.zendeNo.DAO.Channel apiChannel = new LibData.zendeNo.DAO.Channel(postResponse);
						apiChannel.ChannelKoerperschaften.AddRange(from m in postResponse.Members
																   select new LibData.zendeNo.DAO.ChannelKoerperschaft
																   {
																	   ChannelId = apiChannel.Id,
																	   KoerperschaftId = m
																   });
						context.Channels.Add(apiChannel);
						if (context.SaveChanges() == 0)
						{
							result = null;
						}
						else
						{
							// Raising UpdatedChannel lets every open MessagesViewModel, this one
							// included, reload its channels through Broadcaster_UpdatedChannel.
							Broadcaster.Raise_UpdatedChannel(postResponse);
							result = this.Chat.GetChannel(postResponse.Id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Erstellen eines Channels", global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Stores a message locally with a negative id from its own offline counter, using the same
		/// numbering as CreateLocalChannel. It returns null when nothing was saved.
		/// </summary>
		private LibData.zendeNo.DAO.Message CreateLocalMessage(int channelId, string text, int? idParent)
		{
			int num = UserSettings.ReadInt("chat.offline.messages.counter", 0);
			UserSettings.Write("chat.offline.messages.counter", num + 1);
			LibData.zendeNo.DAO.Message message = new LibData.zendeNo.DAO.Message
			{
				Id = num < 0 ? num : -(num + 1),
				IdChannel = channelId,
				IdParent = idParent,
				IdKoerperschaft = this.Settings.ID,
				Text = text,
				Erstellt = DateTime.Now,
				Geaendert = new DateTime?(DateTime.Now)
			};
			LibData.zendeNo.DAO.Message result;
			using (RichDbContextBase richDbContextBase = RichDbContextProvider.CreateContext())
			{
				richDbContextBase.Messages.Add(message);
				if (richDbContextBase.SaveChanges() == 0)
				{
					result = null;
				}
				else
				{
					// Broadcasting the new message makes open views rebuild their lists, so the
					// offline message appears at once.
					Broadcaster.Raise_UpdatedMessage(message);
					result = message;
				}
			}
			return result;
		}

		/// <summary>
		/// Posts a message to the server, then stores the response locally and broadcasts it.
		/// ParentId is sent only for a non-null parent id of 0 or more; Send passes null for
		/// top-level messages, which drops the field. Failures are logged and rethrown, so Send can
		/// show its error.
		/// </summary>
		private async Task<MessageModel> PostMessageAsync(int idChannel, string text, int? idParent = -1)
		{
			MessageModel result;
			try
			{
				object obj;
				if (idParent != null && idParent.Value > -1)
				{
					obj = new
					{
						ChannelId = idChannel,
						Text = text,
						ParentId = idParent
					};
				}
				else
				{
					obj = new
					{
						ChannelId = idChannel,
						Text = text
					};
				}
				MessageModel postResponse = await this.RimClient.PostMessage(obj);
				// The Message built from the server response is what gets stored and broadcast.
				// Send ignores the returned model.
				using (RichDbContextBase context = RichDbContextProvider.CreateContext())
				{
					LibData.zendeNo.DAO.Message message = new LibData.zendeNo.DAO.Message(postResponse);
					context.Messages.Add(message);
					if (context.SaveChanges() == 0)
					{
						result = null;
					}
					else
					{
						Broadcaster.Raise_UpdatedMessage(message);
						result = postResponse;
					}
				}
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Hinzufügen einer Nachricht", global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Deletes a channel on the server. The result is accepted only when the response carries
		/// the same id. The local row is then removed, and so is the channel's entry in the custom
		/// area.
		/// </summary>
		private async Task<bool> DeleteChannelAsync(int idChannel)
		{
			ChannelModel resChannel;
			try
			{
				resChannel = await this.RimClient.DeleteChannel(idChannel);
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Löschen eines Channels", global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				return false;
			}
			if (resChannel == null || resChannel.Id != idChannel)
			{
				return false;
			}
			using (RichDbContextBase context = RichDbContextProvider.CreateContext())
			{
				context.Channels.Remove(new LibData.zendeNo.DAO.Channel(resChannel));
				context.SaveChanges();
			}
			// Only area 2 is searched, so only channels without a systemgroup leave the overview
			// here. The removal runs through the dispatcher while the ChannelsLock is held.
			object channelsLock = this.ChannelsLock;
			lock (channelsLock)
			{
				LibData.zendeNo.DAO.Channel channel = this.ChannelAreas[2].Channels.FirstOrDefault((LibData.zendeNo.DAO.Channel c) => c.Id == idChannel);
				if (channel != null)
				{
					Application.Current.Dispatcher.Invoke(delegate ()
					{
						this.ChannelAreas[2].Channels.Remove(channel);
					});
				}
			}
			return true;
		}

		/// <summary>
		/// Removes the given Koerperschaft from the channel's members on the server, then deletes
		/// the local channel row and drops it from the custom area. Any failure is logged as a
		/// warning and returns false.
		/// </summary>
		private async Task<bool> LeaveChannelAsync(int idChannel, int idKoerperschaft)
		{
			try
			{
				await this.RimClient.DeleteMember(idChannel, idKoerperschaft);
				using (RichDbContextBase context = RichDbContextProvider.CreateContext())
				{
					context.Channels.Remove(context.Channels.SingleOrDefault((LibData.zendeNo.DAO.Channel c) => c.Id == idChannel));
					context.SaveChanges();
				}
				object channelsLock = this.ChannelsLock;
				lock (channelsLock)
				{
					LibData.zendeNo.DAO.Channel channel = this.ChannelAreas[2].Channels.Where((LibData.zendeNo.DAO.Channel c) => c.Id == idChannel).FirstOrDefault<LibData.zendeNo.DAO.Channel>();
					if (channel != null)
					{
						this.ChannelAreas[2].Channels.Remove(channel);
					}
				}
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Entfernen des Channelmembers", global::LibData.Tools.Logging.LogLevel.WARN, ex, true);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds a patch containing only what changed. Members are sent only when the member ids
		/// differ in either direction: existing {1, 2} against selected {2, 3} differs both ways,
		/// so Members becomes [2, 3]. Name is sent only when it differs from the stored name.
		/// </summary>
		private async Task<LibData.zendeNo.DAO.Channel> PatchChannel(string name)
		{
			PatchChannelParameter body = new PatchChannelParameter
			{
				Id = this.EditChannel.Id
			};
			List<int> editedMemberIds = (from k in this.EditChannel.ChannelKoerperschaften
										 select k.KoerperschaftId).ToList<int>();
			List<int> updatedMemberIds = (from k in this.SelectedKoerperschaften
										  select k.Id).ToList<int>();
			if (editedMemberIds.Except(updatedMemberIds).Count<int>() > 0 || updatedMemberIds.Except(editedMemberIds).Count<int>() > 0)
			{
				body.Members = updatedMemberIds;
			}
			if (this.EditChannel.Name != name)
			{
				body.Name = name;
			}
			if (body.Name != string.Empty || body.Members.Count > 0)
			{
				return await this.PatchChannelAsync(body);
			}
			return null;
		}

		/// <summary>
		/// Custom channels are created with a name and an explicit member id list and without a
		/// systemgroup.
		/// </summary>
		private Task<LibData.zendeNo.DAO.Channel> PostCustomChannel(int idHerkunft, int typHerkunft, string name, List<int> members)
		{
			return this.PostChannelAsync(new
			{
				IdHerkunft = idHerkunft,
				TypHerkunft = typHerkunft,
				Name = name,
				Members = members
			});
		}

		/// <summary>
		/// Sends the patch and mirrors the server state into the local channel row. The stored
		/// member links are replaced by the member ids the server returned, and the channel is
		/// returned through the provider. Failures are logged and yield null.
		/// </summary>
		private async Task<LibData.zendeNo.DAO.Channel> PatchChannelAsync(PatchChannelParameter parameter)
		{
			LibData.zendeNo.DAO.Channel result;
			try
			{
				ChannelModel resChannel = await this.RimClient.PatchChannel(parameter);
				ChannelModel channelModel = resChannel;
				if (channelModel == null)
				{
					result = null;
				}
				else
				{
					using (RichDbContextBase context = RichDbContextProvider.CreateContext())
					{
						if (resChannel != null)
						{
							// Members and their Koerperschaft are loaded eagerly, so the links
							// below can be detached from both sides of the relation.
							LibData.zendeNo.DAO.Channel channel = (from c in context.Channels.Include((LibData.zendeNo.DAO.Channel c) => c.ChannelKoerperschaften).ThenInclude((LibData.zendeNo.DAO.ChannelKoerperschaft ck) => ck.Koerperschaft)
																 where c.Id == resChannel.Id
																 select c).SingleOrDefault<LibData.zendeNo.DAO.Channel>();
							channel.Update(resChannel);
							foreach (LibData.zendeNo.DAO.ChannelKoerperschaft channelKoerperschaft in channel.ChannelKoerperschaften)
							{
								// Each tracked Koerperschaft also holds these links in its own
								// collection. They are removed there before the channel's list is
								// cleared and rebuilt from resChannel.Members.
								channelKoerperschaft.Koerperschaft.ChannelKoerperschaften.RemoveAll((LibData.zendeNo.DAO.ChannelKoerperschaft e) => e.ChannelId == channel.Id);
							}
							channel.ChannelKoerperschaften.Clear();
							channel.ChannelKoerperschaften.AddRange(from m in resChannel.Members
																	select new LibData.zendeNo.DAO.ChannelKoerperschaft
																	{
																		ChannelId = channel.Id,
																		KoerperschaftId = m
																	});
							context.SaveChanges();
						}
						result = this.Chat.GetChannel(resChannel.Id);
					}
				}
			}
			catch (Exception ex)
			{
				global::LibData.Tools.Logging.LogException("Fehler beim Updaten eines Channels", global::LibData.Tools.Logging.LogLevel.ERROR, ex, true);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Refills ShareEntities with checkbox entries in a fixed order: custom systemgroups first,
		/// then groups, then Koerperschaften. getInactiveEntities is passed to GetKoerperschaften;
		/// ChannelEdit sets it so inactive members can still be shown.
		/// </summary>
		private void FillCustomGroupEntities(bool getInactiveEntities = false)
		{
			this.ShareEntities.Clear();
			List<LibData.zendeNo.DAO.Systemgroup> customSystemGroups = this.Chat.GetCustomSystemGroups(null);
			List<LibData.zendeNo.DAO.Gruppe> gruppen = this.Chat.GetGruppen();
			List<LibData.zendeNo.DAO.Koerperschaft> koerperschaften = this.Chat.GetKoerperschaften(getInactiveEntities);
			this.AddRangeToObservableCollection<UIShareEntity>(this.ShareEntities, from s in customSystemGroups
																				   select new UIShareEntity(s, SelectionMode.CHECKBOX));
			this.AddRangeToObservableCollection<UIShareEntity>(this.ShareEntities, from g in gruppen
																				   select new UIShareEntity(g, SelectionMode.CHECKBOX));
			this.AddRangeToObservableCollection<UIShareEntity>(this.ShareEntities, from k in koerperschaften
																				   select new UIShareEntity(k, SelectionMode.CHECKBOX));
		}

		/// <summary>
		/// Prepares the creation panel. Channels can be created only online, so offline the method
		/// shows an error and returns before the loading indicator is turned on.
		/// </summary>
		private void AddChannel(ChannelArea.Type? type)
		{
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorGeneralOffline"));
				return;
			}
			Application.MainWindowInstance.EnableLoadingIndicator(null);
			// Clearing the explicit name makes EditedChannelName derive its value from the new
			// selection.
			this.EditedChannelName = string.Empty;
			if (type != null)
			{
				ChannelArea.Type type2 = type.GetValueOrDefault();
				if (type2 != ChannelArea.Type.SYSTEM)
				{
					if (type2 == ChannelArea.Type.CUSTOM)
					{
						this.FillCustomGroupEntities(false);
					}
				}
				else
				{
					// SYSTEM creation offers custom systemgroups as radio buttons, so exactly one
					// can be chosen. The ids of systemgroups that already have a channel in area 1
					// are passed to GetCustomSystemGroups.
					this.ShareEntities.Clear();
					int[] systemGroupsWithChannels = (from c in this.ChannelAreas[1].Channels
													  select c.IdSystemgroup.Value).ToArray<int>();
					using (RichDbContextProvider.CreateContext())
					{
						List<LibData.zendeNo.DAO.Systemgroup> customSystemGroups = this.Chat.GetCustomSystemGroups(systemGroupsWithChannels);
						this.AddRangeToObservableCollection<UIShareEntity>(this.ShareEntities, from s in customSystemGroups
																							   select new UIShareEntity(s, SelectionMode.RADIOBUTTON));
					}
				}
			}
			// The creation type has to be set before the notifications below, because the
			// description and the visibilities read it.
			this.CurrentChannelCreationType = type.Value;
			Application.MainWindowInstance.DisableLoadingIndicator();
			base.OnPropertyChanged("ChannelCreateDescription");
			base.OnPropertyChanged("ChannelCreateVisibility");
			base.OnPropertyChanged("EditChannelNameVisbility");
			this.Mode = MessagesViewModel.DisplayMode.ChannelCreation;
		}

		/// <summary>
		/// Opens a channel and rebuilds the message list under MessagesLock.
		/// Broadcaster_UpdatedMessage repeats the same steps whenever a message changes.
		/// </summary>
		private void OpenChannel(LibData.zendeNo.DAO.Channel channel)
		{
			this.SelectedChannel = channel;
			object messagesLock = this.MessagesLock;
			lock (messagesLock)
			{
				this.Messages.Clear();
				if (this.IncludeErgaezende)
				{
					// For NOTIZEN views, each related channel of the same systemgroup adds a
					// header entry carrying its name, then its top-level messages by creation
					// time, marked read-only.
					foreach (ChannelOriginName channelOriginName in from cn in this.ErgChannels
																	where cn.Channel.IdSystemgroup == channel.IdSystemgroup
																	select cn)
					{
						this.Messages.Add(new UIMessage(channelOriginName.Name));
						this.AddRangeToObservableCollection<UIMessage>(this.Messages, from m in channelOriginName.Channel.Messages.OrderBy((LibData.zendeNo.DAO.Message m) => m.Erstellt)
																					  where !m.IdParent.HasValue
																					  select new UIMessage(m, this.Strings, this.Chat, this.Settings)
																					  {
																						  IsReadonly = true
																					  });
					}
					// A separator titled with the Rim string is added only when related messages
					// were listed and the open channel has messages of its own.
					if (this.Messages.Count > 0 && this.Chat.GetMessages(this.SelectedChannel.Id).Count > 0)
					{
						this.Messages.Add(new UIMessage(this.Strings.GetRimString("notizen.channels.relations.current.title")));
					}
				}
				this.AddRangeToObservableCollection<UIMessage>(this.Messages, from m in this.Chat.GetMessages(this.SelectedChannel.Id).OrderBy((LibData.zendeNo.DAO.Message m) => m.Erstellt)
																			  where !m.IdParent.HasValue
																			  select new UIMessage(m, this.Strings, this.Chat, this.Settings));
			}
			// Mode is set before FocusTextBox because the Mode setter resets the focus flag to
			// false.
			this.Mode = MessagesViewModel.DisplayMode.Channel;
			this.FocusTextBox = true;
		}

		/// <summary>
		/// Shows the member list of a custom channel. Channels of the systemgroups with TypHerkunft
		/// 101 or 102 have no information panel, and the method returns for them.
		/// </summary>
		private void ChannelInformation(LibData.zendeNo.DAO.Channel channel)
		{
			base.OnPropertyChanged("ClosePopupMenu");
			if (channel.Systemgroup?.TypHerkunft == 101 || channel.Systemgroup?.TypHerkunft == 102)
			{
				return;
			}
			this.ShareEntities.Clear();
			int? idBesitzer = channel.IdBesitzer;
			int id = this.Settings.ID;
			this.AddRangeToObservableCollection<UIShareEntity>(this.ShareEntities, from k in channel.ChannelKoerperschaften.Select((LibData.zendeNo.DAO.ChannelKoerperschaft ck) => ck.Koerperschaft)
																	where idBesitzer.GetValueOrDefault() != id | idBesitzer == null || channel.IdSystemgroup != null || k.Id != this.Settings.ID
																	orderby k.IdTypKoerperschaft, k.Nachname, k.Vorname
																	select new UIShareEntity(k, SelectionMode.NONE));
			this.SelectedChannel = channel;
			this.EditedChannelName = channel.Name;
			this.Mode = MessagesViewModel.DisplayMode.ChannelInformation;
		}

		/// <summary>
		/// Opens the editor for a custom channel and needs a connection. The channel is reloaded
		/// through the provider so its member links are current, and it becomes EditChannel, which
		/// Back and SaveChannel check.
		/// </summary>
		private void ChannelEdit(LibData.zendeNo.DAO.Channel channel)
		{
			base.OnPropertyChanged("ClosePopupMenu");
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorGeneralOffline"));
				return;
			}
			this.EditChannel = this.Chat.GetChannel(channel.Id);
			this.FillCustomGroupEntities(true);
			int[] memberIds = (from ck in this.EditChannel.ChannelKoerperschaften
							   select ck.KoerperschaftId).ToArray<int>();
			// Inactive Koerperschaften are loaded too, but only those still in the channel stay in
			// the list, so a former member can be seen and unchecked.
			this.RemoveRangeFromObservableCollection<UIShareEntity>(this.ShareEntities, from m in this.ShareEntities
																						where m.Koerperschaft != null && !m.Koerperschaft.Active && !memberIds.Contains(m.Koerperschaft.Id)
																						select m);
			// Only Koerperschaft entries are pre-checked. Groups and systemgroups start unchecked
			// even if all of their members belong to the channel.
			foreach (UIShareEntity uishareEntity in from s in this.ShareEntities
													where s.Koerperschaft != null
													select s)
			{
				if (memberIds.Contains(uishareEntity.Koerperschaft.Id))
				{
					uishareEntity.Selected = true;
				}
			}
			this.EditedChannelName = channel.Name;
			this.Mode = MessagesViewModel.DisplayMode.ChannelEdit;
		}

		/// <summary>
		/// async void command handler. It needs a connection and a Yes answer to the confirmation,
		/// and it shows an error when DeleteChannelAsync returns false.
		/// </summary>
		private async void ChannelDelete(LibData.zendeNo.DAO.Channel channel)
		{
			base.OnPropertyChanged("ClosePopupMenu");
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorGeneralOffline"));
			}
			else if (DXMessageBox.Show(this.Strings.GetString("ChatChannelDeleteDescription"), this.Strings.GetString("Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatChannelDeleteProcessing"));
				if (!(await this.DeleteChannelAsync(channel.Id)))
				{
					DXMessageBox.Show(this.Strings.GetString("ChatErrorDeletingChannel"));
				}
				Application.MainWindowInstance.DisableLoadingIndicator();
			}
		}

		/// <summary>
		/// Leaves the channel as the current user after a Yes answer to the confirmation. A false
		/// result from LeaveChannelAsync shows the leaving error.
		/// </summary>
		private async void ChannelLeave(LibData.zendeNo.DAO.Channel channel)
		{
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorGeneralOffline"));
			}
			else if (DXMessageBox.Show(this.Strings.GetString("ChatChannelLeaveDescription"), this.Strings.GetString("Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes && !(await this.LeaveChannelAsync(channel.Id, this.Settings.ID)))
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorLeavingChannel"));
			}
		}

		/// <summary>
		/// Offline editing is allowed only in channels whose systemgroup has TypHerkunft 102. A
		/// null Systemgroup compares unequal to 102 and is therefore blocked.
		/// </summary>
		private void MessageEdit(LibData.zendeNo.DAO.Message message)
		{
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline && this.SelectedChannel.Systemgroup?.TypHerkunft != 102)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageOffline"));
				return;
			}
			// The dialog receives the RimClient and returns the edited model, or null when nothing
			// was saved.
			QUANOLIO_RICH.windows.dialogs.Chat.EditMessageDialog editMessageDialog = new QUANOLIO_RICH.windows.dialogs.Chat.EditMessageDialog(message, this.RimClient);
			MessageModel messageModel = editMessageDialog.DisplayDialog();
			using (RichDbContextBase richDbContextBase = RichDbContextProvider.CreateContext())
			{
				// The connection is checked again after the dialog closes. If the edited message
				// already exists on the server and the app is now offline, older pending tasks for
				// its id are replaced by one PATCH_MESSAGE_1 task.
				if (messageModel != null && messageModel.Id >= 0 && !ServiceWorker.GetInstance(false).IsOnline)
				{
					List<int> taskActionList = new List<int> { 51, 52, 53, 54 };
					richDbContextBase.RemoveRange(from t in richDbContextBase.RichTasks
												  where taskActionList.Contains(t.Action) && t.Parameters == string.Format("id={0}", message.Id)
												  select t);
					richDbContextBase.SaveChanges();
					Dictionary<string, string> parameters = new Dictionary<string, string>
					{
						{
							"id",
							message.Id.ToString()
						}
					};
					TasksManager.AddTask(TasksManager.TaskType.PATCH_MESSAGE_1, string.Format("PATCH Message {0}", message.Id), parameters);
				}
				if (messageModel != null)
				{
					// The returned model is written locally and broadcast so open views show the
					// new text.
					LibData.zendeNo.DAO.Message message2 = new LibData.zendeNo.DAO.Message(messageModel);
					richDbContextBase.Messages.Update(message2);
					richDbContextBase.SaveChanges();
					Broadcaster.Raise_UpdatedMessage(message2);
				}
			}
		}

		/// <summary>
		/// Deletes a message after confirmation, with a stronger warning when it has replies.
		/// Offline deletion is allowed only in channels whose systemgroup has TypHerkunft 102.
		/// </summary>
		private async void MessageDelete(LibData.zendeNo.DAO.Message message)
		{
			bool isOnline = ServiceWorker.GetInstance(false).IsOnline;
			if (!isOnline && this.SelectedChannel.Systemgroup?.TypHerkunft != 102)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageOffline"));
			}
			else if (DXMessageBox.Show((message.Children == null || message.Children.Count == 0) ? this.Strings.GetString("ChatMessageDeleteDescription") : this.Strings.GetString("ChatMessageDeleteWithRepliesDescription"), this.Strings.GetString("Hint"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatMessageDeleteProcessing"));
				MessageModel messageModel;
				// The delete route depends on the message. A negative id means the message was
				// never sent and is deleted locally. A server message deleted offline queues a
				// task. Otherwise the server deletes it.
				if (message.Id < 0)
				{
					messageModel = this.DeleteLocalMessage(message);
				}
				else if (message.Id >= 0 && !ServiceWorker.GetInstance(false).IsOnline)
				{
					messageModel = this.AddDeleteMessageTask(message);
				}
				else
				{
					messageModel = await this.DeleteMessageAsync(message.Id);
				}
				if (messageModel == null)
				{
					DXMessageBox.Show(this.Strings.GetString("ChatErrorDeletingMessage"));
					Application.MainWindowInstance.DisableLoadingIndicator();
					return;
				}
				// Deleting a top-level message marks every displayed reply with the same deletion
				// time before the broadcast rebuilds the lists.
				if (message.IdParent == null && this.ChildrenMessages.Count > 0)
				{
					foreach (UIMessage uimessage in this.ChildrenMessages)
					{
						uimessage.Message.Geloescht = messageModel.GeloeschtAm;
					}
				}
				Broadcaster.Raise_UpdatedMessage(new LibData.zendeNo.DAO.Message(messageModel));
				Application.MainWindowInstance.DisableLoadingIndicator();
			}
		}

		/// <summary>
		/// Opens the reply thread of a top-level message. Private, deleted and system messages
		/// cannot be opened.
		/// </summary>
		private void SelectMessage(UIMessage message)
		{
			if (message.IsPrivateMessage || message.IsDeleted || message.IsSystemMessage)
			{
				return;
			}
			// A negative id means the message exists only locally, and such a message cannot be
			// replied to.
			if (message.Message.Id < 0)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorReplyOffline"));
				return;
			}
			this.SelectedMessage = message;
			object childrenMessagesLock = this.ChildrenMessagesLock;
			lock (childrenMessagesLock)
			{
				this.ChildrenMessages.Clear();
				// Replies are ordered by creation time and take the parent's IsReadonly flag, so
				// threads from related channels stay read-only.
				this.AddRangeToObservableCollection<UIMessage>(this.ChildrenMessages, from m in this.SelectedMessage.Message.Children.OrderBy((LibData.zendeNo.DAO.Message m) => m.Erstellt)
																					  select new UIMessage(m, this.Strings, this.Chat, this.Settings)
																					  {
																						  IsReadonly = message.IsReadonly
																					  });
			}
			this.Mode = MessagesViewModel.DisplayMode.Responses;
		}

		/// <summary>
		/// async void command handler that posts MessageText to SelectedChannel, as a reply when
		/// SelectedMessage is set. Text longer than 4000 characters is dropped without a message.
		/// </summary>
		private async void Send()
		{
			if (this.MessageText.Length == 0)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageEmpty"));
				return;
			}
			if (this.MessageText.Length > 4000)
			{
				return;
			}
			// First offline check, done on the Systemgroup object of the channel. The same check
			// is repeated below against the systemgroup looked up by IdSystemgroup.
			if (!ServiceWorker.GetInstance(false).IsOnline && this.SelectedChannel.Systemgroup?.TypHerkunft != 102)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageOffline"));
				return;
			}
			LibData.zendeNo.DAO.Systemgroup systemgroup;
			// The systemgroup is looked up by id because the channel object may not carry it. It
			// is needed later to create a not-yet-existing system channel on the server.
			using (RichDbContextProvider.CreateContext())
			{
				int? idSystemgroup = this.SelectedChannel.IdSystemgroup;
				LibData.zendeNo.DAO.Systemgroup systemGroupById;
				if (idSystemgroup == null)
				{
					systemGroupById = null;
				}
				else
				{
					systemGroupById = this.Chat.GetSystemGroupById(idSystemgroup.GetValueOrDefault());
				}
				systemgroup = systemGroupById;
				if (!ServiceWorker.GetInstance(false).IsOnline && (systemgroup == null || systemgroup.TypHerkunft != 102))
				{
					DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageOffline"));
					return;
				}
			}
			Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatMessageCreateProcessing"));
			int? idParent = null;
			if (this.SelectedMessage != null)
			{
				idParent = new int?(this.SelectedMessage.Message.Id);
			}
			bool offlineMessageDisplayed = false;
			// A channel with Id 0 exists only in the overview and must be created before a message
			// can be stored. Offline, only the systemgroup with TypHerkunft 102 gets a local
			// channel with a negative id plus a queued POST_CHANNEL_1 task. Online, the server
			// creates the system channel.
			if (this.SelectedChannel.Id == 0)
			{
				if (!ServiceWorker.GetInstance(false).IsOnline)
				{
					if (this.SelectedChannel.Systemgroup.TypHerkunft == 102)
					{
						LibData.zendeNo.DAO.Channel channel = this.CreateLocalChannel(this.SelectedChannel.IdHerkunft, this.SelectedChannel.TypHerkunft, this.SelectedChannel.Systemgroup.Id);
						if (channel == null)
						{
							DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessage"));
							Application.MainWindowInstance.DisableLoadingIndicator();
							return;
						}
						// The new local channel is added to Channels so Broadcaster_UpdatedMessage
						// recognises messages sent to it.
						this.Channels.Add(channel);
						this.SelectedChannel = channel;
						Dictionary<string, string> parameters = new Dictionary<string, string>
						{
							{
								"id",
								channel.Id.ToString()
							}
						};
						TasksManager.AddTask(TasksManager.TaskType.POST_CHANNEL_1, string.Format("POST Channel {0}", channel.Id), parameters);
					}
					else
					{
						DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessageOffline"));
						offlineMessageDisplayed = true;
					}
				}
				else
				{
					LibData.zendeNo.DAO.Channel channel = await this.PostSystemChannel(this.IdHerkunft, (int)this.TypHerkunft, systemgroup.Id);
					if (channel == null)
					{
						DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessage"));
						Application.MainWindowInstance.DisableLoadingIndicator();
						return;
					}
					this.SelectedChannel = channel;
				}
			}
			if (this.SelectedChannel.Id < 0 || !ServiceWorker.GetInstance(false).IsOnline)
			{
				// The message is stored locally with a negative id derived from the offline message
				// counter and a POST_MESSAGE_1 task referencing that id is queued, so the id in
				// the task parameters has to match the stored row.
				LibData.zendeNo.DAO.Message message = this.CreateLocalMessage(this.SelectedChannel.Id, this.MessageText, idParent);
				if (message == null)
				{
					DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessage"));
					Application.MainWindowInstance.DisableLoadingIndicator();
					return;
				}
				Dictionary<string, string> parameters2 = new Dictionary<string, string>
				{
					{
						"id",
						message.Id.ToString()
					}
				};
				TasksManager.AddTask(TasksManager.TaskType.POST_MESSAGE_1, string.Format("POST Message {0}", message.Id), parameters2);
			}
			else if (!offlineMessageDisplayed)
			{
				try
				{
					// PostMessageAsync rethrows after logging, so a server failure ends here and
					// keeps the typed text.
					await this.PostMessageAsync(this.SelectedChannel.Id, this.MessageText, idParent);
				}
				catch
				{
					DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingMessage"));
					Application.MainWindowInstance.DisableLoadingIndicator();
					return;
				}
			}
			// The text is cleared only after the message was stored or posted.
			this.MessageText = string.Empty;
			Application.MainWindowInstance.DisableLoadingIndicator();
		}

		/// <summary>
		/// Steps back one level at a time: from replies to the channel, from a channel to the
		/// overview (clearing the draft and reloading channels), and from the editor to the
		/// overview. From the creation and information panels it reloads and shows the overview.
		/// </summary>
		private void Back()
		{
			if (this.SelectedMessage != null)
			{
				this.SelectedMessage = null;
				this.ChildrenMessages.Clear();
				this.Mode = MessagesViewModel.DisplayMode.Channel;
				return;
			}
			if (this.SelectedChannel != null)
			{
				this.SelectedChannel = null;
				this.MessageText = string.Empty;
				this.Messages.Clear();
				this.LoadChannels();
				this.Mode = MessagesViewModel.DisplayMode.Overview;
				return;
			}
			if (this.EditChannel != null)
			{
				// Asks about unsaved changes when the name or the member set differs from the
				// stored channel. The current user is taken out of the selected members before the
				// sets are compared, and Cancel keeps the editor open.
				bool flag = this.EditChannel.Name != this.EditedChannelName;
				HashSet<int> editMemberIds = (from ck in this.EditChannel.ChannelKoerperschaften
											  select ck.KoerperschaftId).ToHashSet<int>();
				HashSet<int> updatedMemberIds = (from m in this.SelectedKoerperschaften
												 where m.Id != this.Settings.ID
												 select m.Id).ToHashSet<int>();
				bool flag2 = !editMemberIds.SetEquals(updatedMemberIds);
				if ((flag || flag2) && DXMessageBox.Show(this.Strings.GetString("ChatChannelEditUnsavedChanges"), this.Strings.GetString("Achtung"), MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
				{
					return;
				}
				this.EditChannel = null;
				this.LoadChannels();
				this.Mode = MessagesViewModel.DisplayMode.Overview;
				return;
			}
			else
			{
				this.LoadChannels();
				this.Mode = MessagesViewModel.DisplayMode.Overview;
				return;
			}
		}

		/// <summary>
		/// Validates the form, then patches, creates a custom channel or creates a system channel.
		/// Exceptions are swallowed so they end up as a null result. A CUSTOM channel needs at
		/// least one resolved member, and every channel needs a non-empty name, which may be
		/// derived.
		/// </summary>
		private async void SaveChannel()
		{
			if (this.CurrentChannelCreationType == ChannelArea.Type.CUSTOM && this.SelectedKoerperschaften.Count == 0)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorChooseEntities"));
			}
			else if (this.EditedChannelName == null || this.EditedChannelName.Length == 0)
			{
				DXMessageBox.Show(this.Strings.GetString("ChatErrorChooseName"));
			}
			else
			{
				LibData.zendeNo.DAO.Channel serverResult = null;
				try
				{
					if (this.EditChannel != null)
					{
						Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatChannelEditProcessing"));
						serverResult = await this.PatchChannel(this.EditedChannelName);
					}
					else if (this.CurrentChannelCreationType == ChannelArea.Type.CUSTOM)
					{
						Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatChannelCreateProcessing"));
						serverResult = await this.PostCustomChannel(this.IdHerkunft, Convert.ToInt32(this.TypHerkunft), this.EditedChannelName, (from k in this.SelectedKoerperschaften
																																						  select k.Id).ToList<int>());
					}
					else if (this.CurrentChannelCreationType == ChannelArea.Type.SYSTEM)
					{
						Application.MainWindowInstance.EnableLoadingIndicator(this.Strings.GetString("ChatChannelCreateProcessing"));
						// SYSTEM creation uses the first selected radio-button entry. With nothing
						// selected serverResult stays null and the save error is shown.
						UIShareEntity uishareEntity = this.ShareEntities.FirstOrDefault((UIShareEntity en) => en.Selected);
						if (uishareEntity != null)
						{
							serverResult = await this.PostSystemChannel(this.IdHerkunft, Convert.ToInt32(this.TypHerkunft), uishareEntity.Systemgroup.Id);
						}
					}
				}
				catch
				{
				}
				// A null result shows the save error only when creating. When editing,
				// PatchChannel also returns null when nothing changed, and the editor simply stays
				// open.
				if (serverResult == null)
				{
					if (this.EditChannel == null)
					{
						DXMessageBox.Show(this.Strings.GetString("ChatErrorSavingChannel"));
					}
					Application.MainWindowInstance.DisableLoadingIndicator();
				}
				else
				{
					// On success the channel is opened directly. After an edit, the success
					// message is shown and EditChannel is cleared first, so Back does not treat
					// the channel as still being edited.
					if (this.EditChannel == null)
					{
						this.OpenChannel(serverResult);
					}
					else
					{
						DXMessageBox.Show(this.Strings.GetString("ChatChannelEditSuccess"));
						this.EditChannel = null;
						this.OpenChannel(serverResult);
					}
					Application.MainWindowInstance.DisableLoadingIndicator();
				}
			}
		}

		/// <summary>
		/// Called when checkboxes or radio buttons change, so the name derived from the selection
		/// is refreshed.
		/// </summary>
		private void SelectionChanged()
		{
			base.OnPropertyChanged("SelectedKoerperschaften");
			base.OnPropertyChanged("EditedChannelName");
		}

		/// <summary>
		/// Releases the broadcaster events while the view is unloaded; SubscribeBroadcaster takes
		/// them up again when it is loaded.
		/// </summary>
		public void UnsubscribeBroadcaster()
		{
			global::LibData.Service.Broadcaster.UpdatedMessage -= this.Broadcaster_UpdatedMessage;
			global::LibData.Service.Broadcaster.UpdatedChannel -= this.Broadcaster_UpdatedChannel;
		}

		public void SubscribeBroadcaster()
		{
			// Removing the handlers first keeps exactly one subscription per handler, however
			// often this is called.
			this.UnsubscribeBroadcaster();
			global::LibData.Service.Broadcaster.UpdatedMessage += this.Broadcaster_UpdatedMessage;
			global::LibData.Service.Broadcaster.UpdatedChannel += this.Broadcaster_UpdatedChannel;
		}

		/// <summary>
		/// Rebuilds the open channel's lists when a broadcast message belongs to a known channel of
		/// the open channel's systemgroup. This also covers messages of related channels of other
		/// origins.
		/// </summary>
		private void Broadcaster_UpdatedMessage(LibData.zendeNo.DAO.Message message)
		{
			if (this.SelectedChannel == null || !this.Channels.Where((LibData.zendeNo.DAO.Channel c) => c.IdSystemgroup == this.SelectedChannel.IdSystemgroup && c.Id == message.IdChannel).Any<LibData.zendeNo.DAO.Channel>())
			{
				return;
			}
			// Dispatcher.Invoke runs the rebuild on the UI thread, whatever thread raised the
			// event. The ObservableCollections are then changed where the view reads them.
			Application.Current.Dispatcher.Invoke(delegate ()
			{
				object messagesLock = this.MessagesLock;
				lock (messagesLock)
				{
					this.Messages.Clear();
					if (this.IncludeErgaezende)
					{
						foreach (ChannelOriginName channelOriginName in from cn in this.ErgChannels
																		where cn.Channel.IdSystemgroup == this.SelectedChannel.IdSystemgroup
																		select cn)
						{
							this.Messages.Add(new UIMessage(channelOriginName.Name));
							this.AddRangeToObservableCollection<UIMessage>(this.Messages, from m in channelOriginName.Channel.Messages.OrderBy((LibData.zendeNo.DAO.Message m) => m.Erstellt)
																						  where !m.IdParent.HasValue
																						  select new UIMessage(m, this.Strings, this.Chat, this.Settings)
																						  {
																							  IsReadonly = true
																						  });
						}
						// Unlike OpenChannel, the separator test here uses the Messages collection
						// of the channel object rather than a fresh provider query, and own
						// messages are added in the order GetMessages returns them.
						if (this.Messages.Count > 0 && this.SelectedChannel.Messages.Count > 0)
						{
							this.Messages.Add(new UIMessage(this.Strings.GetRimString("notizen.channels.relations.current.title")));
						}
					}
					this.AddRangeToObservableCollection<UIMessage>(this.Messages, from m in this.Chat.GetMessages(this.SelectedChannel.Id)
																				  where !m.IdParent.HasValue
																				  select new UIMessage(m, this.Strings, this.Chat, this.Settings));
				}
				object channelsLock = this.ChannelsLock;
				lock (channelsLock)
				{
					// Replies are rebuilt from the Children of the selected message so edits and
					// deletions in the thread show up.
					this.ChildrenMessages.Clear();
					if (this.SelectedMessage != null)
					{
						this.AddRangeToObservableCollection<UIMessage>(this.ChildrenMessages, from m in this.SelectedMessage.Message.Children
																							  select new UIMessage(m, this.Strings, this.Chat, this.Settings));
					}
				}
			});
		}

		private void Broadcaster_UpdatedChannel(ChannelModel newChannel)
		{
			// Reloads channels when a known channel's change date differs from the broadcast one,
			// when the broadcast channel is deleted, or when it belongs to this origin.
			if (this.Channels.Any((LibData.zendeNo.DAO.Channel c) => c.Id == newChannel.Id && c.Geaendert != newChannel.GeaendertAm) || newChannel.GeloeschtAm.HasValue || newChannel.IdHerkunft == this.IdHerkunft)
			{
				Application.Current.Dispatcher.Invoke(delegate ()
				{
					this.LoadChannels();
				});
			}
		}

		/// <summary>
		/// Each value selects which panels the visibility properties show. Responses keeps the
		/// channel panel and swaps the message list for the reply list.
		/// </summary>
		private enum DisplayMode
		{
			Overview,
			Channel,
			ChannelInformation,
			ChannelEdit,
			ChannelCreation,
			Responses
		}
	}
}
