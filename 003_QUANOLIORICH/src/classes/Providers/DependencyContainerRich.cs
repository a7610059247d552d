/*
 * Builds the application's service graph: a static holder exposes one IDependencyContainerRich,
 * whose production version creates every provider, adapter and middleware on demand and hands
 * several of them the container itself so they can pull their own dependencies. DialogsProvider
 * puts the application's windows, message boxes and the WinForms file picker behind
 * IDialogsProvider, most methods opening a modal dialog and returning its result.
 */
using System;
using LibData.classes.Adapters;
using LibData.classes.caching;
using LibData.classes.Providers;
using LibData.classes.tools.models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Middleware.Encryption;
using QUANOLIO_RICH.classes.middleware.login;
using QUANOLIO_RICH.classes.Services;
using QUANOLIO_RICH.windows.messageboxes;

namespace QUANOLIO_RICH.classes.Providers;

public class DependencyContainerRich
{
    /// <summary>
    /// Global access point; as a writable static field, assigning another container changes what
    /// every later read of Providers returns.
    /// </summary>
    public static IDependencyContainerRich Providers = new ProductionDependencyContainerRich();
}

/// <summary>
/// Every property is expression-bodied, so each read builds a new instance; two reads of
/// AnnotationProvider give two separate providers, and the container keeps no instance between
/// reads.
/// </summary>
public class ProductionDependencyContainerRich() : ProductionDependencyContainer, IDependencyContainerRich
{
    /// <summary>
    /// Passing this lets AnnotationProvider read RichDbContextProvider, SCAdapter and
    /// LoggingAdapter from the same container.
    /// </summary>
    public IAnnotationProvider AnnotationProvider => new AnnotationProvider(this);
    public IChatProvider ChatProvider => new ChatProvider();
    public IFreigabenProvider FreigabenProvider => new FreigabenProvider();
    public IMediaProvider MediaProvider => new MediaProvider();
    public ISettingsManagerAdapter SettingsManagerAdapter => new SettingsManagerAdapter();
    public IStringsAdapter StringsAdapter => new StringsAdapter();
    /// <summary>
    /// Reading StringsAdapter here creates an adapter of its own, separate from the one
    /// VorgangProvider receives.
    /// </summary>
    public IFavoritenProvider FavoritenProvider => new FavoritenProvider(RichDbContextProvider, StringsAdapter);
    public DevExpress.Mvvm.IMessageBoxService MessageBoxService => new DevExpress.Xpf.Core.DXMessageBoxService();
    public IIconProvider IconProvider => new IconProvider();
    public IFraktionProvider FraktionProvider => new FraktionProvider(this);
    public IApplicationDispatcherAdapter ApplicationDispatcher => new ApplicationDispatcherAdapter();
    public IVorgangProvider VorgangProvider => new VorgangProvider(StringsAdapter);
    public IDialogsProvider DialogsProvider => new DialogsProvider();
    public IProcessStartAdapter ProcessStartAdapter => new ProcessStartAdapter();
    public IProtectedDataAdapter ProtectedDataAdapter => new ProtectedDataAdapter();
    public ILoginMiddleware LoginMiddleware => new LoginMiddleware(this);
    public IEncryptionMiddleware EncryptionMiddleware => new EncryptionMiddleware(this);
    public IUpdaterAdapter UpdaterAdapter => new UpdaterAdatpter();
    public IResourcesAdapter ResourcesAdapter => new ResourcesAdapter();
    public ITenantRimDataService TenantRimDataService => new TenantRimDataService(this);
    public IAkteProvider AkteProvider => new AkteProvider(this);
    public IRechercheProvider RechercheProvider => new RechercheProvider(this);
}

public class DialogsProvider : IDialogsProvider
{
    public void ShowMandantDialog(TenantModel tenant = null)
    {
        new windows.dialogs.MandantDialog(tenant).ShowDialog();
    }

