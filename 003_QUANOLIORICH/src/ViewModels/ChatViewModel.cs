using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using FontAwesome6;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Windows;
using RimHttpClient;
using RimHttpClient.Models.Chat;
using Serilog;
using System.Collections.ObjectModel;
using System.Windows;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Chat of one object (origin type and id): the channel overview, a channel's messages and a
    /// message's replies (the older MessagesViewModel). Online, messages go straight to the server;
    /// offline (only in the private channel) they are stored locally and queued as tasks. Custom
    /// channels are created, edited, deleted and left online only.
    /// </summary>
    public partial class ChatViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// The member order matters to the view model, since only the mode decides which Is* flag
        /// is true.
        /// </summary>
        public enum DisplayMode
        {
            Overview,
            Channel,
            Responses,
            ChannelEdit,
            ChannelCreation
        }

        private readonly IServiceProvider services;
        private readonly IChatProvider chatProvider;
        private readonly IStringsProvider strings;
        private readonly IUserSettingsProvider userSettings;
        private readonly ZendeNoTaskProvider richTaskProvider;
        private readonly IRimHttpClient rimHttpClient;
        private readonly IOnlineStatusService onlineStatusService;
        private readonly IMessageBoxService messageBox;
        private readonly IDispatcherService dispatcherService;
        private readonly IMessenger messenger;
        private readonly ILogger logger;
        private readonly int typHerkunft;
        private readonly int idHerkunft;

        /// <summary>
        /// Indexes into this list are fixed throughout: 0 is the private area, 1 the system area, 2
        /// the custom area.
        /// </summary>
        public ObservableCollection<ChannelArea> ChannelAreas { get; } =
        [
            new ChannelArea(EFontAwesomeIcon.Solid_UsersSlash, ChannelArea.Type.PRIVATE),
            new ChannelArea(EFontAwesomeIcon.Solid_Building, ChannelArea.Type.SYSTEM),
            new ChannelArea(EFontAwesomeIcon.Solid_Users, ChannelArea.Type.CUSTOM, Visibility.Visible)
        ];

        public ObservableCollection<UIMessage> Messages { get; } = [];

        public ObservableCollection<UIMessage> ChildrenMessages { get; } = [];

        /// <summary>
        /// The custom system groups to choose a channel's participants from.
        /// </summary>
        public ObservableCollection<UIShareEntity> ShareEntities { get; } = [];

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsOverview), nameof(IsChannel), nameof(IsResponses), nameof(IsChannelEditing))]
        private DisplayMode mode;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ChannelName))]
        private UIChannel? selectedChannel;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ChannelName), nameof(MessageNullText))]
        private UIMessage? selectedMessage;

        [ObservableProperty]
        private string messageText = string.Empty;

        /// <summary>
        /// What is being sent to the server, while it is.
        /// </summary>
        [ObservableProperty]
        private string processingText = string.Empty;

        /// <summary>
        /// The channel being edited; null while a channel is created.
        /// </summary>
        private Channel? editChannel;

        /// <summary>
        /// An empty value means no name was typed, so EditedChannelName derives one from the
        /// selected groups.
        /// </summary>
        private string editedChannelName = string.Empty;

        public bool IsOverview => Mode == DisplayMode.Overview;
        public bool IsChannel => Mode == DisplayMode.Channel;
        public bool IsResponses => Mode == DisplayMode.Responses;
        public bool IsChannelEditing => Mode is DisplayMode.ChannelEdit or DisplayMode.ChannelCreation;

        /// <summary>
        /// Members of the selected groups; duplicates stay in the list.
        /// </summary>
        private List<Koerperschaft> SelectedKoerperschaften => [.. ShareEntities.Where(s => s.Selected).SelectMany(s => s.Systemgroup!.Koerperschaften)];

        /// <summary>
        /// The typed name; without one, the one selected group's name or the members' surnames, cut
        /// to 252 characters plus "..." above 255.
        /// </summary>
        public string EditedChannelName
        {
            get
            {
                if (!string.IsNullOrEmpty(editedChannelName))
                {
                    return editedChannelName;
                }
                UIShareEntity[] selected = [.. ShareEntities.Where(s => s.Selected)];
                // A single selected group names the channel after itself, whatever its members are
                // called.
                if (selected.Length == 1)
                {
                    return selected[0].Systemgroup!.Name;
                }
                string text = string.Join(", ", SelectedKoerperschaften.Where(k => !string.IsNullOrEmpty(k.Nachname)).Select(k => k.Nachname));
                // For example, a 300-character join becomes its first 252 characters plus "...",
                // which is 255 characters.
                return text.Length > 255 ? text[..252] + "..." : text;
            }
            set => SetProperty(ref editedChannelName, value);
        }

        public bool HasNoMessages => Messages.Count == 0;
        public bool HasNoReplies => ChildrenMessages.Count == 0;

        /// <summary>
        /// Name of the object the chat belongs to; also the tab header.
        /// </summary>
        public string Headline { get; }

        public string? ChannelName => SelectedMessage == null
            ? SelectedChannel?.Channel.Name
            : $"{strings.GetString("ChatDiscussion")} > {SelectedChannel?.Channel.Name}";

        public string MessageNullText => strings.GetString(SelectedMessage?.IsChild ?? false ? "ChatMessageInputPlaceholderResponse" : "ChatMessageInputPlaceholder");

        public ChatViewModel(int typHerkunft, int idHerkunft) : this(App.ServiceProvider, typHerkunft, idHerkunft)
        {
        }

        /// <summary>
        /// The channel must already be stored locally, because its object and area are taken from
        /// it.
        /// </summary>
        public ChatViewModel(int idChannel, int? idMessage = null) : this(App.ServiceProvider, App.ServiceProvider.GetRequiredService<IChatProvider>().GetChannel(idChannel), idMessage)
        {
        }

        private ChatViewModel(IServiceProvider services, Channel channel, int? idMessage) : this(services, channel.TypHerkunft, channel.IdHerkunft)
        {
            // Reuses the loaded UIChannel when there is one, so the overview and the open channel
            // share an instance.
            OpenChannel(ChannelAreas.SelectMany(a => a.Channels).FirstOrDefault(c => c.Channel.Id == channel.Id) ?? new UIChannel(services, channel));
            if (idMessage.HasValue)
            {
                // A reply opens the thread of its parent.
                Message? parentMessage = chatProvider.GetParentMessage(idMessage.Value);
                if (parentMessage != null)
                {
                    SelectMessage(new UIMessage(services, parentMessage));
                }
            }
        }

        public ChatViewModel(IServiceProvider services, int typHerkunft, int idHerkunft)
        {
            this.services = services;
            chatProvider = services.GetRequiredService<IChatProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            richTaskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
            rimHttpClient = services.GetRequiredService<IRimHttpClient>();
            onlineStatusService = services.GetRequiredService<IOnlineStatusService>();
            messageBox = services.GetRequiredService<IMessageBoxService>();
            dispatcherService = services.GetRequiredService<IDispatcherService>();
            messenger = services.GetRequiredService<IMessenger>();
            logger = services.GetRequiredService<ILogger>();
            this.typHerkunft = typHerkunft;
            this.idHerkunft = idHerkunft;
            Headline = chatProvider.GetChannelsObjectName(idHerkunft, typHerkunft);

            // The empty-state flags are raised on every change, including the Clear before each
            // reload.
            Messages.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasNoMessages));
            ChildrenMessages.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasNoReplies));

            // Channels are loaded before the handlers are registered, so the first fill happens on
            // the constructing thread.
            LoadChannels();

            // The chat updater sends these from its worker thread.
            messenger.Register<MessageUpdateMessage>(this, (r, m) =>
            {
                if (SelectedChannel != null && m.Value.IdChannel == SelectedChannel.Channel.Id)
                {
                    dispatcherService.Invoke(LoadMessages);
                }
            });
            messenger.Register<ChannelUpdateMessage>(this, (r, m) =>
            {
                // Channel updates are only applied while the overview is shown, and only for this
                // chat's own object.
                if (IsOverview && m.Value.TypHerkunft == typHerkunft && m.Value.IdHerkunft == idHerkunft)
                {
                    dispatcherService.Invoke(LoadChannels);
                }
            });
        }

        /// <summary>
        /// Channels with a system group go to the private (group type 102) or system area, the
        /// others to the custom area. A missing private or general channel is shown as an unsaved
        /// placeholder (id 0) that the first message creates.
        /// </summary>
        private void LoadChannels()
        {
            List<Systemgroup> systemGroups = chatProvider.GetSystemGroups();
            List<Channel> channels = chatProvider.GetChannels(typHerkunft, idHerkunft);
            foreach (var area in ChannelAreas)
            {
                // All three areas are rebuilt from the provider, so placeholders from an earlier
                // load disappear.
                area.Channels.Clear();
            }
            foreach (Channel channel in channels.Where(c => c.Systemgroup != null))
            {
                // System channels show the name of their group.
                channel.Name = channel.Systemgroup!.Name;
                ChannelAreas[channel.Systemgroup.TypHerkunft == 102 ? 0 : 1].Channels.Add(new UIChannel(services, channel));
            }
            Systemgroup? privateGroup = systemGroups.FirstOrDefault(g => g.TypHerkunft == 102);
            // The private placeholder appears only when the private area holds no channel at all.
            if (ChannelAreas[0].Channels.Count == 0 && privateGroup != null)
            {
                ChannelAreas[0].Channels.Add(new UIChannel(services, CreatePlaceholder(strings.GetString("ChatChannelPrivate"), privateGroup)));
            }
            Systemgroup? generalGroup = systemGroups.FirstOrDefault(g => g.TypHerkunft == 101);
            // The general placeholder is matched by group id, so other system channels do not hide
            // it.
            if (generalGroup != null && !ChannelAreas[1].Channels.Any(c => c.Channel.IdSystemgroup == generalGroup.Id))
            {
                // Inserting at position 0 keeps the general channel first in the system area.
                ChannelAreas[1].Channels.Insert(0, new UIChannel(services, CreatePlaceholder(strings.GetString("ChatChannelGeneral"), generalGroup)));
            }
            foreach (Channel channel in channels.Where(c => c.IdSystemgroup == null))
            {
                ChannelAreas[2].Channels.Add(new UIChannel(services, channel));
            }
        }

        private Channel CreatePlaceholder(string name, Systemgroup systemgroup)
        {
            // The placeholder keeps id 0 until Send creates it.
            Channel channel = Channel.Create(name, typHerkunft, idHerkunft, userSettings.ReadInt("userid", 0), systemgroup.Id);
            channel.Systemgroup = systemgroup;
            return channel;
        }

        private void LoadMessages()
        {
            if (SelectedChannel == null)
            {
                return;
            }
            Messages.Clear();
            foreach (Message message in chatProvider.GetMessages(SelectedChannel.Channel.Id))
            {
                Messages.Add(new UIMessage(services, message));
            }
            // Replies are reloaded only inside a thread and are sorted by creation time.
            ChildrenMessages.Clear();
            if (SelectedMessage != null)
            {
                // Ordering by creation time shows replies oldest first.
                foreach (Message message in chatProvider.GetChildrenMessages(SelectedMessage.Message.Id).OrderBy(m => m.Erstellt))
                {
                    ChildrenMessages.Add(new UIMessage(services, message));
                }
            }
        }

        [RelayCommand]
        private void OpenChannel(UIChannel channel)
        {
            SelectedChannel = channel;
            // Opening a channel always leaves any thread that was open.
            SelectedMessage = null;
            LoadMessages();
            Mode = DisplayMode.Channel;
        }

        [RelayCommand]
        private void SelectMessage(UIMessage message)
        {
            // Private, deleted and system messages have no thread.
            if (message.IsPrivateMessage || message.IsDeleted || message.IsSystemMessage)
            {
                return;
            }
            // A reply needs the parent's server id.
            if (message.Message.Id < 0)
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorReplyOffline"));
                return;
            }
            SelectedMessage = message;
            LoadMessages();
            Mode = DisplayMode.Responses;
        }

        [RelayCommand]
        private void Back()
        {
            if (SelectedMessage != null)
            {
                SelectedMessage = null;
                ChildrenMessages.Clear();
                Mode = DisplayMode.Channel;
                return;
            }
            // A pending channel edit is only checked when no thread is open.
            if (editChannel != null)
            {
                // The user's own id is not compared, and no selection leaves the members as they
                // are (see PatchChannel).
                int userId = userSettings.ReadInt("userid", 0);
                HashSet<int> editMemberIds = [.. editChannel.Koerperschaften.Select(k => k.Id).Where(id => id != userId)];
                HashSet<int> updatedMemberIds = [.. SelectedKoerperschaften.Select(k => k.Id).Where(id => id != userId)];
                // The name comparison uses the derived name when no name was typed.
                bool changed = editChannel.Name != EditedChannelName || (updatedMemberIds.Count > 0 && !editMemberIds.SetEquals(updatedMemberIds));
                if (changed && messageBox.ShowMessage(strings.GetString("ChatChannelEditUnsavedChanges"), strings.GetString("Achtung"), MessageButton.OKCancel) == MessageResult.Cancel)
                {
                    return;
                }
                // Clearing the edit state here makes a later AddChannel a creation.
                editChannel = null;
            }
            SelectedChannel = null;
            MessageText = string.Empty;
            Messages.Clear();
            LoadChannels();
            Mode = DisplayMode.Overview;
        }

        /// <summary>
        /// Offline only the private channel can be written to.
        /// </summary>
        private bool CanWriteOffline(Channel channel)
        {
            if (!onlineStatusService.IsOnline && !chatProvider.IsPrivateChannel(channel))
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorSavingMessageOffline"));
                return false;
            }
            return true;
        }

        [RelayCommand]
        private async Task Send()
        {
            if (MessageText.Length == 0)
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorSavingMessageEmpty"));
                return;
            }
            // Texts above 4000 characters are not sent, and the text stays in the box.
            if (MessageText.Length > 4000 || SelectedChannel == null || !CanWriteOffline(SelectedChannel.Channel))
            {
                return;
            }
            // The channel, parent and online state are read before any await, so a selection or
            // status change during the send does not affect it.
            Channel channel = SelectedChannel.Channel;
            int? idParent = SelectedMessage?.Message.Id;
            bool online = onlineStatusService.IsOnline;
            try
            {
                // Id 0 is a placeholder channel: it is created first.
                if (channel.Id == 0)
                {
                    Channel placeholder = channel;
                    if (online)
                    {
                        var channelModel = await rimHttpClient.PostChannel(new { channel.IdHerkunft, channel.TypHerkunft, channel.IdSystemgroup });
                        chatProvider.CreateOrUpdateChannel(channelModel);
                        channel = chatProvider.GetChannel(channelModel.Id);
                    }
                    else
                    {
                        // Every placeholder has a system group, and offline only the private
                        // channel gets this far.
                        channel = chatProvider.CreateLocalChannel(channel.TypHerkunft, channel.IdHerkunft, channel.IdSystemgroup!.Value);
                        richTaskProvider.AddTask(PostChannelTask.CreateRichTask(channel.Id));
                    }
                    // The header keeps the placeholder's name and group.
                    channel.Name = placeholder.Name;
                    channel.Systemgroup = placeholder.Systemgroup;
                    SelectedChannel = new UIChannel(services, channel);
                    // Other chat views of this object reload their overview; this one is in
                    // channel mode and ignores it.
                    messenger.Send(new ChannelUpdateMessage(channel.Id, channel.TypHerkunft, channel.IdHerkunft));
                }
                int idMessage;
                // A channel with a local id is not on the server yet, so its messages are queued too.
                if (channel.Id < 0 || !online)
                {
                    idMessage = chatProvider.CreateLocalMessage(channel.Id, MessageText, idParent).Id;
                    richTaskProvider.AddTask(PostMessageTask.CreateRichTask(idMessage));
                }
                else
                {
                    var messageModel = await rimHttpClient.PostMessage(idParent.HasValue
                        ? new { IdChannel = channel.Id, Text = MessageText, IdParent = idParent }
                        : new { IdChannel = channel.Id, Text = MessageText });
                    chatProvider.CreateOrUpdateMessage(messageModel);
                    idMessage = messageModel.Id;
                }
                // The new message reaches the list through this message's handler, not by adding
                // it here.
                messenger.Send(new MessageUpdateMessage(idMessage, channel.Id, channel.TypHerkunft, channel.IdHerkunft));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Hinzufügen einer Nachricht");
                messageBox.ShowMessage(strings.GetString("ChatErrorSavingMessage"));
                return;
            }
            // The text is cleared only after success, so the user keeps it after a failed send.
            MessageText = string.Empty;
        }

        [RelayCommand]
        private void MessageEdit(Message message)
        {
            if (SelectedChannel == null || !CanWriteOffline(SelectedChannel.Channel))
            {
                return;
            }
            var messageModel = new EditMessageDialog(message) { Owner = Application.Current.MainWindow }.DisplayDialog();
            if (messageModel == null)
            {
                return;
            }
            // The dialog saved an offline edit locally; the server learns of it through the task.
            if (messageModel.Id >= 0 && !onlineStatusService.IsOnline)
            {
                richTaskProvider.AddTask(PatchMessageTask.CreateRichTask(messageModel.Id));
            }
            chatProvider.CreateOrUpdateMessage(messageModel);
            // The ids come from the message as passed in, which is the same message the dialog
            // edited.
            messenger.Send(new MessageUpdateMessage(message.Id, message.IdChannel, typHerkunft, idHerkunft));
        }

        [RelayCommand]
        private async Task MessageDelete(Message message)
        {
            if (SelectedChannel == null || !CanWriteOffline(SelectedChannel.Channel))
            {
                return;
            }
            // The question warns when the message has replies.
            string question = strings.GetString(chatProvider.GetChildrenMessages(message.Id).Count == 0 ? "ChatMessageDeleteDescription" : "ChatMessageDeleteWithRepliesDescription");
            if (messageBox.ShowMessage(question, strings.GetString("Hint"), MessageButton.YesNo) != MessageResult.Yes)
            {
                return;
            }
            try
            {
                // A message only stored locally needs no server call.
                if (message.Id >= 0 && onlineStatusService.IsOnline)
                {
                    await rimHttpClient.DeleteMessage(message.Id);
                }
                else if (message.Id >= 0)
                {
                    richTaskProvider.AddTask(DeleteMessageTask.CreateRichTask(message.Id));
                }
                // The message is marked deleted only after the server call or queueing succeeded;
                // after a failure it stays as it was.
                chatProvider.SetMessageDeleted(message.Id);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Löschen einer Nachricht");
                messageBox.ShowMessage(strings.GetString("ChatErrorDeletingMessage"));
                return;
            }
            messenger.Send(new MessageUpdateMessage(message.Id, message.IdChannel, typHerkunft, idHerkunft));
        }

        /// <summary>
        /// Channels are created, changed, deleted and left on the server only.
        /// </summary>
        private bool CanChangeChannels()
        {
            if (!onlineStatusService.IsOnline)
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorGeneralOffline"));
                return false;
            }
            return true;
        }

        private void FillCustomGroupEntities()
        {
            ShareEntities.Clear();
            foreach (Systemgroup systemgroup in chatProvider.GetCustomSystemGroups())
            {
                ShareEntities.Add(new UIShareEntity(systemgroup, SelectionMode.CHECKBOX));
            }
        }

        [RelayCommand]
        private void AddChannel()
        {
            if (!CanChangeChannels())
            {
                return;
            }
            // Clearing the typed name lets the name follow the group selection.
            EditedChannelName = string.Empty;
            FillCustomGroupEntities();
            Mode = DisplayMode.ChannelCreation;
        }

        [RelayCommand]
        private void ChannelEdit(UIChannel channel)
        {
            if (!CanChangeChannels())
            {
                return;
            }
            // A fresh copy from the provider is used, whose members Back and PatchChannel compare
            // against.
            editChannel = chatProvider.GetChannel(channel.Channel.Id);
            // No group starts selected, and with none chosen Back does not compare members.
            FillCustomGroupEntities();
            EditedChannelName = channel.Channel.Name;
            Mode = DisplayMode.ChannelEdit;
        }

        [RelayCommand]
        private void SelectionChanged()
        {
            // EditedChannelName is derived from the selection, so the view has to be told it
            // changed.
            OnPropertyChanged(nameof(EditedChannelName));
        }

        /// <summary>
        /// A new channel needs participants and a name, a changed one a name. After a failed or
        /// unchanged edit no error is shown and the edit stays open.
        /// </summary>
        [RelayCommand]
        private async Task SaveChannel()
        {
            if (editChannel == null && SelectedKoerperschaften.Count == 0)
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorChooseEntities"));
                return;
            }
            if (string.IsNullOrEmpty(EditedChannelName))
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorChooseName"));
                return;
            }
            ChannelModel? channelModel = null;
            try
            {
                if (editChannel != null)
                {
                    ProcessingText = strings.GetString("ChatChannelEditProcessing");
                    channelModel = await PatchChannel(editChannel);
                }
                else
                {
                    ProcessingText = strings.GetString("ChatChannelCreateProcessing");
                    // The member list can hold the same id more than once when groups overlap.
                    channelModel = await rimHttpClient.PostChannel(new { IdHerkunft = idHerkunft, TypHerkunft = typHerkunft, Name = EditedChannelName, Members = SelectedKoerperschaften.Select(k => k.Id).ToList() });
                }
                if (channelModel != null)
                {
                    chatProvider.CreateOrUpdateChannel(channelModel);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Speichern eines Channels");
                // A failed save is handled like an unchanged edit.
                channelModel = null;
            }
            ProcessingText = string.Empty;
            if (channelModel == null)
            {
                if (editChannel == null)
                {
                    messageBox.ShowMessage(strings.GetString("ChatErrorSavingChannel"));
                }
                return;
            }
            if (editChannel != null)
            {
                messageBox.ShowMessage(strings.GetString("ChatChannelEditSuccess"));
                editChannel = null;
            }
            else
            {
                // Only a new channel is announced. An edited one is reopened from the provider
                // just below.
                messenger.Send(new ChannelUpdateMessage(channelModel.Id, channelModel.TypHerkunft, channelModel.IdHerkunft));
            }
            // The channel is read back from the provider so the view shows what the server
            // returned.
            OpenChannel(new UIChannel(services, chatProvider.GetChannel(channelModel.Id)));
        }

        /// <summary>
        /// Sends only what changed: the name, and the members when the two id sets differ. With
        /// nothing changed nothing is sent and null is returned.
        /// </summary>
        private async Task<ChannelModel?> PatchChannel(Channel channel)
        {
            PatchChannelParameter body = new() { Id = channel.Id };
            List<int> editedMemberIds = [.. channel.Koerperschaften.Select(k => k.Id)];
            List<int> updatedMemberIds = [.. SelectedKoerperschaften.Select(k => k.Id)];
            // Comparing both ways ignores order and duplicates. For example, [1, 2] and [2, 1, 1]
            // count as equal.
            if (editedMemberIds.Except(updatedMemberIds).Any() || updatedMemberIds.Except(editedMemberIds).Any())
            {
                body.Members = updatedMemberIds;
            }
            if (channel.Name != EditedChannelName)
            {
                body.Name = EditedChannelName;
            }
            if (body.Name != string.Empty || body.Members.Count > 0)
            {
                return await rimHttpClient.PatchChannel(body);
            }
            return null;
        }

        [RelayCommand]
        private async Task ChannelDelete(UIChannel channel)
        {
            if (!CanChangeChannels() || messageBox.ShowMessage(strings.GetString("ChatChannelDeleteDescription"), strings.GetString("Hint"), MessageButton.YesNo) != MessageResult.Yes)
            {
                return;
            }
            ProcessingText = strings.GetString("ChatChannelDeleteProcessing");
            bool deleted = false;
            try
            {
                // An answer for another channel counts as a failure.
                ChannelModel channelModel = await rimHttpClient.DeleteChannel(channel.Channel.Id);
                // A null answer fails this check too.
                if (channelModel?.Id == channel.Channel.Id)
                {
                    chatProvider.DeleteChannel(channel.Channel.Id);
                    // Only custom channels can be deleted, so only the custom area is touched,
                    // with no reload.
                    ChannelAreas[2].Channels.Remove(channel);
                    deleted = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Fehler beim Löschen eines Channels");
            }
            ProcessingText = string.Empty;
            if (!deleted)
            {
                messageBox.ShowMessage(strings.GetString("ChatErrorDeletingChannel"));
            }
        }

        /// <summary>
        /// The local channel goes only once the server has accepted the leave.
        /// </summary>
        [RelayCommand]
        private async Task ChannelLeave(UIChannel channel)
        {
            if (!CanChangeChannels() || messageBox.ShowMessage(strings.GetString("ChatChannelLeaveDescription"), strings.GetString("Hint"), MessageButton.YesNo) != MessageResult.Yes)
            {
                return;
            }
            try
            {
                // Leaving removes the user's own membership on the server.
                await rimHttpClient.DeleteMember(channel.Channel.Id, userSettings.ReadInt("userid", 0));
                chatProvider.DeleteChannel(channel.Channel.Id);
                ChannelAreas[2].Channels.Remove(channel);
            }
            catch (Exception ex)
            {
                logger.Warning(ex, "Fehler beim Entfernen des Channelmembers");
                messageBox.ShowMessage(strings.GetString("ChatErrorLeavingChannel"));
            }
        }

        public void Dispose()
        {
            messenger.UnregisterAll(this);
        }
    }
}
