using CommunityToolkit.Mvvm.Input;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

using Microsoft.Extensions.DependencyInjection;

using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Views;

using System.Data.Common;

using Velopack;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// Main window view model responsible for initial routing
/// </summary>
public partial class MainWindowViewModel
{
    private readonly ITenantProvider tenantsProvider;
    private readonly IUpdateService updateService;
    private readonly IStoreMigrationService storeMigrationService;
    /// <summary>
    /// Resolved on each access, not stored at construction.
    /// </summary>
    private INavigationService NavigationService => this.GetService<INavigationService>();

    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class with default services.
    /// </summary>
    public MainWindowViewModel() : this(App.ServiceProvider)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
    /// </summary>
    /// <param name="services">Service provider used to resolve required services.</param>
    public MainWindowViewModel(IServiceProvider services)
    {
        // A missing registration throws here, during construction.
        this.tenantsProvider = services.GetRequiredService<ITenantProvider>();
        this.updateService = services.GetRequiredService<IUpdateService>();
        this.storeMigrationService = services.GetRequiredService<IStoreMigrationService>();
    }

    [RelayCommand]
    private async Task NavigationFrameLoaded ()
    {
        // Awaited before routing, so no view opens until the update step finishes; if it throws,
        // neither navigation runs.
        await updateService.UpdateApp();

        // Tenants of an older store installation are copied over before they are counted.
        await storeMigrationService.MigrateFromStore();

        // An empty tenant list routes to tenant setup; any other count goes to login.
        if (tenantsProvider.GetTenants().Count == 0)
        {
            NavigationService.Navigate(nameof(TenantView), null, this);
        }
        else
        {
            NavigationService.Navigate(nameof(LoginView), null, this);
        }
    }
}
