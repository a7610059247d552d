using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Interactors;
using QUANOLIO_RICH.Providers;
using RimHttpClient.Models;
using Serilog;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// The first sync after a login: takes the server, user and property data of the login as
/// navigation parameter, brings settings, user information and data up to date, then opens the
/// main view.
/// </summary>
public partial class UpdateViewModel : ObservableObject, ISupportParameter
{
    private readonly IUpdateInteractor updateInteractor;
    private readonly IStringsProvider strings;
    private readonly ILogger logger;

    private INavigationService NavigationService => this.GetService<INavigationService>();

    [ObservableProperty] private string status = string.Empty;

    public object? Parameter { get; set; }

    public UpdateViewModel() : this(App.ServiceProvider) { }

    public UpdateViewModel(IServiceProvider services)
    {
        updateInteractor = services.GetRequiredService<IUpdateInteractor>();
        strings = services.GetRequiredService<IStringsProvider>();
        logger = services.GetRequiredService<ILogger>();
    }

    public virtual void RaisePropertyChanged(string propertyName) { }

    [RelayCommand]
    private async Task Update()
    {
        var (serverInformation, userInformation, properties) = (Tuple<GetServerInformationModel, GetUserInformationModel, Dictionary<string, string>?>)Parameter!;
        Status = strings.GetString("Aktualisierung");
        try
        {
            // The properties are null when the server could not give them.
            updateInteractor.SynchronizeRICHSettings(serverInformation, properties);
            updateInteractor.SynchronizeUserInformation(userInformation);
            await updateInteractor.UpdateData(serverInformation);
        }
        catch (Exception e)
        {
            // The local data stays usable; the background sync tries again later.
            logger.Error(e, "Fehler beim Aktualisieren der Daten");
        }
        finally
        {
            Status = string.Empty;
        }
        NavigationService.Navigate("MainView", null, this);
    }
}
