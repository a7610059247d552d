/*
 * Displays messages for one origin by building a MessagesViewModel from the origin type and id,
 * optional channel and message ids and headline, and setting it as the control's DataContext.
 */
using QUANOLIO_RICH.ViewModels;
using System.Windows.Controls;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH
{
	public partial class UserControl_Messages : UserControl
	{
		public UserControl_Messages(Channel.TypHerkunftValue typHerkunft, int idHerkunft, int idChannel = -1, int idMessage = -1, string headline = "", bool reloadChannelMessages = false)
		{
			InitializeComponent();
			DataContext = new MessagesViewModel(typHerkunft, idHerkunft, idChannel, idMessage, headline);
			// The view model listens to broadcaster events only while this control is loaded.
			Loaded += (s, e) => ((MessagesViewModel)DataContext).SubscribeBroadcaster();
			Unloaded += (s, e) => ((MessagesViewModel)DataContext).UnsubscribeBroadcaster();
		}
	}
}
