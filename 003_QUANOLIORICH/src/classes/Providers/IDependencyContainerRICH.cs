/*
 * Extends the shared IDependencyContainer with access to this application's providers, adapters,
 * middleware and services. Code that holds one container reaches each dependency through a
 * property.
 */
using LibData.classes.Providers;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Middleware.Encryption;
using QUANOLIO_RICH.classes.middleware.login;
using QUANOLIO_RICH.classes.Services;

namespace QUANOLIO_RICH.classes.Providers;

/// <summary>
/// Every member is get-only, so no dependency can be replaced through this interface.
/// </summary>
public interface IDependencyContainerRich : IDependencyContainer
{
    IAnnotationProvider AnnotationProvider { get; }

    IChatProvider ChatProvider { get; }

    IFreigabenProvider FreigabenProvider { get; }
    IMediaProvider MediaProvider { get; }
    ISettingsManagerAdapter SettingsManagerAdapter { get; }
    
    IStringsAdapter StringsAdapter { get; }
    
    IFavoritenProvider FavoritenProvider { get; }
    /// <summary>
    /// Typed against DevExpress MVVM's IMessageBoxService, whereas the neighbouring dialog members
    /// use interfaces from this application.
    /// </summary>
    DevExpress.Mvvm.IMessageBoxService MessageBoxService { get; }
    IIconProvider IconProvider { get; }
    IFraktionProvider FraktionProvider { get; }
    IApplicationDispatcherAdapter ApplicationDispatcher { get; }
    IVorgangProvider VorgangProvider { get; }
    IDialogsProvider DialogsProvider { get; }
    IProcessStartAdapter ProcessStartAdapter { get; }
    IProtectedDataAdapter ProtectedDataAdapter { get; }
    /// <summary>
    /// The login and encryption middleware are exposed here beside the dialogs and adapters, so one
    /// container carries them all.
    /// </summary>
    ILoginMiddleware LoginMiddleware { get; }
    IEncryptionMiddleware EncryptionMiddleware { get; }
    IUpdaterAdapter UpdaterAdapter { get; }
    IResourcesAdapter ResourcesAdapter { get; }

    ITenantRimDataService TenantRimDataService { get; }
    IAkteProvider AkteProvider { get; }
    IRechercheProvider RechercheProvider { get; }
}
