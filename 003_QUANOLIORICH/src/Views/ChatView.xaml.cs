/*
 * Builds the chat UI and its ChatViewModel, either from an origin type and id or from a channel id
 * with an optional message id; disposing the view disposes that view model.
 */
using System.Windows;
using System.Windows.Controls;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views;

/// <summary>
/// Interaction logic for ChatView.xaml
/// </summary>
public partial class ChatView : UserControl, IDisposable
{
    public ChatView(int typHerkunft, int idHerkunft) : this()
    {
        DataContext = new ChatViewModel(typHerkunft, idHerkunft);
    }
    
    public ChatView(int idChannel, int? idMessage = null) : this()
    {
        DataContext = new ChatViewModel(idChannel, idMessage);
    }

    private ChatView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Assumes DataContext still holds the ChatViewModel assigned by a public constructor.
    /// </summary>
    public void Dispose()
    {
        ((IDisposable)DataContext).Dispose();
    }
}
