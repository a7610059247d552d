/*
 * Builds the notes overview. On construction and on every run of the Load command it clears Items
 * and refills it with one NotizenUebersichtItem per message the chat provider returns as recent.
 * The number requested is read from the settings provider at each load, so a changed setting takes
 * effect on the next refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using System.Collections.ObjectModel;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// The newest note of each of the most recently active channels (the older
    /// UserControl_NotizenUebersicht); how many channels is a program setting.
    /// </summary>
    public partial class NotizenUebersichtViewModel : ObservableObject
    {
        private readonly IServiceProvider services;
        private readonly IChatProvider chatProvider;
        private readonly ZendeNoSettingsProvider settings;

        public string Title { get; }

        public ObservableCollection<NotizenUebersichtItem> Items { get; } = [];

        public NotizenUebersichtViewModel() : this(App.ServiceProvider)
        {
        }

        public NotizenUebersichtViewModel(IServiceProvider services)
        {
            this.services = services;
            chatProvider = services.GetRequiredService<IChatProvider>();
            settings = services.GetRequiredService<ZendeNoSettingsProvider>();
            Title = services.GetRequiredService<IStringsProvider>().GetString("Notizen");
            Load();
        }

        /// <summary>
        /// Exposed as a command so the view can trigger a refresh; the constructor also calls it
        /// directly.
        /// </summary>
        [RelayCommand]
        private void Load()
        {
            Items.Clear();
            foreach (var channelMessage in chatProvider.GetRecentMessages(settings.GetInt(RichSettingKey.NotizenUebersichtChannelCount)))
            {
                Items.Add(new NotizenUebersichtItem(services, channelMessage));
            }
        }
    }
}