    public void ShowSendLogfilesDialog(int currentTenantId, bool toAdmininstration)
    {
        new windows.dialogs.SendLogFilesDialog(currentTenantId, toAdmininstration).DisplayDialog();
    }

    public void ShowAboutDialog()
    {
        new windows.dialogs.AboutDialog().ShowDialog();
    }

    public void ShowHtmlMessageBox(string title, string text)
    {
        new HtmlContentMessageBox(title, text).ShowDialog();
    }

    public void InvokeVCRedist2015Till2022Message()
    {
        Application.InvokeVCRedist2015Till2022Message();
    }

    public LoginErrorMessageBox.LoginErrorMessageBoxResult ShowLoginErrorMessageBox(string failureReason)
    {
        return new LoginErrorMessageBox(failureReason).DisplayDialog();
    }

    public SecondFactorMessageBox.SecondFactorMessageBoxResult ShowSecondFactorMessageBox(
        RimHttpClient.IRimHttpClient rimClient, string username, RimHttpClient.Models.LoginModel loginResult,
        System.Collections.Generic.Dictionary<string, string> properties, SecondFactorMessageBox.Mode mode)
    {
        return new SecondFactorMessageBox(rimClient, username, loginResult, properties, mode).DisplayDialog();
    }

    public void ShowTextBoxMessageBox(string headline, string description, string content)
    {
        new TextBoxMessageBox(headline, description, content).ShowDialog();
    }

    public ReEncryptMessageBox.ReEncryptMessageBoxResult ShowReEncryptMessageBox(string password)
    {
        return new ReEncryptMessageBox(password).DisplayDialog();
    }

    public string ShowProxyPasswordDialog()
    {
        return new windows.dialogs.ProxyPasswordReenterDialog().DisplayDialog();
    }

    public string ShowOpenFileDialog(string[] allowedExtensions)
    {
        // Maps group names from CommonAkteComands.ExtensionGroups to the patterns of the allowed
        // extensions they contain; an extension listed in several groups is added to each of them.
        var extensionGroups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        for (var i = 0; i < allowedExtensions.Length; i++)
        {
            foreach (var group in ViewModels.CommonAkteComands.ExtensionGroups)
            {
                // The group lists are compared with the bare extension, so this check must run
                // before the element is prefixed below.
                if (System.Linq.Enumerable.Contains(group.Value, allowedExtensions[i]))
                {
                    if (extensionGroups.ContainsKey(group.Key))
                    {
                        extensionGroups[group.Key].Add("*." + allowedExtensions[i]);
                    }
                    else
                    {
                        extensionGroups.Add(group.Key, new System.Collections.Generic.List<string> { "*." + allowedExtensions[i] });
                    }
                }
            }

            // Rewrites the caller's array in place: after the call each entry holds "*." followed
            // by the extension.
            allowedExtensions[i] = "*." + allowedExtensions[i];
        }

        // For allowed extensions pdf and docx the filter starts as "Alle Dateien|*.*|Alle
        // unterstützten Dateien|*.pdf;*.docx", and each group then appends its own name and
        // patterns, such as "|Name|*.pdf".
        var dialog = new System.Windows.Forms.OpenFileDialog
        {
            Filter = "Alle Dateien|*.*|Alle unterstützten Dateien|" + string.Join(";", allowedExtensions),
        };
        foreach (var group in extensionGroups)
        {
            dialog.Filter += "|" + group.Key + "|" + string.Join(";", group.Value);
        }

        // FilterIndex is one-based, so 2 preselects the combined entry for all supported files
        // rather than *.*.
        dialog.FilterIndex = 2;

        // Any result other than OK, such as cancelling, returns null instead of a path.
        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return null;
        }

        return dialog.FileName;
    }

    public windows.messageboxes.SecondFactorExpiredResult ShowSecondFactorExpiredMessagebox(
        System.Collections.Generic.Dictionary<string, string> properties)
    {
        return new windows.messageboxes.SecondFactorExpiredMessageBox(properties).DisplayDialog();
    }
}
