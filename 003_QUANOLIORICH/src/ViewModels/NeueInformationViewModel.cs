/*
 * Wraps one NewInformationMediaTermin for the new-information lists, reading id, document name,
 * meeting label and read flag straight from the wrapped record. The Ablage tick is copied from the
 * record once and then lives only here. Opening the document goes through the shared media
 * commands and the information provider, and opening the meeting sends a tab request over the
 * messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// One new document of a meeting in the new-information lists; Ablage is its tick in edit mode.
    /// </summary>
    public partial class NeueInformationViewModel : ObservableObject
    {
        private readonly INewInformationProvider newInformationProvider;
        private readonly IMediaCommands mediaCommands;
        private readonly IMessenger messenger;
        private readonly Serilog.ILogger logger;
        private readonly NewInformationMediaTermin item;

        [ObservableProperty]
        private bool ablage;

        public int NewInformationItemId => item.NewInformation.NewInformationItemId;

        public string Name => item.Media.Name;

        /// <summary>
        /// The meeting's overall title followed by its start date in brackets, as
        /// day.month.four-digit year.
        /// </summary>
        public string Termin => $"{item.Termin.GesamteUebersicht} ({item.Termin.Beginn:dd.MM.yyyy})";

        public bool Gelesen => item.NewInformation.Gelesen;

        public NeueInformationViewModel(IServiceProvider services, NewInformationMediaTermin item)
        {
            newInformationProvider = services.GetRequiredService<INewInformationProvider>();
            mediaCommands = services.GetRequiredService<IMediaCommands>();
            messenger = services.GetRequiredService<IMessenger>();
            logger = services.GetRequiredService<Serilog.ILogger>();
            this.item = item;
            // Set on the backing field, so no change notification fires during construction.
            ablage = item.NewInformation.Ablage;
        }

        /// <summary>
        /// Opening the document marks it read (locally and on the server); offline it stays read
        /// locally.
        /// </summary>
        [RelayCommand]
        private async Task OpenDocument()
        {
            mediaCommands.OpenSingleMediaCommand.Execute(item.Media);
            // An entry already read skips the server call; the document opens either way.
            if (!Gelesen)
            {
                try
                {
                    await newInformationProvider.SetNewInformationGelesen(NewInformationItemId);
                }
                catch (HttpRequestException e)
                {
                    logger.Debug(e, "Fehler beim Setzen des Gelesen-Status einer neuen Information");
                    // On a network failure listeners are told the new-information data changed, so
                    // they can reload their lists.
                    messenger.Send(new NeueInformationenChangedMessage());
                }
            }
        }

        [RelayCommand]
        private void OpenTermin()
        {
            // Same view type, parameter and tag as MainViewModel.OpenTermin, so both request a
            // meeting's agenda in the same way.
            messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), item.Termin.Id, $"terminId={item.Termin.Id}")));
        }
    }
}
