using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Views;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// The main screen after login: the menu, the meetings list and the tabs. It opens and closes the
/// tabs other view models ask for, runs the background workers while it lives and shows their
/// status.
/// </summary>
public partial class MainViewModel : ObservableObject, IDisposable
{
    private readonly IMessenger messenger;
    private readonly ITermineProvider termineProvider;
    private readonly IStringsProvider strings;
    private readonly IMainWindowService mainWindowService;
    private readonly IServiceWorker[] workers;

    private ITabControlService TabControlService => this.GetService<ITabControlService>();
    private INavigationService NavigationService => this.GetService<INavigationService>();

    [ObservableProperty]
    private List<Termin> termine = [];

    [ObservableProperty]
    private bool isOnline;

    [ObservableProperty]
    private string dataServiceStatus = string.Empty;

    [ObservableProperty]
    private string docsServiceStatus = string.Empty;

    /// <summary>
    /// The RIM web functions by group (menu key, label); a group without headline stays empty.
    /// </summary>
    public string PublicFunctionsHeadline { get; }
    public string PrivateFunctionsHeadline { get; }
    public string FactionFunctionsHeadline { get; }
    public List<Tuple<string, string>> PublicFunctions { get; }
    public List<Tuple<string, string>> PrivateFunctions { get; }
    public List<Tuple<string, string>> FactionFunctions { get; }

    public MainViewModel() : this(App.ServiceProvider) { }

    public MainViewModel(IServiceProvider services)
    {
        messenger = services.GetRequiredService<IMessenger>();
        termineProvider = services.GetRequiredService<ITermineProvider>();
        strings = services.GetRequiredService<IStringsProvider>();
        mainWindowService = services.GetRequiredService<IMainWindowService>();
        IRimMenuProvider rimMenu = services.GetRequiredService<IRimMenuProvider>();

        PublicFunctionsHeadline = rimMenu.GetHeadlinePublicFunctions();
        PrivateFunctionsHeadline = rimMenu.GetHeadlinePrivateFunctions();
        FactionFunctionsHeadline = rimMenu.GetHeadlineFactionFunctions();
        PublicFunctions = rimMenu.HasPublicFunctions() ? rimMenu.GetPublicFunctions() : [];
        PrivateFunctions = rimMenu.HasPrivateFunctions() ? rimMenu.GetPrivateFunctions() : [];
        FactionFunctions = rimMenu.HasFactionFunctions() ? rimMenu.GetFactionFunctions() : [];

        IsOnline = services.GetRequiredService<IOnlineStatusService>().IsOnline;

        messenger.Register<OpenNewTabMessage>(this, (r, m) => TabControlService.OpenNewTab(m.Value.Type, m.Value.Parameter!, m.Value.Tag!));
        messenger.Register<CloseTabMessage>(this, (r, m) => TabControlService.CloseTab(m.Value));
        messenger.Register<OnlineStatusChanged>(this, (r, m) => IsOnline = m.Value);
        messenger.Register<DataServiceWorkerStatus>(this, (r, m) => DataServiceStatus = m.Value);
        messenger.Register<DocsServiceWorkerStatus>(this, (r, m) => DocsServiceStatus = m.Value == null ? string.Empty
            : strings.GetString(m.Value.Item2 ? "DocsStatusVolltext" : "DocsStatusDownload", "%s", m.Value.Item1.Name));
        messenger.Register<TerminUpdatedMessage>(this, (r, m) => LoadTermine());
        messenger.Register<RichSettingChangedMessage>(this, (r, m) =>
        {
            if (m.Value == RichSettingKey.TermineWochenVoraus)
                LoadTermine();
        });

        LoadTermine();

        workers =
        [
            services.GetRequiredService<IDataServiceWorker>(),
            services.GetRequiredService<IDocsServiceWorker>(),
            services.GetRequiredService<IFavoritenWebserviceUpdater>(),
            services.GetRequiredService<IChatWebserviceUpdater>(),
        ];
        foreach (IServiceWorker worker in workers)
        {
            worker.Start();
        }
    }

    private void LoadTermine()
    {
        Termine = termineProvider.GetFilteredTermine();
    }

    [RelayCommand]
    private void OpenTermin(Termin termin)
    {
        messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(TagesordnungView), termin.Id, $"terminId={termin.Id}")));
    }

    /// <summary>
    /// The filter dialog stores its choice and sends TerminUpdatedMessage, which reloads the list.
    /// </summary>
    [RelayCommand]
    private void FilterTermine()
    {
        new TermineFilterDialog { Owner = mainWindowService.GetMainWindow() }.ShowDialog();
    }

    [RelayCommand]
    private void OpenNews() => OpenTab(typeof(NewsUebersichtView), false, "News");

    [RelayCommand]
    private void OpenDownloads() => OpenTab(typeof(NewsUebersichtView), true, "Downloads");

    [RelayCommand]
    private void OpenNeueInformationen() => OpenTab(typeof(NeueInformationenView), null, "NeueInformationen");

    [RelayCommand]
    private void OpenNotizen() => OpenTab(typeof(NotizenUebersichtView), null, "Notizen");

    [RelayCommand]
    private void OpenAkten() => OpenTab(typeof(AktenView), null, "Akten");

    /// <summary>
    /// The tag "Favoriten" is the one TabControlService reuses for the favourites tab.
    /// </summary>
    [RelayCommand]
    private void OpenFavoriten() => OpenTab(typeof(FavoritenView), null, "Favoriten");

    [RelayCommand]
    private void OpenRecherche() => OpenTab(typeof(RechercheView), null, "Recherche");

    [RelayCommand]
    private void OpenSettings() => OpenTab(typeof(SettingsView), null, "Settings");

    /// <summary>
    /// Opens a RIM web function by its menu key; each function gets its own tab.
    /// </summary>
    [RelayCommand]
    private void OpenRimFunction(string endpoint) => OpenTab(typeof(RimView), endpoint, $"Rim {endpoint}");

    [RelayCommand]
    private void OpenGlobalSettings() => NavigationService.Navigate(nameof(GlobalSettingsView), null, this);

    /// <summary>
    /// From the signed-in screen the log files go to the administration (the RIM server).
    /// </summary>
    [RelayCommand]
    private void SendLogFiles() => NavigationService.Navigate(nameof(SendLogFilesView), true, this);

    [RelayCommand]
    private void OpenAbout() => NavigationService.Navigate(nameof(AboutView), null, this);

    private void OpenTab(Type type, object? parameter, string tag)
    {
        messenger.Send(new OpenNewTabMessage(new TabInfo(type, parameter, tag)));
    }

    /// <summary>
    /// Stops the workers (each is disposed once it has stopped) and leaves the messenger.
    /// </summary>
    public void Dispose()
    {
        messenger.UnregisterAll(this);
        foreach (IServiceWorker worker in workers)
        {
            _ = worker.Stop().ContinueWith(_ => worker.Dispose());
        }
    }
}
